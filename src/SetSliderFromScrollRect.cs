/*
 * Mirrors a scroll rect's vertical position onto this object's slider, skipping zero or negative
 * values.
 */
using UnityEngine;

public class SetSliderFromScrollRect : MonoBehaviour
{
    public void SetValue(Vector2 ScrollRectPosition)
    {
        if (ScrollRectPosition.y > 0)
        {
            gameObject.GetComponent<UnityEngine.UI.Slider>().value = ScrollRectPosition.y;
        }

    }
}
