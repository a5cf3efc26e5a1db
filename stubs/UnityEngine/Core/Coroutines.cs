// Stand-in for UnityEngine's coroutine and yield types; the player loop in UnityHost drives them.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour myOwner;
        internal IEnumerator myRoutine;
        internal string myName;
        internal object myWait;
        internal Coroutine myWaiter;
        internal int myFrame;
        internal double myDue;
        internal bool isDone;
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float mySeconds;
        public WaitForSeconds(float _seconds) { mySeconds = _seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction { }

    public class WaitUntil : YieldInstruction
    {
        internal Func<bool> myPredicate;
        public WaitUntil(Func<bool> _predicate) { myPredicate = _predicate; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Action myRun;
        internal object myResult;
        public bool isDone { get; internal set; }
        /// <summary>
        /// A fixed 0.9 until done, where Unity reports loading progress rising from 0.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0.9f; } }

        internal void Complete()
        {
            if (isDone) return;
            isDone = true;
            UnityHost.allPending.Remove(this);
            myRun?.Invoke();
        }
    }
}
