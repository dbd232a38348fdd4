using System;

namespace Enterprise.Common
{
    /// <summary>
    /// Event arguments carrying one value.
    /// </summary>
    public class DataEventArgs<T> : EventArgs
    {
        public DataEventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }
}
