/*
 * Declares logging for scanning outcomes: a processed message, with its scan context, an optional
 * base issue date and a verdict, and corrupted bases.
 */
using System;
using InterceptorContext;

namespace BusinessRules.Scanning.Logging
{
	public interface IScanningLogger<in TMessage, in TScanResult> where TMessage : IMessage
	{
		void WriteMessageProcessed(
			IMessageScanContext<TMessage, TScanResult> scanningContext, DateTime? baseIssueDate, string verdict);
        
        void WriteBasesCorrupted(string message);
	}
}
