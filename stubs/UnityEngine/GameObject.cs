// Stand-in for Unity 4's UnityEngine (not Unity): GameObject and Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// An object of the scene, or an asset (a prefab) outside it. Scene objects get Unity's
    /// messages; assets get none until they are instantiated.
    /// </summary>
    public sealed class GameObject : Object
    {
        /// <summary>Every object in the scene, roots and children, in the order they came.</summary>
        internal static readonly List<GameObject> scene = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        bool _activeSelf = true;
        internal bool inScene;

        public Transform transform { get; private set; }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform();
            transform.owner = this;
            components.Add(transform);
            this.inScene = inScene;
            if (inScene)
            {
                scene.Add(this);
            }
        }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                return inScene && !destroyed && _activeSelf
                    && (transform.parentT == null || transform.parentT.owner.activeInHierarchy);
            }
        }

        /// <summary>Sends Awake/OnEnable or OnDisable to each object whose activeInHierarchy changes.</summary>
        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            List<GameObject> tree = subtree();
            bool[] before = tree.ConvertAll(g => g.activeInHierarchy).ToArray();
            _activeSelf = value;
            for (int i = 0; i < tree.Count; i++)
            {
                if (before[i] == tree[i].activeInHierarchy)
                {
                    continue;
                }
                foreach (MonoBehaviour mb in tree[i].behaviours())
                {
                    if (value)
                    {
                        mb.wake();
                    }
                    else if (mb.enabled)
                    {
                        PlayerLoopStandIn.send(mb, "OnDisable");
                    }
                }
            }
        }

        internal List<MonoBehaviour> behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed)
                {
                    list.Add((MonoBehaviour)c);
                }
            }
            return list;
        }

        /// <summary>This object and all below it, parents first.</summary>
        internal List<GameObject> subtree()
        {
            List<GameObject> list = new List<GameObject> { this };
            foreach (Transform child in transform.children.ToArray())
            {
                list.AddRange(child.owner.subtree());
            }
            return list;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>On an active object the new script gets Awake and OnEnable at once.</summary>
        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.owner = this;
            components.Add(c);
            if (c is MonoBehaviour && activeInHierarchy)
            {
                ((MonoBehaviour)c).wake();
            }
            return c;
        }

        /// <summary>Unity 4: finds the script by class name in the loaded assemblies.</summary>
        public Component AddComponent(string className)
        {
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(className);
                if (t != null && typeof(Component).IsAssignableFrom(t))
                {
                    return AddComponent(t);
                }
            }
            Debug.LogError("Can't add script behaviour " + className + ": no such script");
            return null;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    return (T)c;
                }
            }
            return null;
        }

        /// <summary>The first component whose class has this name.</summary>
        public Component GetComponent(string type)
        {
            return components.Find(c => c.GetType().Name == type && !c.destroyed);
        }

        /// <summary>Depth first, on active objects only.</summary>
        public T GetComponentInChildren<T>() where T : Component
        {
            foreach (GameObject g in subtree())
            {
                T c = g.activeInHierarchy ? g.GetComponent<T>() : null;
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<T> list = new List<T>();
            foreach (GameObject g in subtree())
            {
                if (includeInactive || g.activeInHierarchy)
                {
                    foreach (Component c in g.components)
                    {
                        if (c is T && !c.destroyed)
                        {
                            list.Add((T)c);
                        }
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>An active object by name, or by a path "a/b" of active objects.</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (GameObject g in scene.ToArray())
            {
                if (g.name != parts[0] || !g.activeInHierarchy)
                {
                    continue;
                }
                Transform t = g.transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                {
                    t = t.Find(parts[i]);
                    t = t != null && t.owner.activeInHierarchy ? t : null;
                }
                if (t != null)
                {
                    return t.owner;
                }
            }
            return null;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        /// <summary>Calls the method of that name, whatever its access, on every script that has it.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour mb in behaviours())
            {
                PlayerLoopStandIn.send(mb, methodName, value);
            }
        }

        /// <summary>A copy of this object and its children, named "X(Clone)", woken if active.</summary>
        internal GameObject cloneIntoScene(Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = cloneTree(map, null);
            copy.name = name + "(Clone)";
            foreach (Object o in map.Values)
            {
                remapFields(o as Component, map);
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (GameObject g in copy.subtree())
            {
                if (g.activeInHierarchy)
                {
                    g.behaviours().ForEach(mb => mb.wake());
                }
            }
            return copy;
        }

        GameObject cloneTree(Dictionary<Object, Object> map, Transform parent)
        {
            GameObject copy = new GameObject(name);
            copy._activeSelf = _activeSelf;
            copy.transform.parentT = parent;
            if (parent != null)
            {
                parent.children.Add(copy.transform);
            }
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            map[this] = copy;
            map[transform] = copy.transform;
            foreach (Component c in components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    // MemberwiseClone copies every field of the component, private and
                    // non-serialized ones too, while Unity's Instantiate copies only serialized
                    // fields and leaves the others at their initial values.
                    Component cc = (Component)c.shallowCopy();
                    cc.owner = copy;
                    if (cc is Behaviour)
                    {
                        ((Behaviour)cc).awoken = false;
                        ((Behaviour)cc).started = false;
                    }
                    copy.components.Add(cc);
                    map[c] = cc;
                }
            }
            foreach (Transform child in transform.children)
            {
                child.owner.cloneTree(map, copy.transform);
            }
            return copy;
        }

        /// <summary>As Unity does, a copied reference to a part of the original points at the copy.</summary>
        static void remapFields(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c == null ? null : c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance
                    | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic
                    | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    Object v = f.GetValue(c) as Object;
                    if (!ReferenceEquals(v, null) && map.ContainsKey(v))
                    {
                        f.SetValue(c, map[v]);
                    }
                }
            }
        }

        internal override void destroyNow()
        {
            if (destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            foreach (Transform child in transform.children.ToArray())
            {
                child.owner.destroyNow();
            }
            foreach (MonoBehaviour mb in behaviours())
            {
                mb.sendGoodbye(wasActive);
            }
            foreach (Component c in components)
            {
                c.destroyed = true;
            }
            if (transform.parentT != null)
            {
                transform.parentT.children.Remove(transform);
            }
            scene.Remove(this);
            destroyed = true;
        }
    }

    /// <summary>Place in the hierarchy; position and rotation, world and local (no scale).</summary>
    public sealed class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        /// <summary>Setting it keeps the world position and rotation, as Unity does.</summary>
        public Transform parent
        {
            get { return parentT; }
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                if (parentT != null)
                {
                    parentT.children.Remove(this);
                }
                parentT = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
                position = p;
                rotation = r;
            }
        }

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.position + parentT.rotation * localPosition; }
            set
            {
                localPosition = parentT == null ? value
                    : Quaternion.Inverse(parentT.rotation) * (value - parentT.position);
            }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        /// <summary>A child by name, or by a path "a/b"; inactive children too.</summary>
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                t = t.children.Find(c => c.owner.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 forward = worldPosition - position;
            if (forward.magnitude > 1e-6f)
            {
                rotation = Quaternion.LookRotation(forward);
            }
        }
    }
}
