// Stand-in for the Unity engine (UnityEngine): a plain replacement that lets the jukebox's scripts
// build and run outside Unity. It renders nothing; it keeps the object tree, the frame loop and the
// keys, with only the members the scripts call and the host surface of EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name = string.Empty;
        internal bool m_destroyed;

        public static implicit operator bool(Object p_object)
        {
            return !(p_object is null) && !p_object.m_destroyed;
        }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object p_left, Object p_right)
        {
            bool leftNull = !p_left;
            bool rightNull = !p_right;
            if (leftNull || rightNull)
            {
                return leftNull && rightNull;
            }
            return ReferenceEquals(p_left, p_right);
        }

        public static bool operator !=(Object p_left, Object p_right)
        {
            return !(p_left == p_right);
        }

        public static Object FindObjectOfType(Type p_type)
        {
            foreach (GameObject go in EngineHost.s_objects)
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component component in go.m_components)
                    {
                        if (p_type.IsInstanceOfType(component))
                        {
                            return component;
                        }
                    }
                }
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        /// <summary>
        /// Deep copy of the object's GameObject tree. Fields that point inside the copied tree are
        /// pointed at the copy; Awake runs on the copy's behaviours at once.
        /// </summary>
        public static T Instantiate<T>(T p_original) where T : Object
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject source = p_original as GameObject ?? ((Component)(Object)p_original).gameObject;
            CopyTree(source, map);
            // Only fields that directly hold an Object are remapped. References inside lists or
            // arrays still point at the original tree, while Unity remaps those too.
            foreach (Object copy in map.Values)
            {
                for (Type type = copy.GetType(); copy is Component && type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(copy) is Object target && map.TryGetValue(target, out Object mapped))
                        {
                            field.SetValue(copy, mapped);
                        }
                    }
                }
            }
            foreach (Object copy in new List<Object>(map.Values))
            {
                if (copy is MonoBehaviour behaviour)
                {
                    // Awake runs on every copied behaviour, even under an inactive object, where
                    // Unity waits until it becomes active.
                    EngineHost.Call(behaviour, "Awake");
                }
            }
            return (T)map[p_original];
        }

        private static GameObject CopyTree(GameObject p_source, Dictionary<Object, Object> p_map)
        {
            GameObject copy = new GameObject(p_source.name);
            RectTransform from = (RectTransform)p_source.transform;
            RectTransform to = (RectTransform)copy.transform;
            copy.m_active = p_source.m_active;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta;
            p_map[p_source] = copy;
            p_map[from] = to;
            foreach (Component component in p_source.m_components)
            {
                if (component is Transform)
                {
                    continue;
                }
                // MemberwiseClone copies private and non-serialized fields as well. Unity copies
                // serialized fields only, so such fields start at their defaults there.
                Component clone = (Component)component.MemberwiseClone();
                clone.OnCopied();
                copy.Attach(clone);
                p_map[component] = clone;
            }
            foreach (Transform child in from.m_children)
            {
                CopyTree(child.gameObject, p_map).transform.SetParent(to, false);
            }
            return copy;
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object p_object)
        {
            if (!(p_object is null))
            {
                EngineHost.s_destroyQueue.Add(p_object);
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_active = true;

        public GameObject(string p_name)
        {
            name = p_name;
            transform = new RectTransform();
            Attach(transform);
            EngineHost.s_objects.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf
        {
            get { return m_active; }
        }

        internal bool activeInHierarchy
        {
            get { return m_active && !m_destroyed && (transform.m_parent is null || transform.m_parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool p_value)
        {
            m_active = p_value;
        }

        internal void Attach(Component p_component)
        {
            p_component.m_gameObject = this;
            m_components.Add(p_component);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in m_components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            // The object's own components are returned even when it is inactive. Unity returns a
            // component only from an active GameObject.
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.m_active)
                {
                    found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
                }
            }
            return found;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_gameObject.GetComponentInChildren<T>();
        }

        /// <summary>
        /// Called on a component copied by Instantiate, to drop state the copy must not share.
        /// </summary>
        internal virtual void OnCopied()
        {
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool m_started;

        /// <summary>
        /// Runs the routine to its first yield now, then one step a frame after Update.
        /// </summary>
        public void StartCoroutine(IEnumerator p_routine)
        {
            // Yielded values are ignored, so a WaitForSeconds or a nested routine resumes on the
            // next frame. This version also returns nothing, where Unity returns a Coroutine.
            if (EngineHost.Step(p_routine))
            {
                EngineHost.s_routines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(this, p_routine));
            }
        }

        internal override void OnCopied()
        {
            m_started = false;
        }
    }

    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        /// <summary>
        /// The scale in the world: the parents' scales times this one.
        /// </summary>
        public Vector3 lossyScale
        {
            get { return m_parent is null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return m_parent is null ? localPosition : m_parent.position + Vector3.Scale(m_parent.lossyScale, localPosition); }
            set { localPosition = m_parent is null ? value : Divide(value - m_parent.position, m_parent.lossyScale); }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform GetChild(int p_index)
        {
            return m_children[p_index];
        }

        public void SetParent(Transform p_parent)
        {
            SetParent(p_parent, true);
        }

        /// <summary>
        /// As in Unity, p_worldPositionStays keeps the world position and scale by changing the
        /// local ones.
        /// </summary>
        public void SetParent(Transform p_parent, bool p_worldPositionStays)
        {
            Vector3 worldPosition = position;
            Vector3 worldScale = lossyScale;
            m_parent?.m_children.Remove(this);
            m_parent = p_parent;
            m_parent?.m_children.Add(this);
            if (p_worldPositionStays)
            {
                position = worldPosition;
                localScale = m_parent is null ? worldScale : Divide(worldScale, m_parent.lossyScale);
            }
        }

        private static Vector3 Divide(Vector3 p_a, Vector3 p_b)
        {
            return new Vector3(p_a.x / p_b.x, p_a.y / p_b.y, p_a.z / p_b.z);
        }

        public void SetAsFirstSibling()
        {
            if (!(m_parent is null))
            {
                m_parent.m_children.Remove(this);
                m_parent.m_children.Insert(0, this);
            }
        }

        public void SetAsLastSibling()
        {
            if (!(m_parent is null))
            {
                m_parent.m_children.Remove(this);
                m_parent.m_children.Add(this);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Rect rect
        {
            // x and y are always 0 here. In Unity they depend on the pivot, for example -width/2
            // with the default centred pivot.
            get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); }
        }
    }
}
