// Stand-in for the Unity engine's animation (namespace UnityEngine): an Animator runs the states of
// a controller that the host gives, calling their StateMachineBehaviours; the legacy Animation keeps
// the clips the host adds. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo { }

    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// One state of a controller: entered when the parameter of its name is set; one given a length
    /// moves on to <see cref="next"/> once that time has passed and that state's parameter is true.
    /// </summary>
    public class AnimatorState
    {
        public string name, next;
        public float length;
        public StateMachineBehaviour[] behaviours = new StateMachineBehaviour[0];
    }

    public class Animator : Component
    {
        public AnimatorState[] states = new AnimatorState[0];
        AnimatorState _current;
        readonly Dictionary<int, bool> _parameters = new Dictionary<int, bool>();
        readonly List<int> _requests = new List<int>();
        float _stateTime;

        /// <summary>
        /// Stable for a name (FNV-1a).
        /// </summary>
        public static int StringToHash(string name)
        {
            unchecked {
                int _hash = (int)2166136261;
                foreach (char _char in name) _hash = (_hash ^ _char) * 16777619;
                return _hash;
            }
        }

        public void SetBool(int id, bool value)
        {
            _parameters[id] = value;
            if (value) _requests.Add(id);
        }

        public void SetTrigger(int id) => SetBool(id, true);
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => _parameters[id] = false;

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            return states.SelectMany(s => s.behaviours).OfType<T>().ToArray();
        }

        internal void step(float deltaTime)
        {
            _stateTime += deltaTime;
            if (_current != null && _current.length > 0f && _stateTime >= _current.length && isSet(StringToHash(_current.next))) {
                go(states.First(s => s.name == _current.next));
            }
            while (_requests.Count > 0) {
                int _id = _requests[0];
                _requests.RemoveAt(0);
                AnimatorState _state = states.FirstOrDefault(s => StringToHash(s.name) == _id);
                if (_state != null && _state != _current && isSet(_id)) go(_state);
            }
            foreach (StateMachineBehaviour _behaviour in _current?.behaviours ?? new StateMachineBehaviour[0]) {
                Engine.call(() => _behaviour.OnStateUpdate(this, default, 0));
            }
        }

        bool isSet(int id) => _parameters.TryGetValue(id, out bool _value) && _value;

        void go(AnimatorState state)
        {
            foreach (StateMachineBehaviour _behaviour in _current?.behaviours ?? new StateMachineBehaviour[0]) {
                Engine.call(() => _behaviour.OnStateExit(this, default, 0));
            }
            _current = state;
            _stateTime = 0f;
            foreach (StateMachineBehaviour _behaviour in state.behaviours) {
                Engine.call(() => _behaviour.OnStateEnter(this, default, 0));
            }
        }
    }

    public class AnimationState
    {
        public float time, speed = 1f, length;
    }

    public class Animation : Component
    {
        readonly Dictionary<string, AnimationState> _clips = new Dictionary<string, AnimationState>();

        public AnimationState this[string name] => _clips[name];

        /// <summary>
        /// The host's part: a clip of that name and length.
        /// </summary>
        public void AddClip(string name, float length)
        {
            _clips[name] = new AnimationState { length = length };
        }

        /// <summary>
        /// Nothing is drawn here, so playing a clip changes nothing.
        /// </summary>
        public void CrossFade(string animation) { }
    }
}
