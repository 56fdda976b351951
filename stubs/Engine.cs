// Stands in for the Unity engine: objects, components, the frame loop and scene objects' lifetimes.
// Only what src/ calls and what example/ needs to do the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        // As in Unity, a destroyed object compares equal to null.
        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => (Dead(a) && Dead(b)) || ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        // Takes effect at the end of the frame; only whole objects are destroyed here.
        public static void Destroy(Object obj)
        {
            if(obj is GameObject gameObject)
            {
                Engine.destroying.Add(gameObject);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject root = target as GameObject ?? ((Component)target).gameObject;
            // The mark goes on the top of the hierarchy. Unity accepts only root objects and warns
            // for a child.
            while(root.transform.parent is not null)
            {
                root = root.transform.parent.gameObject;
            }
            root.kept = true;
        }

        /// <summary>
        /// Every instance field is copied here, private and non-serialised ones included. Unity
        /// copies serialised fields only and calls Awake on an active clone during Instantiate,
        /// whereas this stub waits for the next frame.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Copy(original, copies);
            foreach(var pair in copies.Where(p => p.Key is Component && p.Key is not Transform))
            {
                for(Type type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach(FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(pair.Key);
                        field.SetValue(pair.Value, value != null && copies.TryGetValue(value, out object own) ? own : value);
                    }
                }
            }
            copy.name = original.name + "(Clone)";
            copy.transform.parent = parent;
            Console.WriteLine($"Spawned: {copy.name}");
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<object, object> copies)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.position = original.transform.position;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach(Component component in original.components.Where(c => c is not Transform))
            {
                copies[component] = copy.AddComponent(component.GetType());
            }
            foreach(Transform child in original.transform.children)
            {
                Copy(child.gameObject, copies).transform.parent = copy.transform;
            }
            return copy;
        }

        public static T FindAnyObjectByType<T>() where T : Object => Engine.Live<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// No OnEnable or OnDisable is sent here, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public bool CompareTag(string tag) => this.tag == tag;
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Active objects only, as in Unity.
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    // World positions only: a child does not follow its parent.
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 position;
        public Vector3 up => new Vector3(0, 1, 0);

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
    }

    public class MonoBehaviour : Component
    {
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

        /// <summary>
        /// After the first step, the routine resumes on the next frame whatever it yielded. Unity
        /// instead honours yield instructions such as WaitForSeconds.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if(routine.MoveNext())
            {
                Engine.coroutines.Add((this, routine));
            }
        }
    }

    /// <summary>
    /// The player loop. The engine's part (example/) builds objects, presses input and runs frames.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        internal static readonly HashSet<GameObject> destroying = new HashSet<GameObject>();
        static readonly HashSet<Component> awoken = new HashSet<Component>(), started = new HashSet<Component>();
        static HashSet<(Collider2D, Collider2D)> overlaps = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>Destroys everything and starts the clock again, as a fresh start of the game.</summary>
        public static void Reset()
        {
            objects.ToList().ForEach(DestroyNow);
            invokes.Clear();
            coroutines.Clear();
            destroying.Clear();
            awoken.Clear();
            started.Clear();
            overlaps.Clear();
            Time.time = 0;
            SceneManager.Reset();
            Input.Reset();
            Cursor.visible = true;
        }

        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            SceneManager.LoadPending();
            foreach(var (owner, routine) in coroutines.ToList())
            {
                if(owner == null || !routine.MoveNext())
                {
                    coroutines.Remove((owner, routine));
                }
            }
            foreach(Component component in Live<Component>().Where(awoken.Add))
            {
                Call(component, "Awake");
            }
            foreach(Component component in Live<Component>().Where(started.Add))
            {
                Call(component, "Start");
            }
            foreach(Component component in Live<Component>())
            {
                Call(component, "Update");
            }
            foreach(var invoke in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(invoke);
                if(invoke.owner != null)
                {
                    Call(invoke.owner, invoke.method);
                }
            }
            Physics();
            foreach(GameObject gameObject in destroying.Where(g => !g.destroyed).ToList())
            {
                Console.WriteLine($"Removed: {gameObject.name}");
                DestroyNow(gameObject);
            }
            destroying.Clear();
            Input.Reset();
        }

        static void Physics()
        {
            foreach(Rigidbody2D body in Live<Rigidbody2D>())
            {
                // Bodies move by their velocity only, with no gravity. Unity's Rigidbody2D applies
                // gravity scale 1 by default.
                body.transform.position += new Vector3(body.velocity.x * Time.deltaTime, body.velocity.y * Time.deltaTime);
            }
            var now = new HashSet<(Collider2D, Collider2D)>();
            List<Collider2D> colliders = Live<Collider2D>();
            // A trigger fires here without a Rigidbody2D on either collider, and only the
            // trigger's own object gets OnTriggerEnter2D. Unity needs a body on one of the two
            // objects and messages both.
            foreach(Collider2D trigger in colliders.Where(c => c.isTrigger))
            {
                foreach(Collider2D other in colliders.Where(c => c.gameObject != trigger.gameObject && trigger.Overlaps(c.transform.position, c.size)))
                {
                    now.Add((trigger, other));
                    if(!overlaps.Contains((trigger, other)))
                    {
                        Send(trigger.gameObject, "OnTriggerEnter2D", other);
                    }
                }
            }
            overlaps = now;
        }

        internal static List<T> Live<T>() => objects.Where(g => g.activeInHierarchy && !destroying.Contains(g)).SelectMany(g => g.components.OfType<T>()).ToList();

        internal static void Send(GameObject gameObject, string method, params object[] args)
        {
            gameObject.components.ToList().ForEach(c => Call(c, method, args));
        }

        // Message methods are found by name, private too. An exception is logged and the frame goes on.
        static void Call(Component component, string method, params object[] args)
        {
            MethodInfo info = component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if(info == null || info.GetParameters().Length != args.Length)
            {
                return;
            }
            try
            {
                info.Invoke(component, args);
            }
            catch(TargetInvocationException e)
            {
                Console.WriteLine($"Exception in {component.GetType().Name}.{method}: {e.InnerException.Message}");
            }
        }

        internal static void DestroyNow(GameObject gameObject)
        {
            gameObject.transform.children.ToList().ForEach(c => DestroyNow(c.gameObject));
            gameObject.destroyed = true;
            gameObject.components.ForEach(c => c.destroyed = true);
            gameObject.transform.parent = null;
            objects.Remove(gameObject);
        }
    }
}
