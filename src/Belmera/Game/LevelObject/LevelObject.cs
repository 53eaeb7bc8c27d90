/*
 * Gives a level object a current named state picked from its serialized list, keeps its Animator
 * in step, and reports state, lifetime and mouse events through the scene EventManager. Awake
 * applies the initial state without an event, and later changes through CurrentStateName dispatch
 * StateChanged. Mouse events go out only while the Level singleton exists and is not ignoring the
 * mouse, and a click becomes a selection only when its mouse event went out.
 */
using System;
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject
{
    // An object of the level with named states; each state lists the tasks it offers.
    public class LevelObject : MonoBehaviour
    {
        [SerializeField] private List<LevelObjectState> _states = new List<LevelObjectState>();
        [SerializeField] private string _initialState;
        [SerializeField] private TagCollection _tagCollection = new TagCollection();

        private string _currentStateName;

        // Null when the current state is not one of the listed states.
        public LevelObjectState CurrentState { get; private set; }

        // Setting a state applies it even when it is the current one.
        public string CurrentStateName
        {
            get => _currentStateName;
            set
            {
                // The state is applied before the event, so listeners already read the new state.
                ApplyState(value);
                SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelObjectEvent(LevelObjectEventType.StateChanged, this));
            }
        }

        public TagCollection TagCollection => _tagCollection;

        private void Awake()
        {
            // Applied without an event, since LevelObjectInited in Start announces the object;
            // with no initial state CurrentStateName and CurrentState both stay null.
            if (!string.IsNullOrEmpty(_initialState))
            {
                ApplyState(_initialState);
            }
        }

        private void Start()
        {
            SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelObjectEvent(LevelObjectEventType.LevelObjectInited, this));
        }

        private void OnDestroy()
        {
            // The EventManager may already be gone during teardown, so a missing instance just
            // skips the event.
            SceneSingleton<EventManager>.Instance?.DispatchEvent(new LevelObjectEvent(LevelObjectEventType.Removed, this));
        }

        private void ApplyState(string stateName)
        {
            _currentStateName = stateName;
            // An unknown name gives a null CurrentState, but the name is still kept in
            // CurrentStateName.
            CurrentState = _states.Find(state => state.Name == stateName);
            var animator = GetComponent<Animator>();
            if (animator != null)
            {
                // Plays the state's animator state name, or the state name itself when none is set
                // or the state is unknown; e.g. an unlisted "Run" plays "Run".
                animator.Play(string.IsNullOrEmpty(CurrentState?.AnimatorStateName) ? stateName : CurrentState.AnimatorStateName);
            }
        }

        private void OnMouseUpAsButton()
        {
            if (SendMouseEvent(LevelMouseEventType.OnButtonLeftUp))
            {
                SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelObjectEvent(LevelObjectEventType.SelectionEvent, this));
            }
        }

        private void OnMouseEnter()
        {
            SendMouseEvent(LevelMouseEventType.MouseEnter);
        }

        private void OnMouseExit()
        {
            SendMouseEvent(LevelMouseEventType.MouseExit);
        }

        private bool SendMouseEvent(LevelMouseEventType type)
        {
            Level.Level level = SceneSingleton<Level.Level>.Instance;
            // Returning false here is what keeps OnMouseUpAsButton from raising a selection.
            if (level == null || level.IgnoreMouse)
            {
                return false;
            }
            SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelMouseEvent(type, this));
            return true;
        }
    }

    [Serializable]
    public class LevelObjectState
    {
        [SerializeField] private string _name;
        [SerializeField] private List<Task> _tasks = new List<Task>();
        [SerializeField] private string _animatorStateName;
        // The object's WorkComponent works by itself in this state (production), then the object
        // goes to _nextState, or works again when that is empty.
        [SerializeField] private bool _selfWork;
        [SerializeField] private string _nextState;

        public string Name => _name;

        public List<Task> Tasks => _tasks;

        public string AnimatorStateName => _animatorStateName;

        internal bool SelfWork => _selfWork;

        internal string NextState => _nextState;
    }
}
