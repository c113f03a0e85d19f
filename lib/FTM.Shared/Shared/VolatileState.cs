using System;
using System.Collections.Generic;
using Microsoft.Practices.CompositeUI;

namespace FTM.Shared
{
    /// <summary>
    /// Keeps a copy of a work item's state and puts it back when disposed: values changed or added in
    /// between are undone (<c>using (new VolatileState(workItem.State)) { ... }</c>).
    /// </summary>
    public sealed class VolatileState : IDisposable
    {
        private readonly State _state;
        private readonly Dictionary<string, object> _saved = new Dictionary<string, object>();
        private bool _disposed;

        /// <summary>Takes a copy of <paramref name="state"/>.</summary>
        public VolatileState(State state)
        {
            _state = state ?? throw new ArgumentNullException(nameof(state));
            foreach (string key in state.Keys) _saved[key] = state[key];
        }

        /// <summary>Restores the values held when this object was made.</summary>
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            foreach (string key in _state.Keys)
            {
                if (!_saved.ContainsKey(key)) _state[key] = null;
            }
            foreach (KeyValuePair<string, object> pair in _saved) _state[pair.Key] = pair.Value;
        }
    }
}
