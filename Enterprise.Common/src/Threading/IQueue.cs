/*
 * A generic queue contract that also raises ItemPurged with each item that is purged.
 */
using System;

namespace Enterprise.Common.Threading
{
	public interface IQueue<T>
	{
		void Enqueue(T item);
		T Dequeue();
		event Action<T> ItemPurged;
		void Clear();
		int Count { get; }
	}
}
