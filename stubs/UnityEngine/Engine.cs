// Stand-in for the Unity engine: objects, components, the frame loop, coroutines, input and the screen as console lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Unity clones the whole hierarchy, child objects included, but this stub copies only the
        /// original's own components and clones no children.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject clone = new GameObject(original.name + "(Clone)") { tag = original.tag, sceneName = parent.gameObject.sceneName };
            clone.components.Clear();
            foreach (Component component in original.components)
            {
                Component copy = (Component)component.MemberwiseClone();
                copy.gameObject = clone;
                copy.started = false;
                // Lists and dictionaries are copied too, as Unity's serialization does
                foreach (FieldInfo field in copy.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (field.FieldType.IsGenericType && field.GetValue(copy) is ICollection collection)
                        field.SetValue(copy, Activator.CreateInstance(field.FieldType, collection));
                clone.components.Add(copy);
            }
            clone.transform = clone.GetComponent<Transform>();
            clone.transform.parent = parent;
            Engine.objects.Add(clone);
            return clone;
        }

        public static T FindObjectOfType<T>()
        {
            return Engine.Live().SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal string sceneName = Engine.loading;
        internal bool destroyed;
        internal List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            if (sceneName != null)
                Engine.objects.Add(this);
        }

        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        /// <summary>
        /// Unity calls OnEnable or OnDisable on the object's scripts when its active state changes,
        /// but this stub calls neither and only prints the change.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            Engine.Print(name + (value ? " shown" : " hidden"));
            if (value)
                foreach (GameObject shown in Engine.Live().Where(o => o.IsUnder(this)))
                    foreach (Text text in shown.components.OfType<Text>())
                        text.Show();
        }

        bool IsUnder(GameObject ancestor)
        {
            return this == ancestor || (transform.parent != null && transform.parent.gameObject.IsUnder(ancestor));
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public static GameObject FindWithTag(string tag)
        {
            return Engine.Live().FirstOrDefault(o => o.CompareTag(tag));
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool started;

        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Unity returns a Coroutine that StopCoroutine can take, but this stub returns nothing.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Step(new Engine.Routine { owner = gameObject, routine = routine });
        }
    }

    public class Transform : Component
    {
        public Transform parent;
        Vector3 place;

        /// <summary>
        /// Unity's position is in world space and follows the parent, but here it is a plain stored
        /// value that ignores the parent.
        /// </summary>
        public Vector3 position
        {
            get { return place; }
            set { if (!place.Equals(value)) Engine.Print(gameObject.name + " moved to " + value); place = value; }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    // The engine's own part, driven by the host: scenes, frames, coroutines, input and the console screen.
    public static class Engine
    {
        internal class Routine
        {
            public GameObject owner;
            public IEnumerator routine;
            public float wake;
            public int frame;
        }

        public static TextWriter Output = Console.Out;
        internal static string loading;
        internal static List<GameObject> objects = new List<GameObject>();
        static List<Routine> routines = new List<Routine>();
        internal static int frameCount;

        internal static IEnumerable<GameObject> Live()
        {
            return objects.Where(o => !o.destroyed && o.activeInHierarchy).ToList();
        }

        public static void Print(string line)
        {
            if (loading == null)
                Output.WriteLine(FormattableString.Invariant($"[{Time.time:0.0}] {line}"));
        }

        // Takes a prefab out of its scene: it runs nowhere until it is instantiated.
        public static GameObject Prefab(GameObject prefab)
        {
            objects.Remove(prefab);
            prefab.sceneName = null;
            return prefab;
        }

        public static void Frame()
        {
            frameCount++;
            StartNew();
            foreach (MonoBehaviour script in Live().SelectMany(o => o.components).OfType<MonoBehaviour>().ToList())
                if (script.gameObject.activeInHierarchy)
                    Send(script, "Update");
            foreach (Routine due in routines.ToList())
            {
                if (due.owner.destroyed)
                    routines.Remove(due);
                else if (due.frame < frameCount && Time.time >= due.wake - 0.001f)
                {
                    routines.Remove(due);
                    Step(due);
                }
            }
            Input.pressed = null;
            SceneManagement.SceneManager.Apply();
            StartNew();
        }

        // Start, once, for each script that is new and active, before its first Update
        static void StartNew()
        {
            foreach (MonoBehaviour script in Live().SelectMany(o => o.components).OfType<MonoBehaviour>().Where(s => !s.started).ToList())
            {
                script.started = true;
                Send(script, "Start");
            }
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Mathf.RoundToInt(seconds / Time.deltaTime); i++)
                Frame();
        }

        public static void Press(KeyCode key)
        {
            Input.pressed = key;
            Frame();
        }

        public static void Click(string name)
        {
            Button button = Find(name)?.GetComponent<Button>();
            if (button == null || !button.interactable)
                Print(name + " can't be clicked");
            else
                button.onClick?.Invoke();
            Frame();
        }

        public static void Walk(string name)
        {
            GameObject player = GameObject.FindWithTag("Player");
            GameObject target = Find(name);
            if (player == null || target == null)
                Print("the player can't walk into " + name);
            else
                foreach (MonoBehaviour script in target.components.OfType<MonoBehaviour>().ToList())
                {
                    // Unity sends only one of these, OnTriggerEnter when a collider is a trigger
                    // and OnCollisionEnter otherwise, and sends it to both objects, but this stub
                    // sends both, and only to the target's scripts.
                    Send(script, "OnTriggerEnter", player.GetComponent<Collider>());
                    Send(script, "OnCollisionEnter", new Collision { gameObject = player });
                }
            Frame();
        }

        static GameObject Find(string name)
        {
            return Live().FirstOrDefault(o => o.name == name);
        }

        static void Send(MonoBehaviour script, string method, params object[] args)
        {
            MethodInfo found = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            found?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static void Step(Routine running)
        {
            if (running.owner.destroyed || !running.routine.MoveNext())
                return;
            WaitForSeconds wait = running.routine.Current as WaitForSeconds;
            running.wake = Time.time + (wait == null ? 0f : wait.seconds);
            running.frame = frameCount;
            routines.Add(running);
        }
    }
}
