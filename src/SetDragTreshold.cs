using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class SetDragTreshold : MonoBehaviour
{

    public Text message;

    void Start()
    {

        //Set only if we have a dpi
        if (Screen.dpi > 0)
        {
            // Screen.dpi is 0 when unknown, hence the guard; a 300 dpi screen gives a 10 pixel
            // drag threshold so drags feel the same size on any density.
            gameObject.GetComponent<EventSystem>().pixelDragThreshold = Mathf.RoundToInt(Screen.dpi / 30);
        }

    }

    // Update is called once per frame
    void Update()
    {

    }
}
