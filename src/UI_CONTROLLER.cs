/*
 * Drives the coin UI and the run-end popups: the top bar texts, the distance bonus panel shown
 * after game over or level completion, and the offline earnings popup. Opening a run-end popup may
 * first play an interstitial, and InterstitialEnd then reopens the popup. Choosing the doubled
 * bonus plays a rewarded video, and its RewardedAdsEnd callback doubles numBonusCoins and the
 * displayed amount. Closing the distance panel counts the coins into GameController.moneyAmount,
 * then after 3.8 seconds hides the panel, resets the level and starts a new game. Both popups
 * share closePopupPressed, which blocks repeated close presses while a close is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum RewardedAdsPopupTypeEnum {GAME_OVER, LEVEL_COMPLETED, DISTANCE_BONUS, OFFLINE_BONUS}

public class UI_CONTROLLER : MonoBehaviour
{
	/// <summary>
	/// Singleton set by the first instance to wake; later instances leave it unchanged.
	/// </summary>
	public static UI_CONTROLLER instance;
	public GameObject END_level_TOP;

	[Header("TOP")]
	public Text textMoney;
	public Text textMetersProgress;
	public Text textMetersBest;
	public Text textCurrentLevel;
	public Text textNextLevel;

	[Header("DISTANCE BONUS PANEL")]
	public GameObject distanceBonusPanel;
	public Text levelCompleteText;
	public Text distanceBonusText;
	public Text distanceDoubleBonusText;
	public GameObject distanceDoubleBonusButton;
	[NonSerialized] public bool distanceBonusPanelIsActive;

	bool showingCutScene = false;
	bool closePopupPressed = false;

	[Header("OFFLINE BONUS PANEL")]
	public GameObject offlinePopup;
	public Text offlineBonusText;
	public Text offlineDoubleBonusText;
	public GameObject offlineDoubleBonusButton;
	/// <summary>
	/// Bonus held by whichever popup is open; RewardedAdsEnd doubles it, and the distance panel
	/// pays it out through distanceBonusText.
	/// </summary>
	float numBonusCoins;

	/// <summary>
	/// Tells the ad callbacks which popup they belong to; it is set before an ad is requested and
	/// read by RewardedAdsEnd and InterstitialEnd.
	/// </summary>
	RewardedAdsPopupTypeEnum currentRewardedAdsPopupTypeEnum;

	/// <summary>
	/// Shows or hides the double-bonus button on the distance panel.
	/// </summary>
	bool isUsingAdvertising = true;
	

	void Awake()
	{
	    if(instance == null)
		{
	        instance = this;
		}

		// The game starts with the badge hidden and the next-level number red.
		SetEndLevelTopBadge();
	}

	/// <summary>
	/// hideBadge = true hides END_level_TOP and turns the next-level number red; false shows the
	/// badge and turns the number white.
	/// </summary>
	public void SetEndLevelTopBadge(bool hideBadge = true)
	{
		END_level_TOP.SetActive(!hideBadge);


		if(hideBadge)
		{
			Color c;
			ColorUtility.TryParseHtmlString("#FF0000FF", out c);
			textNextLevel.color = c;
		}
		else
		{
			textNextLevel.color = Color.white;
		}
	}

	void Start()
	{
		// Routes ad completion back here so a popup can resume once its ad closes.
		AdmobController.instance.rewardedAdsEndDelegate = RewardedAdsEnd;
		AdmobController.instance.interstitialEndDelegate = InterstitialEnd;
	}

	public void SetLevelText()
	{
		textCurrentLevel.text = "" + GameController.instance.currentLevel;
		textNextLevel.text = "" + (GameController.instance.currentLevel + 1);	
	}

	public void ShowGameOverPopup()
	{
		currentRewardedAdsPopupTypeEnum = RewardedAdsPopupTypeEnum.GAME_OVER;

		// If at least 45 seconds have passed and an interstitial actually shows, the timer
		// restarts and the popup waits for InterstitialEnd; otherwise the popup opens at once.
		if(GameController.interstitialTime >= 45f)
		{
			if(AdmobController.instance.ShowInterstitial(AdmobController.InterstitialType.LevelComplete))
			{
				GameController.interstitialTime = 0;
				return;
			}
		}

		ShowGameOverPopup_2();
	}

	public void ShowGameOverPopup_2()
	{
		closePopupPressed = false;

		distanceBonusPanelIsActive = true;
		distanceBonusPanel.gameObject.SetActive(true);

		// Uses the same panel as level completion, but hides the caption. The doubled figure is
		// only displayed; the amount paid is read later from distanceBonusText.
		numBonusCoins = GameController.instance.lastResult;

		distanceBonusText.text = "" + numBonusCoins;
		distanceDoubleBonusText.text = "" + (numBonusCoins * 2);

		levelCompleteText.gameObject.SetActive(false);

		distanceDoubleBonusButton.SetActive(isUsingAdvertising);
	}

	public void ShowLevelCompletePopup()
	{
		currentRewardedAdsPopupTypeEnum = RewardedAdsPopupTypeEnum.LEVEL_COMPLETED;

		if(GameController.interstitialTime >= 45f)
		{
			if(AdmobController.instance.ShowInterstitial(AdmobController.InterstitialType.LevelComplete))
			{
				GameController.interstitialTime = 0;
				return;
			}
		}

		ShowLevelCompletePopup_2();
	}

	public void ShowLevelCompletePopup_2()
	{
		closePopupPressed = false;

		distanceBonusPanelIsActive = true;
		distanceBonusPanel.gameObject.SetActive(true);

		numBonusCoins = GameController.instance.lastResult;

		distanceBonusText.text = "" + numBonusCoins;
		distanceDoubleBonusText.text = "" + (numBonusCoins * 2);

		levelCompleteText.gameObject.SetActive(true);

		// Shows the level before currentLevel, so with currentLevel 5 the caption reads LEVEL 4
		// COMPLETED.
		levelCompleteText.text = "LEVEL " + (GameController.instance.currentLevel - 1) + "\nCOMPLETED";

		distanceDoubleBonusButton.SetActive(isUsingAdvertising);
	}

	public void CloseDistanceBonusPanel(bool doubleBonus)
	{
		Debug.Log("CloseDistanceBonusPanel " + doubleBonus + " " + GameController.gameStatesEnum + " " + closePopupPressed);

		// Ignores repeat presses while a close is already running.
		if(closePopupPressed == true)
		{
			return;
		}

		closePopupPressed = true;

		// Whether or not the video starts, the lock is released and the panel stays open, so the
		// player still closes it with the plain button. A successful video first raises the amount
		// through RewardedAdsEnd.
		if(doubleBonus)
		{	
			if(AdmobController.instance.ShowRewardBasedVideo())
			{
				currentRewardedAdsPopupTypeEnum = RewardedAdsPopupTypeEnum.DISTANCE_BONUS;
				MonoBehaviour.print("CloseDistanceBonusPanel 2");

				closePopupPressed  = false;
			}
			else
			{
				closePopupPressed = false;
			}
		}
		else
		{
			CloseDistanceBonusPanel_2();
		}
	}

	void CloseDistanceBonusPanel_2()
	{
		MonoBehaviour.print("CloseDistanceBonusPanel_2 !!!");

		// Both coroutines run side by side: coins are counted into the total while the panel stays
		// visible until the 3.8-second close.
		CoinsAnimation.instance.StartAnimation();

		StartCoroutine(ClosePopupWait());
		StartCoroutine(AddCoinsWait());

	}

	IEnumerator ClosePopupWait()
	{
		yield return new WaitForSeconds(3.8f);

		distanceBonusPanelIsActive = false;
		distanceBonusPanel.SetActive(false);

		// Only a completed level advances the plane and sets the state back to GAME; in both cases
		// the level is then reset and a new game started.
		if(GameController.gameStatesEnum == GameStatesEnum.LEVEL_COMPLETED)
		{
			PaperplaneController.instance.NextLevel();
			GameController.gameStatesEnum = GameStatesEnum.GAME;
		}

		GameController.instance.ResetLevel();

		GameController.instance.StartGame();

		closePopupPressed = false;
	}

	public IEnumerator AddCoinsWait()
	{
		yield return new WaitForSeconds(0.1f);

		// The amount is read from the panel text rather than from numBonusCoins, so a doubled
		// bonus written by RewardedAdsEnd is what gets paid.
		int bonusNum = int.Parse (instance.distanceBonusText.text);
		float bonusPart = bonusNum / 40f;

		int bonusWaitDecrement = 40;
		// The final total is fixed before counting so per-step rounding can't leave it off. A
		// bonus of 100 gives steps of 2.5, which Mathf.RoundToInt rounds to 2, so 40 steps add 80
		// before the total is set to the full +100.
		int finalMoneyNum = (GameController.moneyAmount + bonusNum);

		while (bonusWaitDecrement > 0) 
		{
			bonusWaitDecrement -= 1;

			GameController.moneyAmount += Mathf.RoundToInt(bonusPart);
			instance.textMoney.text = "" + GameController.moneyAmount;

			yield return new WaitForSeconds(0.007f);
		}

		GameController.moneyAmount = finalMoneyNum;
		instance.textMoney.text = "" + GameController.moneyAmount;
		GameController.instance.SaveCoinsAmount();
	}

	public void ShowOfflinePopup(long numSeconds)
	{
		closePopupPressed = false;

		// numSeconds / 60 is integer division, so only whole minutes count: 150 seconds at
		// parameter_3 0.8 gives 2 × 0.8 = 1.6, shown as 2. Anything under 60 seconds gives 0, and
		// the popup stays hidden.
		numBonusCoins =  ((numSeconds / 60) * Upgrades.instance.parameter_3);

		if(Mathf.RoundToInt(numBonusCoins) == 0)
		{
			offlinePopup.SetActive(false);
			return;
		}

		offlinePopup.SetActive(true);

		offlineBonusText.text = "" + Mathf.RoundToInt(numBonusCoins);
		offlineDoubleBonusText.text = "" + (Mathf.RoundToInt(numBonusCoins) * 2);

        offlineDoubleBonusButton.SetActive(false);
	}	

	public void CloseOfflineBonusPopup(bool doubleBonus)
	{
		Debug.Log("CloseOfflineBonusPopup " + doubleBonus + " " + closePopupPressed);

		if(closePopupPressed == true)
		{
			return;
		}

		closePopupPressed = true;

		if(isUsingAdvertising && doubleBonus == true)
		{
		}
		else
		{
			CloseOfflineBonusPopup_2();
		}
	}

	void CloseOfflineBonusPopup_2()
	{
		MonoBehaviour.print("CloseOfflineBonusPopup_2 ");

		// The rounded bonus is credited and saved at once; RestoreKickBar keeps the popup up for
		// 3.8 seconds.
		GameController.moneyAmount += Mathf.RoundToInt(numBonusCoins);
		instance.textMoney.text = "" + GameController.moneyAmount;
		GameController.instance.SaveCoinsAmount();

		CoinsAnimation.instance.StartAnimation();

		StartCoroutine(RestoreKickBar());
	}

	IEnumerator RestoreKickBar()
	{
		// Stops the kick bar during the coin animation, then restarts it, hides the popup and
		// releases the close lock.
		GameController.instance.kickBar.StopMovement();

		yield return new WaitForSeconds(3.8f);

		GameController.instance.kickBar.StartMovement();

		offlinePopup.SetActive(false);

		closePopupPressed  = false;
	}
	
	public void RewardedAdsEnd(bool success)
	{
		MonoBehaviour.print("RewardedAdsEnd " + currentRewardedAdsPopupTypeEnum + " " + success);

		if(success)
		{
			// Doubles the pending amount, writes it to the matching bonus text and hides that
			// popup's double button. A failed video leaves the amount unchanged, and in either
			// case the lock is released.
			numBonusCoins *= 2;

			if(currentRewardedAdsPopupTypeEnum == RewardedAdsPopupTypeEnum.OFFLINE_BONUS)
			{
				offlineDoubleBonusButton.SetActive(false);

				offlineBonusText.text = "" + numBonusCoins;
			}
			else
			{
				distanceDoubleBonusButton.SetActive(false);

				distanceBonusText.text = "" + numBonusCoins;
			}
		}

		closePopupPressed  = false;
	}

	public void InterstitialEnd(bool success)
	{
		// Reopens the popup that waited on the interstitial. The level-complete case goes through
		// ShowLevelCompletePopup again, so it passes the 45-second check once more before reaching
		// ShowLevelCompletePopup_2. Other popup types do nothing here.
		switch(currentRewardedAdsPopupTypeEnum)
		{
			case RewardedAdsPopupTypeEnum.GAME_OVER:
			ShowGameOverPopup_2();
			break;

			case RewardedAdsPopupTypeEnum.LEVEL_COMPLETED:
			ShowLevelCompletePopup();
			break;
		}
	}
}
