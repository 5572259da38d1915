// Plain stand-in for the ad service (AdmobController): no ad network is reached and nothing is
// shown. An "ad" starts when asked, prints a line, and ends a moment later (never inside the call)
// by calling its end delegate with true. A test sets adAvailable to false to say no ad is there.
using System;
using System.Collections;
using UnityEngine;

public class AdmobController : MonoBehaviour
{
	public static AdmobController instance;

	public enum InterstitialType { LevelComplete }

	public Action<bool> rewardedAdsEndDelegate;
	public Action<bool> interstitialEndDelegate;

	public bool adAvailable = true;
	public float adSeconds = 1f;

	void Awake()
	{
		instance = this;
	}

	public bool ShowInterstitial(InterstitialType type)
	{
		if (!adAvailable) return false;
		StartCoroutine(PlayAd("interstitial " + type, false));
		return true;
	}

	public bool ShowRewardBasedVideo()
	{
		if (!adAvailable) return false;
		StartCoroutine(PlayAd("rewarded video", true));
		return true;
	}

	IEnumerator PlayAd(string kind, bool rewarded)
	{
		print("Ad stand-in: " + kind + " started");
		yield return new WaitForSeconds(adSeconds);
		print("Ad stand-in: " + kind + " ended");
		Action<bool> end = rewarded ? rewardedAdsEndDelegate : interstitialEndDelegate;
		if (end != null) end(true);
	}
}
