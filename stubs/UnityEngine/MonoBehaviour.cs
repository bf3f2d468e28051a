// Stand-in for the Unity engine (UnityEngine.MonoBehaviour): game scripts, with coroutines and delayed calls run by the stand-in's frame loop.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _started;

        /// <summary>Runs the routine up to its first yield now, then on from frame to frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return World.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return World.StartCoroutine(this, Messages.Call(this, methodName) as IEnumerator);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                World.StopCoroutine(this, routine, null);
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine != null)
            {
                World.StopCoroutine(this, null, routine);
            }
        }

        public void StopAllCoroutines()
        {
            World.StopCoroutine(this, null, null);
        }

        public void Invoke(string methodName, float time)
        {
            World.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            World.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            World.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            World.CancelInvoke(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return World.IsInvoking(this, methodName);
        }

        public static void print(object message)
        {
            System.Console.WriteLine(message);
        }
    }

    /// <summary>A data object kept as an asset (loaded with Resources.Load from its data file).</summary>
    public class ScriptableObject : Object
    {
    }
}
