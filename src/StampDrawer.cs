using UnityEngine;
using UnityEngine.UI;

public class StampDrawer : MonoBehaviour, IDrawer {

    public GameObject stampTemplate;

	public GameObject StampTemplate
	{
		set
		{
			stampTemplate = value;
		}
	}

	public string SortingLayer { get; set; }

	/// <summary>
	/// Empty methods. in this project, the only method used in this class is the "KeyValuePair<Tool, bool>(Tool.Stamp, StampActions.DrawBegin" function
	/// </summary>

	#region stuff to make the Drawer main interface work

	public void InitObject()
    {
    }

    public void AppStart()
    {
    }

    public void ActivateDrawer()
    {
	}

    public void ChangeColor()
    {
    }

    public void DrawMove(Vector3 touchPosition)
    {
    }
	
    public void DrawEnd()
    {
    }

    public void CancelCurrentDrawingAction()
    {
    }
	#endregion
	public void ClearObjects()
	{
		// Destroys every stamp in the scene tagged StampObject, then lets StampManager clear what
		// it tracks.
		foreach(GameObject obj in GameObject.FindGameObjectsWithTag("StampObject"))
		{
			Destroy(obj);
		}
        Singleton<StampManager>.Instance.ClearObjects();
    }

    public void DrawBegin(Vector3 touchPosition, int sortingOrder)
    {
		/*
		 * A stamp template is a button on the canvas. When the user starts pushing the button, a stamp is created.
		 * At this moment, the 'stampTemplate' variable is not null.
		 */
        if (stampTemplate != null)
        {
			// Uses the sprite of the template's first child Image, so a template must have such a
			// child.
			Singleton<StampManager>.Instance.InstantiateStamp(stampTemplate.transform.GetChild(0).gameObject.GetComponent<Image>().sprite, touchPosition);
            stampTemplate = null; //prevent the same template from making multiple new stamps.
        }
    }

	/// <summary>
	/// Create a stamp from a stamp object in a locally saved file.
	/// </summary>
	/// <param name="stamp"></param>
	public void DrawFromObject(StampSaveObject stamp)
	{
		Singleton<StampManager>.Instance.InstantiateStamp(stamp);
	}
}
