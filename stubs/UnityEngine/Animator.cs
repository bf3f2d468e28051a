// Stand-in for UnityEngine.Animator: keeps the state it was told to play and its parameters; nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private readonly HashSet<string> _triggers = new HashSet<string>();

        public float speed { get; set; } = 1f;

        /// <summary>The state last started with Play ("" before any).</summary>
        public string CurrentState { get; private set; } = "";

        public void Play(string stateName)
        {
            CurrentState = stateName;
        }

        public void SetBool(string name, bool value)
        {
            _bools[name] = value;
        }

        public void SetTrigger(string name)
        {
            _triggers.Add(name);
        }
    }
}
