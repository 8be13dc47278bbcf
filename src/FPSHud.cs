/*
 * Draws a smoothed frame-time and frames-per-second readout in dark blue text at the top left of
 * the screen.
 */
using UnityEngine;

public class FPSHud : MonoBehaviour
{
    float deltaTime = 0.0f;
    // Update is called once per frame
    void Update()
    {
        // Each frame moves the average 10% toward the latest delta; for example, 0.016 becomes
        // 0.0176 after a 0.032 frame.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = new Color (0.0f, 0.0f, 0.5f, 1.0f);
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
