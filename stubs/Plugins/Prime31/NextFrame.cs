// Stand-in helper for the Prime31 plug-ins: store answers reach the game on the next engine frame, as a device's
// billing service answers asynchronously; pending answers are dropped when the engine host resets the world.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    internal static class NextFrame
    {
        private static readonly List<Action> pending = new List<Action>();

        static NextFrame()
        {
            EngineHost.BeforeUpdate += Run;
            EngineHost.OnReset += pending.Clear;
        }

        internal static void Post(Action action)
        {
            pending.Add(action);
        }

        private static void Run()
        {
            if (pending.Count == 0)
            {
                return;
            }
            Action[] due = pending.ToArray();
            pending.Clear();
            foreach (Action action in due)
            {
                action();
            }
        }
    }
}
