/*
 * Generic EventArgs subclasses that carry one or two typed values with an event, so handlers need
 * no dedicated argument class.
 */
using System;

namespace Torritix.CommandPowerManager.GUI.Utility
{
    /// <summary>
    /// EventArgs used for eventhandlers with 1 argument
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class EventArgs<T> : EventArgs
    {
        public T Data { get; set; }
    }

    public class EventArgs<T, U> : EventArgs
    {
        public T Data1 { get; set; }
        public U Data2 { get; set; }
    }
}
