/*
 * Shows or hides one popup through an animator bool named TriggerName and keeps static track of
 * the single open popup type. Hide resets it to none whatever was open.
 */
using DG.Tweening;
using UnityEngine;

public class PopupScreen : MonoBehaviour
{
	public string TriggerName;

	public PopupType Type;

	private bool shown;

	private static PopupType currentlyOpenPopup = PopupType.none;

	/// <summary>
	/// Static, so the first screen to wake supplies the animator that every screen drives.
	/// </summary>
	private static Animator popupAnimator;

	public bool Shown => shown;

	public static PopupType CurrentlyOpenPopup => currentlyOpenPopup;

	protected virtual void Awake()
	{
		if (popupAnimator == null)
		{
			popupAnimator = gameObject.GetComponent<Animator>();
		}
	}

	public virtual void Show()
	{
		popupAnimator.SetBool(TriggerName, value: true);
		shown = true;
		currentlyOpenPopup = Type;
	}

	public void Hide()
	{
		popupAnimator.SetBool(TriggerName, value: false);
		shown = false;
		currentlyOpenPopup = PopupType.none;
	}
}
