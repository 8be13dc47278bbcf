using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The splash screen shown at launch. Once the scene has started it builds the index of colouring pages, hides
/// its screen and tells its listeners.
/// </summary>
public class SplashLoader : MonoBehaviour
{
	public static event Action OnSplashLoaderHide;

	[SerializeField] private GameObject splashScreen;

	private IEnumerator Start()
	{
		// One frame, so that every other object has run its Start.
		yield return null;
		MainColorBarController.Instance.InitColorBar();
		WindowManager.instance.SetDesignButtonOnIndex();
		InitColoringpageIndex.instance.LoadColoringpageThumbnails();
		if (splashScreen != null)
		{
			splashScreen.SetActive(false);
		}
		if (OnSplashLoaderHide != null)
		{
			OnSplashLoaderHide();
		}
	}
}
