// Stand-in for the uCP colour picker: a component that keeps its colour.
using UnityEngine;

namespace uCP
{
    public class ColorPicker : MonoBehaviour
    {
        public Color color = Color.white;
        public void UpdateUI() { }
    }
}
