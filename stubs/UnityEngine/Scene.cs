// Stand-in for Unity: the loaded scene and the player loop that Unity runs on it, driven by the host.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Scene
    {
        public const float FixedDeltaTime = 0.02f;

        private static readonly List<GameObject> _roots = new List<GameObject>();
        private static readonly List<GameObject> _destroyed = new List<GameObject>();
        private static readonly HashSet<Component> _awoken = new HashSet<Component>();
        private static readonly HashSet<Component> _started = new HashSet<Component>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static int _frames;

        internal static float Time
        {
            get
            {
                return _frames * FixedDeltaTime;
            }
        }

        /// <summary>
        /// Loads the scene under root in place of the last one: Awake on its active objects.
        /// </summary>
        public static void Load(GameObject root)
        {
            _roots.Clear();
            _destroyed.Clear();
            _awoken.Clear();
            _started.Clear();
            _frames = 0;
            Add(root);
        }

        /// <summary>
        /// Runs frames of one fixed step each for the given game time: Start before an object's first frame,
        /// then FixedUpdate, Update and the coroutines of the active objects; destroyed objects go at the end of the frame.
        /// </summary>
        public static void Run(float seconds)
        {
            for (int frame = 0; frame < Math.Round(seconds / FixedDeltaTime); frame++)
            {
                _frames++;
                Awaken();
                foreach (Component component in Active())
                {
                    if (_started.Add(component))
                        Call(component, "Start");
                }
                foreach (Component component in Active())
                    Call(component, "FixedUpdate");
                foreach (Component component in Active())
                    Call(component, "Update");
                foreach (Component component in Active())
                    (component as MonoBehaviour)?.RunCoroutines();
                foreach (GameObject gameObject in _destroyed)
                {
                    gameObject.transform.SetParent(null, false);
                    _roots.Remove(gameObject);
                }
                _destroyed.Clear();
            }
        }

        internal static void Add(GameObject gameObject)
        {
            _roots.Add(gameObject);
            Awaken();
        }

        internal static void Destroy(GameObject gameObject)
        {
            if (!_destroyed.Contains(gameObject))
                _destroyed.Add(gameObject);
        }

        private static void Awaken()
        {
            foreach (Component component in Active())
            {
                if (_awoken.Add(component))
                    Call(component, "Awake");
            }
        }

        private static List<Component> Active()
        {
            List<Component> active = new List<Component>();
            foreach (GameObject root in _roots)
            {
                if (root.transform.parent == null)
                    Collect(root.transform, active);
            }
            return active;
        }

        private static void Collect(Transform transform, List<Component> active)
        {
            if (!transform.gameObject.activeSelf)
                return;
            active.AddRange(transform.gameObject.Components);
            for (int i = 0; i < transform.childCount; i++)
                Collect(transform.GetChild(i), active);
        }

        /// <summary>
        /// Calls a message such as Update by name, private or not, as Unity does; an exception is logged and play goes on.
        /// </summary>
        private static void Call(Component component, string message)
        {
            (Type, string) key = (component.GetType(), message);
            if (!_methods.TryGetValue(key, out MethodInfo method))
            {
                method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
                _methods[key] = method;
            }
            try
            {
                method?.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }
    }
}
