// Stand-in for the Unity engine (UnityEngine.Events.UnityEvent, UnityAction): listeners called on Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized]
        List<UnityAction> _calls;

        public void AddListener(UnityAction call) => (_calls ??= new List<UnityAction>()).Add(call);

        public void Invoke()
        {
            if (_calls == null) return;
            foreach (UnityAction call in _calls.ToArray()) call();
        }
    }
}
