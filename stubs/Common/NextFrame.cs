// Helper of the plug-in stand-ins (not a library of its own): runs their callbacks at the start of the next engine frame, as the real plug-ins answer asynchronously.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StubsCommon
{
    internal static class NextFrame
    {
        private static readonly Queue<Action> _pending = new Queue<Action>();
        private static bool _hooked;

        /// <summary>Runs the action when the next frame begins (after the clock has moved).</summary>
        public static void Post(Action action)
        {
            lock (_pending)
            {
                _pending.Enqueue(action);
                if (!_hooked)
                {
                    EngineHost.BeforeFrame += Run;
                    _hooked = true;
                }
            }
        }

        private static void Run()
        {
            List<Action> ready;
            lock (_pending)
            {
                ready = new List<Action>(_pending);
                _pending.Clear();
                EngineHost.BeforeFrame -= Run;
                _hooked = false;
            }
            foreach (Action action in ready)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    EngineHost.ReportException(e, "plug-in callback");
                }
            }
        }
    }
}
