/*
 * Sizes and places the orthographic camera so one world unit equals one screen pixel, with the
 * view's bottom-left corner at the world origin; CanvasBackground runs setCamera again after it
 * resizes the canvas.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{

    /// <summary>
    /// on awake set camera
    /// </summary>
    void Awake()
    {
        setCamera();
    }

    //set camera based on screen hieght and width ratio, so that it stays in the same fov
    //independent of screen hieght and with ratio's. centers it in the middle.
    public void setCamera()
    {
        //if it leaves two wide borders it looks better, when image isent switched of halve a border pixel
        //it clips on the edged by one pixel.

        if(Screen.height % 2 == 0)
        {
            this.transform.gameObject.GetComponent<Camera>().orthographicSize = Screen.height/2;
            this.transform.position = new Vector3(Screen.width/2,Screen.height/2,-10);
        }
        else
        {
            // Screen.height/2 is integer division, so an odd height such as 801 gives 400; adding
            // 0.5 restores the exact half, 400.5, for both the size and the y position.
            this.transform.gameObject.GetComponent<Camera>().orthographicSize = Screen.height/2 + 0.5f;
            this.transform.position = new Vector3(Screen.width/2,(Screen.height/2 + 0.5f),- 10);
        }
    }

}
