// Stand-in for Unity 4's UnityEngine (not Unity): Object, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. As in Unity, a destroyed object equals null and is false.
    /// </summary>
    public class Object
    {
        string _name;
        internal bool destroyed;

        public string name
        {
            get { return getName(); }
            set { setName(value); }
        }

        internal virtual string getName() { return _name; }
        internal virtual void setName(string value) { _name = value; }

        static bool isNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (isNull(a) || isNull(b))
            {
                return isNull(a) && isNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !isNull(o); }

        public override bool Equals(object o) { return ReferenceEquals(this, o); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>Copies a GameObject with its components and children into the scene.</summary>
        public static Object Instantiate(Object original)
        {
            GameObject go = (GameObject)original;
            return go.cloneIntoScene(go.transform.position, go.transform.rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return ((GameObject)original).cloneIntoScene(position, rotation);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0);
        }

        /// <summary>Destroys at the end of the frame in which t seconds of game time have passed.</summary>
        public static void Destroy(Object obj, float t)
        {
            PlayerLoopStandIn.destroyAt(obj, Time.time + t);
        }

        internal object shallowCopy() { return MemberwiseClone(); }

        internal virtual void destroyNow() { destroyed = true; }
    }

    /// <summary>Part of a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        public T GetComponent<T>() where T : Component
        {
            return owner.GetComponent<T>();
        }

        internal override string getName() { return owner.name; }
        internal override void setName(string value) { owner.name = value; }

        internal override void destroyNow()
        {
            if (destroyed || this is Transform)
            {
                return;
            }
            MonoBehaviour mb = this as MonoBehaviour;
            if (mb != null)
            {
                mb.sendGoodbye(owner.activeInHierarchy);
            }
            owner.components.Remove(this);
            destroyed = true;
        }
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool awoken;
        internal bool started;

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
                if (mb != null && awoken && owner.activeInHierarchy)
                {
                    PlayerLoopStandIn.send(mb, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    /// <summary>A script: the player loop sends it Unity's messages.</summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield, then on from frame to frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            PlayerLoopStandIn.startCoroutine(this, routine);
            return new Coroutine();
        }

        /// <summary>Awake, then OnEnable if enabled, as when its object becomes active.</summary>
        internal void wake()
        {
            if (!awoken)
            {
                awoken = true;
                PlayerLoopStandIn.send(this, "Awake");
            }
            if (enabled && !destroyed && owner.activeInHierarchy)
            {
                PlayerLoopStandIn.send(this, "OnEnable");
            }
        }

        internal void sendGoodbye(bool wasActive)
        {
            if (wasActive && enabled)
            {
                PlayerLoopStandIn.send(this, "OnDisable");
            }
            if (awoken)
            {
                PlayerLoopStandIn.send(this, "OnDestroy");
            }
        }
    }

    /// <summary>What StartCoroutine returns.</summary>
    public sealed class Coroutine
    {
        internal Coroutine() { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditModeAttribute : Attribute
    {
    }
}
