// Stand-in for Unity's UI and events (UnityEngine.UI, UnityEngine.Events): the members the
// jukebox's scripts use, drawing nothing. See Object.cs.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 p_arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> m_calls = new List<UnityAction>();

        public void AddListener(UnityAction p_call)
        {
            m_calls.Add(p_call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in m_calls.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> p_call)
        {
            m_calls.Add(p_call);
        }

        public void Invoke(T0 p_arg0)
        {
            foreach (UnityAction<T0> call in m_calls.ToArray())
            {
                call(p_arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = string.Empty;
    }

    public class Image : Component
    {
        private static readonly Texture2D s_white = new Texture2D(4, 4);
        public Sprite sprite;

        public Texture mainTexture
        {
            get { return sprite ? sprite.texture : s_white; }
        }
    }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();

        internal override void OnCopied()
        {
            onClick = new UnityEvent();
        }
    }

    public class Slider : Component
    {
        /// <summary>
        /// Plain fields in this stub: changing minValue or maxValue leaves value unclamped, unlike
        /// Unity's Slider, which clamps value again.
        /// </summary>
        public float minValue = 0f;
        public float maxValue = 1f;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        private float m_value;

        public float value
        {
            get { return m_value; }
            set
            {
                float clamped = value < minValue ? minValue : value > maxValue ? maxValue : value;
                if (clamped != m_value)
                {
                    m_value = clamped;
                    onValueChanged.Invoke(m_value);
                }
            }
        }

        internal override void OnCopied()
        {
            onValueChanged = new UnityEvent<float>();
        }
    }

    public class ScrollRect : Component
    {
        /// <summary>
        /// A plain field here: setting it moves no content, unlike Unity's ScrollRect.
        /// </summary>
        public float verticalNormalizedPosition = 1f;
    }
}
