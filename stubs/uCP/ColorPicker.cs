// Stand-in for the uCP colour picker: a component that keeps its colour and tells its change event when the
// colour changes.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace uCP
{
    public class ColorPicker : MonoBehaviour
    {
        [Serializable] public class ColorEvent : UnityEvent<Color> { }
        public ColorEvent onValueChanged = new ColorEvent();
        [SerializeField] Color m_Color = Color.white;
        public Color color
        {
            get => m_Color;
            set
            {
                if (value == m_Color) return;
                m_Color = value;
                onValueChanged.Invoke(value);
            }
        }
        public void UpdateUI() { }
    }
}
