// Stand-in for Unity's events: a UnityEvent calls the listeners the host added; a copy made by
// Instantiate calls the copies of listeners that lie inside the copied tree.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        // Host side: stands for a listener set in the editor.
        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray()) { listener(); }
        }
    }
}
