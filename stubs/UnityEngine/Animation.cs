// Stand-in for Unity: an Animator without clips. States have names and lengths (1 s unless the
// host gives one); SetTrigger and Play enter the state of that name, the default state starts when
// the object is enabled, and when an entered state's time runs out its behaviours get OnStateExit;
// a state left for another before it runs out gets OnStateExit at the next step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    public class Animator : Behaviour
    {
        [Serializable]
        class Part
        {
            public string state;
            public float length;
            public StateMachineBehaviour behaviour;
        }

        List<Part> parts = new List<Part>();
        string defaultState = string.Empty;
        [NonSerialized] Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] string state;
        [NonSerialized] float time;
        [NonSerialized] bool exited;
        [NonSerialized] string leftState;

        // Host side: attaches a behaviour to a state lasting length seconds; isDefault makes it the
        // state that starts when the object wakes.
        public T AddBehaviour<T>(string state, float length = 1f, bool isDefault = false) where T : StateMachineBehaviour, new()
        {
            T behaviour = new T();
            parts.Add(new Part { state = state, length = length, behaviour = behaviour });
            if (isDefault) { defaultState = state; }
            return behaviour;
        }

        public void SetBool(string name, bool value) => parameters[name] = value;

        public bool GetBool(string name) => parameters.TryGetValue(name, out object value) && (bool)value;

        public void SetFloat(string name, float value) => parameters[name] = value;

        // Host side: the value the animation would read.
        public float GetFloat(string name) => parameters.TryGetValue(name, out object value) ? (float)value : 0;

        public void SetTrigger(string name)
        {
            parameters[name] = true;
            Play(name);
        }

        public void Play(string stateName, int layer = 0, float normalizedTime = 0f)
        {
            if (!exited && state != null && stateName != state && leftState == null) { leftState = state; }
            state = stateName;
            time = normalizedTime * Length;
            exited = false;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { normalizedTime = time / Length };

        public T GetBehaviour<T>() where T : StateMachineBehaviour => (T)parts.Find(p => p.behaviour is T)?.behaviour;

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour => parts.FindAll(p => p.behaviour is T).ConvertAll(p => (T)p.behaviour).ToArray();

        float Length => parts.Find(p => p.state == state)?.length ?? 1f;

        internal override void OnEnabled()
        {
            if (!Scene.animators.Contains(this)) { Scene.animators.Add(this); }
            state = null;
            Play(defaultState);
        }

        internal void Advance(float delta)
        {
            string left = leftState;
            leftState = null;
            if (left != null && left != state) { Exit(left); }
            time += delta;
            if (exited || time < Length) { return; }
            exited = true;
            Exit(state);
        }

        void Exit(string exitedState)
        {
            foreach (Part part in parts.ToArray())
            {
                if (part.state == exitedState) { Scene.Guard(() => part.behaviour.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0)); }
            }
        }
    }
}
