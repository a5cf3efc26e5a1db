// Stand-in for UnityEngine's animation module: Animator stores its parameters and the state it was told to play.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationCurve { }

    public class AnimatorControllerParameter { public string name; }

    public struct AnimatorStateInfo
    {
        public string stateName;
        public float normalizedTime;
        public bool IsName(string _name) { return stateName == _name; }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public Dictionary<string, object> allParameters = new Dictionary<string, object>();
        public Dictionary<int, AnimatorStateInfo> allLayerStates = new Dictionary<int, AnimatorStateInfo>();
        public Dictionary<int, float> allLayerWeights = new Dictionary<int, float>();

        public AnimatorControllerParameter[] parameters { get { return allParameters.Keys.Select(k => new AnimatorControllerParameter { name = k }).ToArray(); } }

        public void SetBool(string _name, bool _value) { allParameters[_name] = _value; }
        public void SetFloat(string _name, float _value) { allParameters[_name] = _value; }
        /// <summary>
        /// The trigger stays set until ResetTrigger, since no transition here consumes it as
        /// Unity's transitions do.
        /// </summary>
        public void SetTrigger(string _name) { allParameters[_name] = "trigger"; }
        public void ResetTrigger(string _name) { allParameters.Remove(_name); }
        public void Play(string _stateName, int _layer = -1, float _normalizedTime = 0f)
        {
            allLayerStates[Math.Max(_layer, 0)] = new AnimatorStateInfo { stateName = _stateName, normalizedTime = _normalizedTime };
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int _layer) { return allLayerStates.TryGetValue(_layer, out AnimatorStateInfo s) ? s : default; }
        /// <summary>
        /// No layer is ever found here, while Unity gives the named layer's index.
        /// </summary>
        public int GetLayerIndex(string _layerName) { return -1; }
        public void SetLayerWeight(int _layer, float _weight) { allLayerWeights[_layer] = _weight; }
    }
}
