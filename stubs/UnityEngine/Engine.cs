// Stand-in for the Unity engine: values, time, input, resources and the frame loop that the
// jukebox's scripts use. See Object.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float p_x, float p_y)
        {
            x = p_x;
            y = p_y;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float p_x, float p_y) : this(p_x, p_y, 0f)
        {
        }

        public Vector3(float p_x, float p_y, float p_z)
        {
            x = p_x;
            y = p_y;
            z = p_z;
        }

        public static Vector3 operator +(Vector3 p_a, Vector3 p_b)
        {
            return new Vector3(p_a.x + p_b.x, p_a.y + p_b.y, p_a.z + p_b.z);
        }

        public static Vector3 operator -(Vector3 p_a, Vector3 p_b)
        {
            return new Vector3(p_a.x - p_b.x, p_a.y - p_b.y, p_a.z - p_b.z);
        }

        // Approximately equal, as in Unity.
        public static bool operator ==(Vector3 p_a, Vector3 p_b)
        {
            Vector3 d = p_a - p_b;
            return d.x * d.x + d.y * d.y + d.z * d.z < 9.99999944E-11f;
        }

        public static bool operator !=(Vector3 p_a, Vector3 p_b)
        {
            return !(p_a == p_b);
        }

        public static Vector3 Scale(Vector3 p_a, Vector3 p_b)
        {
            return new Vector3(p_a.x * p_b.x, p_a.y * p_b.y, p_a.z * p_b.z);
        }

        public static Vector3 MoveTowards(Vector3 p_current, Vector3 p_target, float p_maxDistanceDelta)
        {
            Vector3 d = p_target - p_current;
            float distance = (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
            if (distance <= p_maxDistanceDelta || distance == 0f)
            {
                return p_target;
            }
            float step = p_maxDistanceDelta / distance;
            return new Vector3(p_current.x + d.x * step, p_current.y + d.y * step, p_current.z + d.z * step);
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float p_x, float p_y, float p_width, float p_height)
        {
            x = p_x;
            y = p_y;
            width = p_width;
            height = p_height;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;

        public static void SetResolution(int p_width, int p_height, bool p_fullscreen)
        {
            width = p_width;
            height = p_height;
        }
    }

    public static class Debug
    {
        public static void Log(object p_message)
        {
            // Messages go to standard error, unlike Unity's log, so they never mix with the screen
            // lines printed on standard output.
            Console.Error.WriteLine(p_message);
        }
    }

    public static class Application
    {
        /// <summary>
        /// Calls OnApplicationQuit on the live behaviours, then marks the program as quit.
        /// </summary>
        public static void Quit()
        {
            // OnApplicationQuit runs here at once, inside the call, and the process only ends when
            // the host loop sees the flag. Unity sends it while the player shuts down.
            foreach (MonoBehaviour behaviour in EngineHost.LiveBehaviours())
            {
                EngineHost.Call(behaviour, "OnApplicationQuit");
            }
            EngineHost.QuitCalled = true;
        }
    }

    public static class Random
    {
        private static readonly System.Random s_random = new System.Random();

        public static int Range(int p_min, int p_max)
        {
            return p_max <= p_min ? p_min : s_random.Next(p_min, p_max);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// A Sprite for Resources/{path}.png beside the program, or null when it is missing.
        /// </summary>
        public static T Load<T>(string p_path) where T : Object
        {
            // Only Sprite is loaded, and only from a .png file in a Resources folder next to the
            // program; every other type gives null. Unity loads assets built into the player.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", p_path + ".png");
            if (typeof(T) != typeof(Sprite) || !File.Exists(file))
            {
                return null;
            }
            Texture2D texture = new Texture2D(0, 0);
            texture.LoadImage(File.ReadAllBytes(file));
            // The texture keeps width and height 0 and the sprite's rect is empty. Unity's
            // LoadImage decodes the image and resizes the texture.
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, 0, 0), new Vector2(0, 0));
            sprite.name = p_path;
            return (T)(Object)sprite;
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        private byte[] m_data = new byte[0];

        public Texture2D(int p_width, int p_height)
        {
            width = p_width;
            height = p_height;
        }

        /// <summary>
        /// Keeps the bytes without decoding them.
        /// </summary>
        public bool LoadImage(byte[] p_data)
        {
            m_data = p_data ?? new byte[0];
            return m_data.Length > 0;
        }

        public byte[] GetRawTextureData()
        {
            // These are the file's bytes as read, not decoded pixels as Unity returns.
            return m_data;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        public static Sprite Create(Texture2D p_texture, Rect p_rect, Vector2 p_pivot)
        {
            return new Sprite { texture = p_texture, rect = p_rect };
        }
    }

    public class CanvasRenderer : Component
    {
        private float m_alpha = 1f;

        public void SetAlpha(float p_alpha)
        {
            // The alpha is only stored; nothing is drawn.
            m_alpha = p_alpha;
        }
    }

    /// <summary>
    /// Unity's numbers, which the key file stores.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Tab = 9, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadMinus = 269, KeypadPlus = 270, RightArrow = 275, LeftArrow = 276, Home = 278, End = 279
    }

    public static class Input
    {
        internal static HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> s_pressed = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> s_released = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode p_key)
        {
            return s_held.Contains(p_key);
        }

        public static bool GetKeyDown(KeyCode p_key)
        {
            return s_down.Contains(p_key);
        }

        public static bool GetKeyUp(KeyCode p_key)
        {
            return s_up.Contains(p_key);
        }

        internal static void NextFrame()
        {
            s_down = s_pressed;
            s_up = s_released;
            s_pressed = new HashSet<KeyCode>();
            s_released = new HashSet<KeyCode>();
            s_held.UnionWith(s_down);
            s_held.ExceptWith(s_up);
        }
    }

    /// <summary>
    /// The host's part, not Unity's: scene builders, frames, keys, prefab assets and the quit flag.
    /// </summary>
    public static class EngineHost
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Object> s_destroyQueue = new List<Object>();
        internal static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> s_routines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
        internal static int s_pendingScene = -1;
        private static readonly Dictionary<int, Action> s_builders = new Dictionary<int, Action>();

        public static bool QuitCalled { get; set; }

        public static void RegisterScene(int p_index, Action p_builder)
        {
            s_builders[p_index] = p_builder;
        }

        public static void SetKey(KeyCode p_key, bool p_down)
        {
            (p_down ? Input.s_pressed : Input.s_released).Add(p_key);
        }

        /// <summary>
        /// Takes the object and its children out of the scene: not found, updated or destroyed by
        /// a scene load. Instantiate copies it into the scene.
        /// </summary>
        public static void MakePrefab(GameObject p_object)
        {
            s_objects.Remove(p_object);
            foreach (Transform child in p_object.transform.m_children)
            {
                MakePrefab(child.gameObject);
            }
        }

        public static void RunFrame(float p_deltaTime)
        {
            Time.deltaTime = p_deltaTime;
            Input.NextFrame();
            List<MonoBehaviour> live = LiveBehaviours();
            foreach (MonoBehaviour behaviour in live)
            {
                if (!behaviour.m_started && IsLive(behaviour))
                {
                    behaviour.m_started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in live)
            {
                if (IsLive(behaviour))
                {
                    Call(behaviour, "Update");
                }
            }
            // As in Unity, coroutines resume after every Update. Here one whose behaviour was
            // destroyed is dropped, but one whose object is only inactive keeps stepping.
            foreach (KeyValuePair<MonoBehaviour, IEnumerator> routine in s_routines.ToArray())
            {
                if (routine.Key.m_destroyed || !Step(routine.Value))
                {
                    s_routines.Remove(routine);
                }
            }
            foreach (Object item in s_destroyQueue.ToArray())
            {
                DestroyNow(item);
            }
            s_destroyQueue.Clear();
            if (s_pendingScene >= 0)
            {
                int scene = s_pendingScene;
                s_pendingScene = -1;
                foreach (GameObject go in s_objects.ToArray())
                {
                    DestroyNow(go);
                }
                // Only Awake is sent, and only once the whole builder has run. Unity also sends
                // OnEnable.
                s_builders[scene]();
                foreach (GameObject go in s_objects.ToArray())
                {
                    foreach (Component component in go.m_components.ToArray())
                    {
                        if (component is MonoBehaviour behaviour)
                        {
                            Call(behaviour, "Awake");
                        }
                    }
                }
            }
        }

        internal static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject go in s_objects.ToArray())
            {
                foreach (Component component in go.m_components)
                {
                    if (component is MonoBehaviour behaviour && IsLive(behaviour))
                    {
                        live.Add(behaviour);
                    }
                }
            }
            return live;
        }

        private static bool IsLive(MonoBehaviour p_behaviour)
        {
            return !p_behaviour.m_destroyed && p_behaviour.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Calls a message such as Update; as in Unity, an exception is logged and the frame goes on.
        /// </summary>
        internal static void Call(MonoBehaviour p_behaviour, string p_method)
        {
            MethodInfo method = p_behaviour.GetType().GetMethod(p_method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                // Only a parameterless method is found, and its return value is dropped. A Start
                // written as an IEnumerator only creates the enumerator and never runs its body,
                // unlike Unity.
                method?.Invoke(p_behaviour, null);
            }
            catch (TargetInvocationException ex)
            {
                Debug.Log(ex.InnerException);
            }
        }

        internal static bool Step(IEnumerator p_routine)
        {
            try
            {
                return p_routine.MoveNext();
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
                return false;
            }
        }

        private static void DestroyNow(Object p_object)
        {
            if (!(p_object is GameObject) && !(p_object is Component))
            {
                p_object.m_destroyed = true;
                return;
            }
            // Destroying a Transform takes its whole GameObject down here. Unity refuses to
            // destroy a Transform.
            if (p_object is Component component && !(p_object is Transform))
            {
                component.m_destroyed = true;
                component.gameObject.m_components.Remove(component);
                return;
            }
            GameObject go = p_object as GameObject ?? ((Component)p_object).gameObject;
            go.transform.SetParent(null);
            MarkDestroyed(go);
        }

        private static void MarkDestroyed(GameObject p_object)
        {
            p_object.m_destroyed = true;
            s_objects.Remove(p_object);
            foreach (Component component in p_object.m_components)
            {
                component.m_destroyed = true;
            }
            foreach (Transform child in p_object.transform.m_children)
            {
                MarkDestroyed(child.gameObject);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single, Additive
    }

    public static class SceneManager
    {
        /// <summary>
        /// At the end of the frame every object of the scene is destroyed and the scene's registered
        /// builder makes the new one.
        /// </summary>
        public static void LoadScene(int p_sceneBuildIndex)
        {
            EngineHost.s_pendingScene = p_sceneBuildIndex;
        }

        public static void LoadScene(int p_sceneBuildIndex, LoadSceneMode p_mode)
        {
            LoadScene(p_sceneBuildIndex);
        }
    }
}
