// Stand-in for the Unity engine: Animator and its controller, parameters, states and clips. No animation is played: the Animator keeps the parameters, triggers, speed and state set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
    }

    /// The controller as the scene gives it: its clips and the parameters it declares.
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
        public AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];
    }

    public class AnimationClip : Object
    {
        public float length;

        /// Poses the object as the clip would at that time; a clip here holds no curve, so nothing moves.
        public void SampleAnimation(GameObject go, float time) { }
    }

    public struct AnimatorStateInfo
    {
        public float length;
        public float normalizedTime;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private string stateName;
        private float stateStartTime;

        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;

        public AnimatorControllerParameter[] parameters
        {
            get { return runtimeAnimatorController != null ? runtimeAnimatorController.parameters : new AnimatorControllerParameter[0]; }
        }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) { return ints.TryGetValue(name, out int v) ? v : 0; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        /// Also tells whether a trigger is set.
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
        public void SetTrigger(string name) { bools[name] = true; }
        public void ResetTrigger(string name) { bools[name] = false; }

        /// Enters the state now; the state runs for the length of the controller's clip of that name.
        public void Play(string stateName, int layer = -1)
        {
            this.stateName = stateName;
            stateStartTime = Time.time;
        }

        /// No transition is run, so none is ever in progress.
        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        /// The state played last; a state without a clip is over at once (normalizedTime 1).
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float length = 0f;
            if (runtimeAnimatorController != null && stateName != null)
            {
                foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
                {
                    if (clip.name == stateName)
                    {
                        length = clip.length;
                    }
                }
            }
            float normalizedTime = length > 0f ? (Time.time - stateStartTime) * speed / length : 1f;
            return new AnimatorStateInfo { length = length, normalizedTime = normalizedTime };
        }
    }
}
