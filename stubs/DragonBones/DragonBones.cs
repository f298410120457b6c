// Stand-in for DragonBones' Unity runtime (UnityArmatureComponent and its Animation); not the real
// library. Playing an animation only records its name; nothing is drawn.
using System;
using UnityEngine;

namespace DragonBones
{
    public enum AnimationFadeOutMode { SameLayerAndGroup = 3 }

    public class AnimationState { }

    public class Animation
    {
        public string lastAnimationName { get; private set; }
        public AnimationState lastAnimationState { get; private set; }

        public AnimationState FadeIn(string animationName, float fadeInTime = -1f, int playTimes = -1, int layer = 0,
            string group = null, AnimationFadeOutMode fadeOutMode = AnimationFadeOutMode.SameLayerAndGroup)
        {
            // This stub ignores fade time, layer, group and fade-out mode, unlike DragonBones,
            // which fades the animation in on the given layer.
            return Play(animationName, playTimes);
        }

        public AnimationState Play(string animationName = null, int playTimes = -1)
        {
            if (animationName == null) animationName = lastAnimationName;
            if (animationName == null) return null;
            lastAnimationName = animationName;
            lastAnimationState = new AnimationState();
            return lastAnimationState;
        }
    }

    public class UnityArmatureComponent : MonoBehaviour
    {
        private Animation mAnimation = new Animation();

        public Animation animation { get { return mAnimation; } }

        internal override void ResetEngineState()
        {
            base.ResetEngineState();
            mAnimation = new Animation();
        }
    }
}
