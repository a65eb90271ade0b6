// Stand-in for the Unity engine: AsyncOperation, work that the player loop completes at the end of a frame.
using System;

namespace UnityEngine
{
    public class AsyncOperation
    {
        internal readonly Action complete;
        // A scene load: it waits for allowSceneActivation.
        internal bool waitsForActivation;

        internal AsyncOperation(Action complete)
        {
            this.complete = complete;
        }

        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;
    }
}
