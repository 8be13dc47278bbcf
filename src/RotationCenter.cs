using UnityEngine;

/// <summary>
/// The mark at the centre of the mandala creator's canvas, about which every stroke is repeated.
/// </summary>
public class RotationCenter : Singleton<RotationCenter>
{
    public void setInitialPosition(int canvasHeight)
    {
        transform.position = new Vector3(Screen.width / 2f, Singleton<CanvasBackground>.Instance.CanvasMinY + canvasHeight / 2f, transform.position.z);
    }
}
