/*
 * Queues actions from any thread and runs them on Unity's main thread during the singleton's
 * Update. Dispatch only enqueues and does not create the singleton, so the instance must exist for
 * queued actions to run. Update moves the queue into a copy while holding the lock and then runs
 * the copy without it. An action can therefore call Dispatch without blocking, and what it adds
 * runs on the next frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Beldero.ToolKit.AdMob
{
    public class UnityDispatcher : GlobalSingletonBehaviour<UnityDispatcher>
    {
        static object locker = new object();

        private static readonly Queue<Action> CallQueue  = new Queue<Action>();
        private static readonly List<Action>  CallQueueCopy  = new List<Action>();
        
        void Update()
        {
            lock (locker)
            {
                while (CallQueue.Count > 0)
                {
                    CallQueueCopy.Add(CallQueue.Dequeue());
                }
            }

            try
            {
                // If an action throws, the remaining actions from this frame's batch are never
                // run, because the finally block clears the list.
                foreach (var action in CallQueueCopy)
                {
                    if (action != null)
                    {
                        action();
                    }
                }
            }
            finally
            {
                // The copy list is static and reused each frame to avoid allocating; it is
                // cleared even when an action throws.
                CallQueueCopy.Clear();
            }
        }

        public static void Dispatch(Action action)
        {
            if (action == null)
            {
                return;
            }
            lock (locker)
            {
                CallQueue.Enqueue(action);
            }
        }

        public static void Dispatch(params Action[] actions)
        {
            if (actions == null)
            {
                return;
            }

            foreach (var action in actions)
            {
                if (action == null)
                    continue;

                // The lock is taken separately for each action, so actions queued by another
                // thread can land between the items of one call.
                lock (locker)
                {
                    CallQueue.Enqueue(action);
                }
            }
        }
    }
}
