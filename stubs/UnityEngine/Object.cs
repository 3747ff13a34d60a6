// Stand-in for the Unity engine: objects, components and the scene hierarchy.
// A field the scene would have wired up is filled with a new child object when the component is added.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name = "";

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public static implicit operator bool(Object o)
        {
            // Only a null reference gives false here; in Unity an object that has been destroyed
            // also converts to false.
            return !ReferenceEquals(o, null);
        }

        // A prefab is blank, so its copy is a new blank object.
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject o = original as GameObject;
            if (o != null)
            {
                GameObject clone = new GameObject(o.name + "(Clone)");
                // Only the name and sizeDelta carry over to the clone, while Unity copies every
                // component and child of the original.
                clone.GetComponent<RectTransform>().sizeDelta = o.GetComponent<RectTransform>().sizeDelta;
                return clone as T;
            }
            // Any object that is not a GameObject comes back as the same instance in this stub,
            // while Unity returns a new copy.
            return original;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && mb.Awoken && gameObject.activeInHierarchy)
                {
                    Host.Send(mb, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Done = true;
            }
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();
        private bool _active = true;

        public GameObject(string name) : this(name, null)
        {
        }

        internal GameObject(string name, Transform parent)
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity gives a new GameObject a plain
            // Transform.
            RectTransform t = new RectTransform();
            t.gameObject = this;
            transform = t;
            _components.Add(t);
            if (parent == null)
            {
                Host.AddRoot(this);
            }
            else
            {
                t.Attach(parent);
            }
        }

        public Transform transform { get; private set; }

        public bool activeSelf
        {
            get { return _active; }
        }

        public bool activeInHierarchy
        {
            get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            _active = value;
            Host.Activated(this, was);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            _components.Add(c);
            // What the scene would have wired up: a child object for each empty reference field,
            // one blank asset for each empty asset array.
            foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.GetValue(c) != null)
                {
                    continue;
                }
                if (f.FieldType == typeof(GameObject))
                {
                    f.SetValue(c, new GameObject(f.Name, transform));
                }
                else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
                {
                    f.SetValue(c, new GameObject(f.Name, transform).GetComponent(f.FieldType));
                }
                else if (f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType())
                    && !typeof(Component).IsAssignableFrom(f.FieldType.GetElementType()))
                {
                    Array a = Array.CreateInstance(f.FieldType.GetElementType(), 1);
                    a.SetValue(Activator.CreateInstance(f.FieldType.GetElementType()), 0);
                    f.SetValue(c, a);
                }
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && activeInHierarchy)
            {
                Host.Wake(mb);
            }
            return c;
        }

        // A component the scene would have carried is added when first asked for.
        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return type.IsAbstract ? null : AddComponent(type);
        }

        public T[] GetComponents<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (Component c in _components)
            {
                if (c is T)
                {
                    list.Add((T)c);
                }
            }
            return list.ToArray();
        }

        // Finds an active object by name.
        public static GameObject Find(string name)
        {
            foreach (GameObject o in Host.Objects(true))
            {
                if (o.name == name)
                {
                    return o;
                }
            }
            return null;
        }
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> _children = new List<Transform>();

        public Transform parent { get; private set; }

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public int childCount
        {
            get { return _children.Count; }
        }

        // A child the scene would have had is created when asked for.
        public Transform GetChild(int index)
        {
            // Unity throws for an index past the last child; this stub creates children up to that
            // index instead.
            while (_children.Count <= index)
            {
                new GameObject("Child" + _children.Count, this);
            }
            return _children[index];
        }

        // Finds (or creates) the child at a path such as "BackImage/MsgPanel/GotoButton".
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t._children)
                {
                    if (c.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                // A missing part of the path is created here, while Unity's Transform.Find returns
                // null.
                t = next ?? new GameObject(part, t).transform;
            }
            return t;
        }

        public void SetParent(Transform p)
        {
            bool was = gameObject.activeInHierarchy;
            if (parent != null)
            {
                parent._children.Remove(this);
            }
            else
            {
                Host.RemoveRoot(gameObject);
            }
            if (p == null)
            {
                parent = null;
                Host.AddRoot(gameObject);
            }
            else
            {
                Attach(p);
            }
            Host.Activated(gameObject, was);
        }

        internal void Attach(Transform p)
        {
            parent = p;
            p._children.Add(this);
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(_children).GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}
