// Stand-in for the Unity engine (AnimationCurve, Keyframe, Animator, AnimatorStateInfo, AnimationClip): keeps state, no playback.
namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>
        /// Interpolates in straight lines between keys, while Unity's AnimationCurve uses each
        /// key's tangents, so values between keys differ from Unity's.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (time <= b.time)
                    return b.time > a.time ? a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time) : b.value;
            }
            return keys[keys.Length - 1].value;
        }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public struct AnimatorStateInfo
    {
        readonly string _name;

        internal AnimatorStateInfo(string name) { _name = name; }

        public bool IsName(string name) => _name == name;
    }

    public class Animator : Behaviour
    {
        public string CurrentState { get; private set; }

        public void Play(string stateName) => CurrentState = stateName;
        public void Play(string stateName, int layer, float normalizedTime) => CurrentState = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(CurrentState);
    }
}
