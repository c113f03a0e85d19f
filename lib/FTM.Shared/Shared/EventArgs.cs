using System;

namespace FTM.Shared
{
    /// <summary>Event arguments carrying one value.</summary>
    public class EventArgs<T> : EventArgs
    {
        /// <summary>Creates the arguments holding <paramref name="data"/>.</summary>
        public EventArgs(T data)
        {
            Data = data;
        }

        /// <summary>The value the event carries.</summary>
        public T Data { get; }
    }
}
