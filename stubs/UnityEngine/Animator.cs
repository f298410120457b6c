// Stand-in for the Unity engine's Animator; not the real engine. States are names with an optional
// length and event (AddState, stand-in only, like an animation clip); nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int shortNameHash;
    }

    public class Animator : Behaviour
    {
        public const string IdleState = "Idle";

        private class State
        {
            public float length;
            public string eventName;
        }

        private Dictionary<string, State> mStates = new Dictionary<string, State>();
        private string mCurrent = IdleState;
        private int mCurrentHash = StringToHash(IdleState);
        private float mTime;

        public float speed = 1f;

        /// <summary>Stand-in only: declares a state that lasts <paramref name="length"/> seconds (0: never ends) and
        /// then sends <paramref name="eventName"/> (if any) to the object and returns to "Idle".</summary>
        public void AddState(string name, float length, string eventName = null)
        {
            mStates[name] = new State { length = length, eventName = eventName };
        }

        /// <summary>Stand-in only: the current state's name.</summary>
        public string currentStateName { get { return mCurrent; } }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            bool same = stateName == mCurrent;
            mCurrent = stateName;
            mCurrentHash = StringToHash(stateName);
            if (!float.IsNegativeInfinity(normalizedTime)) mTime = normalizedTime * Length(stateName);
            else if (!same) mTime = 0;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { shortNameHash = mCurrentHash };
        }

        /// <summary>FNV-1a of the name: equal names give equal hashes.</summary>
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name) hash = (hash ^ c) * 16777619;
            return (int)hash;
        }

        private float Length(string stateName)
        {
            State state;
            return mStates.TryGetValue(stateName, out state) ? state.length : 0;
        }

        /// <summary>A clone made by Instantiate gets its own copy of the states and starts at "Idle".</summary>
        internal override void ResetEngineState()
        {
            base.ResetEngineState();
            mStates = new Dictionary<string, State>(mStates);
            mCurrent = IdleState;
            mCurrentHash = StringToHash(IdleState);
            mTime = 0;
        }

        internal override void OnEngineFrame()
        {
            State state;
            if (!mStates.TryGetValue(mCurrent, out state) || state.length <= 0) return;
            mTime += Time.deltaTime * speed;
            if (mTime < state.length) return;
            mCurrent = IdleState;
            mCurrentHash = StringToHash(IdleState);
            mTime = 0;
            if (state.eventName != null) gameObject.SendMessage(state.eventName);
        }
    }
}
