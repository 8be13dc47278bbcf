/*
 * Extends a popup with a persisted per-type opt-out and a shared last-promo timestamp, which
 * PopupManager checks against remote minimums before offering another promo.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class PromoPopupScreen : PopupScreen
{
	/// <summary>
	/// Seconds from a fixed epoch to the last promo shown. It is shared by all promos and persisted
	/// on every set.
	/// </summary>
	private static int secondsLastPromo;

	private bool dontAsk;

	public static int SecondsLastPromo
	{
		get
		{
			return secondsLastPromo;
		}
		set
		{
			secondsLastPromo = value;
			PlayerPrefs.SetInt("SecondsLastPromo", value);
		}
	}

	public bool DontAsk
	{
		get
		{
			return dontAsk;
		}
		set
		{
			// Stored under the type's name. Opting out also saves prefs at once and removes the
			// promo from the manager's list.
			dontAsk = value;
			if (value)
			{
				PlayerPrefs.SetInt(Type.ToString(), 1);
				PlayerPrefs.Save();
				PopupManager.instance.RemovePromoFromAvailableList(Type);
			}
			else
			{
				PlayerPrefs.SetInt(Type.ToString(), 0);
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		if (PlayerPrefs.GetInt(Type.ToString()) == 1)
		{
			dontAsk = true;
		}
		// On a fresh install, the first promo to wake seeds the timestamp with the current time,
		// so the between-promos delay also counts from first launch.
		if (secondsLastPromo == 0 && PlayerPrefs.GetInt("SecondsLastPromo") > 0)
		{
			secondsLastPromo = PlayerPrefs.GetInt("SecondsLastPromo");
		}
		else if (secondsLastPromo == 0)
		{
			SecondsLastPromo = (int)(DateTime.Now - new DateTime(2015, 1, 1)).TotalSeconds;
		}
	}

	public override void Show()
	{
		// Opted-out promos, the no-ads promo when ads are off, and the Facebook promo without
		// Facebook installed are silently not shown.
		if (!DontAsk && ((Type != PopupType.NoAdsPromo || Singleton<AdvertisingManager>.Instance.ShowAds) && (Type != PopupType.FacebookShareApp || SocialManager.instance.FacebookInstalled)) && !DontAsk)
		{
			base.Show();
			SecondsLastPromo = (int)(DateTime.Now - new DateTime(2015, 1, 1)).TotalSeconds;
		}
	}

	public void ForceShow()
	{
		// Same conditions as Show, but the opt-out is ignored.
		if ((Type != PopupType.NoAdsPromo || Singleton<AdvertisingManager>.Instance.ShowAds) && (Type != PopupType.FacebookShareApp || SocialManager.instance.FacebookInstalled))
		{
			base.Show();
			SecondsLastPromo = (int)(DateTime.Now - new DateTime(2015, 1, 1)).TotalSeconds;
		}
	}

	public void SetNoMore()
	{
		DontAsk = true;
	}

	public void SetAgain()
	{
		DontAsk = false;
	}
}
