// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        internal override Object NameOwner => _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject._transform;

        /// <summary>
        /// Read-only here, while Unity's Component.tag also has a setter that changes the
        /// GameObject's tag.
        /// </summary>
        public string tag => _gameObject.tag;

        public bool CompareTag(string tag) => _gameObject.CompareTag(tag);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (this is MonoBehaviour behaviour)
                {
                    Engine.Refresh(behaviour);
                }
            }
        }

        public bool isActiveAndEnabled => this is MonoBehaviour behaviour ? behaviour._onEnableCalled : _enabled && _gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        // Message state kept by the loop.
        internal bool _awakeCalled;
        internal bool _onEnableCalled;
        internal bool _startCalled;
        internal bool _deferred;

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);

        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public static void print(object message) => Debug.Log(message);
    }
}
