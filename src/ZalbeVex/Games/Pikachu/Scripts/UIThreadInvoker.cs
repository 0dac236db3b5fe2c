using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalbeVex.Games.Pikachu.Scripts
{
    /// <summary>
    /// Runs actions handed in from any thread on the main loop, in this object's next Update.
    /// </summary>
    public class UIThreadInvoker : MonoBehaviour
    {
        public static UIThreadInvoker SharedInstance { get; private set; }

        private readonly Queue<Action> actions = new Queue<Action>();

        private void Awake()
        {
            SharedInstance = this;
        }

        public void Invoke(Action action)
        {
            lock (actions)
            {
                actions.Enqueue(action);
            }
        }

        private void Update()
        {
            while (true)
            {
                Action action;
                lock (actions)
                {
                    if (actions.Count == 0)
                    {
                        return;
                    }
                    action = actions.Dequeue();
                }
                action();
            }
        }
    }
}
