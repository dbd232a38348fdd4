/*
 * Computes the next scheduled DateTime from a given lower bound time.
 */
using System;

namespace Enterprise.Common.Scheduling.NextTimeCalculators
{
	public interface INextTimeCalculator
	{
		DateTime GetNextTime(DateTime lowerBound);
	}
}
