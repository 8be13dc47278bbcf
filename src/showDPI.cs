/*
 * Shows the screen DPI in this object's Text component.
 */
using UnityEngine;
using UnityEngine.UI;

public class showDPI : MonoBehaviour
{
    void Start()
    {
        gameObject.GetComponent<Text>().text = Screen.dpi + " DPI";
    }
}
