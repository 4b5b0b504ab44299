// Stand-in only, not Unity API: the player loop that the engine runs on a device.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs frames of the player loop, as Unity does: time, queued Android messages, Start,
    /// FixedUpdate, Update, coroutines, LateUpdate, then the Destroys that are due. Also clears the
    /// scene for a new run.
    /// </summary>
    public static class PlayerLoopStandIn
    {
        sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public int frame;
        }

        static readonly List<Routine> _routines = new List<Routine>();
        static readonly List<KeyValuePair<Object, float>> _destroys = new List<KeyValuePair<Object, float>>();
        static readonly Queue<string[]> _androidMessages = new Queue<string[]>();
        static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        static int _frame;

        /// <summary>Set by Application.Quit: the run ends.</summary>
        public static bool hasQuit { get; internal set; }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            _frame++;
            Time.deltaTime = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60;
            Time.time += Time.deltaTime;
            for (int n = _androidMessages.Count; n > 0; n--)
            {
                string[] m = _androidMessages.Dequeue();
                GameObject target = GameObject.Find(m[0]);
                if (target != null)
                {
                    target.SendMessage(m[1], m[2]);
                }
            }
            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject g in GameObject.scene.ToArray())
            {
                live.AddRange(g.behaviours());
            }
            foreach (MonoBehaviour mb in live)
            {
                if (!mb.started && isLive(mb))
                {
                    mb.started = true;
                    send(mb, "Start");
                }
            }
            sendAll(live, "FixedUpdate");
            sendAll(live, "Update");
            foreach (Routine r in _routines.ToArray())
            {
                resume(r);
            }
            sendAll(live, "LateUpdate");
            foreach (KeyValuePair<Object, float> d in _destroys.ToArray())
            {
                if (d.Value <= Time.time)
                {
                    _destroys.Remove(d);
                    d.Key.destroyNow();
                }
            }
        }

        /// <summary>
        /// Runs frames until the condition holds, Application.Quit is called or frameLimit frames
        /// have run; returns how many ran.
        /// </summary>
        public static int Run(Func<bool> until, int frameLimit)
        {
            int n = 0;
            while (!hasQuit && n < frameLimit && (until == null || !until()))
            {
                Step();
                n++;
            }
            return n;
        }

        /// <summary>Destroys every scene object and puts time, input and the device back as at start.</summary>
        public static void Reset()
        {
            foreach (GameObject g in GameObject.scene.ToArray())
            {
                if (g.transform.parent == null)
                {
                    g.destroyNow();
                }
            }
            GameObject.scene.Clear();
            _routines.Clear();
            _destroys.Clear();
            _androidMessages.Clear();
            _frame = 0;
            hasQuit = false;
            Time.time = 0;
            Time.deltaTime = 0;
            Application.targetFrameRate = -1;
            Application.isEditor = false;
            Screen.width = 1280;
            Screen.height = 720;
            Input.touches = new Touch[0];
            PlayerPrefs.DeleteAll();
            com.unity3d.player.UnityPlayer.currentActivity = null;
        }

        static bool isLive(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        /// <summary>A script that became live after this frame's Start waits for the next frame.</summary>
        static void sendAll(List<MonoBehaviour> live, string message)
        {
            foreach (MonoBehaviour mb in live)
            {
                if (mb.started && isLive(mb))
                {
                    send(mb, message);
                }
            }
        }

        /// <summary>Calls the script's method of that name, whatever its access; an exception is logged, as Unity does.</summary>
        internal static void send(MonoBehaviour mb, string method, object arg = null)
        {
            MethodInfo m = findMethod(mb.GetType(), method);
            int parameters = m == null ? 2 : m.GetParameters().Length;
            if (parameters > 1)
            {
                return;
            }
            try
            {
                m.Invoke(mb, parameters == 0 ? null : new object[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        static MethodInfo findMethod(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + ":" + name;
            MethodInfo found;
            if (_methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public
                    | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), mi => mi.Name == name);
            }
            _methods[key] = found;
            return found;
        }

        internal static void startCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Routine r = new Routine { owner = owner, routine = routine };
            if (advance(r))
            {
                _routines.Add(r);
            }
        }

        /// <summary>A routine waits a frame, or until the WWW it yielded is done.</summary>
        static void resume(Routine r)
        {
            if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy)
            {
                _routines.Remove(r);
                return;
            }
            WWW www = r.routine.Current as WWW;
            if (r.frame < _frame && (www == null || www.isDone) && !advance(r))
            {
                _routines.Remove(r);
            }
        }

        static bool advance(Routine r)
        {
            r.frame = _frame;
            try
            {
                return r.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
        }

        internal static void destroyAt(Object obj, float time)
        {
            _destroys.Add(new KeyValuePair<Object, float>(obj, time));
        }

        /// <summary>UnitySendMessage from the Android side: delivered on the next frame.</summary>
        internal static void queueAndroidMessage(string objectName, string method, string message)
        {
            _androidMessages.Enqueue(new[] { objectName, method, message });
        }
    }
}
