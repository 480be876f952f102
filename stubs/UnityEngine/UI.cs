// Stand-in for Unity's UI package (UGUI) and UnityEngine.Events (not Unity's code): components that
// hold what the screen shows; the host prints them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private readonly List<Action> listeners = new List<Action>();

        public void AddListener(Action listener) => listeners.Add(listener);

        public void Invoke() => listeners.ForEach(l => l());
    }

    public class UnityEvent<T0>
    {
        private readonly List<Action<T0>> listeners = new List<Action<T0>>();

        public void AddListener(Action<T0> listener) => listeners.Add(listener);

        public void Invoke(T0 arg0) => listeners.ForEach(l => l(arg0));
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : Component
    {
        public string text { get; set; } = "";
    }

    public class Image : Component
    {
        public Color color { get; set; } = new Color { r = 1f, g = 1f, b = 1f, a = 1f };
    }

    public class RectMask2D : Component
    {
        public Vector4 padding { get; set; }
    }

    public class Button : Component
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    /// <summary>
    /// The value stays between 0 and maxValue; a change calls the onValueChanged listeners.
    /// </summary>
    public class Slider : Component
    {
        private float current;

        public float maxValue { get; set; } = 1f;
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        public float value
        {
            get => current;
            set
            {
                float clamped = Mathf.Clamp(value, 0f, maxValue);
                if (clamped != current)
                {
                    current = clamped;
                    onValueChanged.Invoke(clamped);
                }
            }
        }
    }
}
