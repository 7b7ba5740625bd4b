// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour):
// only the members the game and its start call. Lifecycle messages go through Engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Engine.Clone(original);
        }

        /// <summary>
        /// Only a null reference converts to false here. Unity's Object also reports false for an
        /// object that has been destroyed.
        /// </summary>
        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Listing typeof(RectTransform) makes it the object's transform, as for a UI object.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(transform);
            foreach (var type in components)
            {
                if (type != typeof(RectTransform)) AddComponent(type);
            }
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component._gameObject = this;
            components.Add(component);
            Engine.Register(component);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t) return t;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
            {
                if (c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool before = activeInHierarchy;
            activeSelf = value;
            if (before != activeInHierarchy) Engine.Propagate(this, !before);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;
        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
        public string tag { get { return _gameObject.tag; } }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        /// <summary>
        /// The first T on this object or one of its parents.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            // Parents that are inactive are searched too, whereas Unity's default
            // GetComponentInParent skips components on inactive objects.
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>
        /// A tag that was never defined just gives false here, while Unity treats an undefined tag
        /// as an error.
        /// </summary>
        public bool CompareTag(string tag)
        {
            return _gameObject.tag == tag;
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, -1);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Engine.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.CancelInvoke(this, methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }
    }

    public class Coroutine
    {
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }
}
