/*
 * Manages four purchasable upgrades. Each has a saved level, a price and a gameplay parameter
 * derived from that level, plus a pair of normal and gray buttons. Awake loads the levels from the
 * PlayerPrefs keys upgr_1 to upgr_4, rebuilds prices, parameters and texts in that order, and
 * hides the gray buttons. A click that GameController accepts as affordable raises that level,
 * repeats the same rebuild and saves the new level. Each price rebuild also schedules
 * CheckGrayButtons for the end of the frame, which grays out upgrades the player cannot afford.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class Upgrades : MonoBehaviour
{
	/// <summary>
	/// Singleton set by the first instance to wake.
	/// </summary>
	public static Upgrades instance = null;

	[NonSerialized] public int parameterLevel_1 = 0;
	[NonSerialized] public int parameterLevel_2 = 0;
	[NonSerialized] public int parameterLevel_3 = 0;
	[NonSerialized] public int parameterLevel_4 = 0;

	public Text textLevel_1;
	public Text textLevel_2;
	public Text textLevel_3;
	public Text textLevel_4;

	public Text textPrice_1;
	public Text textPrice_2;
	public Text textPrice_3;
	public Text textPrice_4;

	/// <summary>
	/// These defaults are overwritten in Awake by UpgradeParameters; parameter_4, for example,
	/// becomes 1 at level 0, not 4. parameter_3 is the offline coins per minute used by
	/// UI_CONTROLLER.ShowOfflinePopup.
	/// </summary>
	[NonSerialized] public float parameter_1 = 1f;
	[NonSerialized] public float parameter_2 = 1f;
	[NonSerialized] public float parameter_3 = 0.8f;
	[NonSerialized] public float parameter_4 = 4f;

	/// <summary>
	/// These starting prices are replaced in Awake by UpgradePrices.
	/// </summary>
	int price_1 = 15;
	int price_2 = 15;
	int price_3 = 15;
	int price_4 = 15;

	public AnimationCurve upgrade_2_CURVE;
    public GameObject[] grayButtons;
    public GameObject[] normalButtons;
	public Color[] colorsArray;

	void Awake()
	{
		if(instance == null)
		{
			instance = this;
		}

		LoadSavedUpgrades();

		// The gray buttons are hidden here, and the end-of-frame CheckGrayButtons queued by
		// LoadSavedUpgrades then sets their real state.
		for (int i = 0; i < grayButtons.Length; i++) 
		{
			grayButtons[i].SetActive(false);
		}
	}

	void SetTestUpgrades()
	{
		parameterLevel_1 = 5;
		parameterLevel_2 = 2;
	}

	public void Click_1()
	{
		Debug.Log("Click_1 " + parameter_1);

		// On success the level rises by one, prices, parameters and texts are rebuilt from all
		// four levels, and the new level is saved.
		if(GameController.instance.IsEnoughMoney(price_1))
		{
			parameterLevel_1 ++;

			UpgradePrices();
			UpgradeParameters();
			UpdateTextFields();

			PlayerPrefs.SetInt("upgr_1", parameterLevel_1);
			PlayerPrefs.Save();
		}
	}

	public void Click_2()
	{
      	Debug.Log("Click_2");

		if(GameController.instance.IsEnoughMoney(price_2))
		{
			parameterLevel_2 ++;

			UpgradePrices();
			UpgradeParameters();
			UpdateTextFields();

            PlayerPrefs.SetInt("upgr_2", parameterLevel_2);
            PlayerPrefs.Save();
		}
	}

	public void Click_3()
	{
      	Debug.Log("Click_3");

		if(GameController.instance.IsEnoughMoney(price_3))
		{
			parameterLevel_3 ++;

			UpgradePrices();
			UpgradeParameters();
			UpdateTextFields();

            PlayerPrefs.SetInt("upgr_3", parameterLevel_3);
            PlayerPrefs.Save();
		}
	}

	public void Click_4()
	{
     	Debug.Log("Click_4");

		if(GameController.instance.IsEnoughMoney(price_4))
		{
			parameterLevel_4 ++;

			UpgradePrices();
			UpgradeParameters();
			UpdateTextFields();

            PlayerPrefs.SetInt("upgr_4", parameterLevel_4);
            PlayerPrefs.Save();
		}
	}
	
	int IncreasePrice(float previousPrice)
	{
		return Mathf.RoundToInt(previousPrice * 1.25f);
	}

	void UpgradePrices()
	{
		float defultPrice1 = 100;
		float defultPrice2 = 100;
		float defultPrice3 = 100;
		float defultPrice4 = 100;

		float increment1 = 0;

		// Upgrades 1 to 3 grow by an increasing step, so level n costs 100 + 25·n·(n+1); level 3
		// is 100 + 50 + 100 + 150 = 400.
		for (int i = 0; i < parameterLevel_1; i++) 
		{
			increment1 += 50;
			defultPrice1 += increment1;
		}

		price_1 = Mathf.RoundToInt(defultPrice1);

		float increment2 = 0;

		for (int i = 0; i < parameterLevel_2; i++) 
		{
			increment2 += 50;
			defultPrice2 += increment2;
		}

		price_2 = Mathf.RoundToInt(defultPrice2);

		float increment3 = 0;

		for (int i = 0; i < parameterLevel_3; i++) 
		{
			increment3 += 50;
			defultPrice3 += increment3;
		}

		price_3 = Mathf.RoundToInt(defultPrice3);

		// Upgrade 4 grows by 25% per level instead: level 2 costs 100 × 1.25² = 156.25, rounded to
		// 156.
		for (int i = 0; i < parameterLevel_4; i++) 
		{
			defultPrice4 *= 1.25f;
		}

		price_4 = Mathf.RoundToInt(defultPrice4);

		// The gray check is queued rather than called, so it runs after the rest of this frame.
		StartCoroutine(CheckGrayButtonsWait());
	}

	IEnumerator CheckGrayButtonsWait()
	{
		yield return new WaitForEndOfFrame();

		CheckGrayButtons();
	}
		
	void UpgradeParameters()
	{
		// Level 5 gives parameter_1 = 1 + 0.6 = 1.6.
		parameter_1 = 1f + 0.12f * parameterLevel_1;

		// Levels 0 to 100 sample the curve from 0 to 1; parameter_2 falls from 10 as the curve
		// value rises, so a curve value of 0.3 gives 7.
		float upgr_2_animCurveValue = upgrade_2_CURVE.Evaluate(0.01f * parameterLevel_2);
		parameter_2 = 10 - 10 * upgr_2_animCurveValue;
		Debug.Log("parameterLevel_2 " + parameterLevel_2 + " " + parameter_2 + " " + upgr_2_animCurveValue);

		// Both grow by 0.275 per level, starting from 0.8 and 1.
		parameter_3 = 0.8f + 0.275f * parameterLevel_3;
		parameter_4 = 1f + 0.275f * parameterLevel_4;
    }

	void UpdateTextFields()
	{
		textLevel_1.text = "" + parameterLevel_1;
		textPrice_1.text = "" + price_1;

		textLevel_2.text = "" + parameterLevel_2;
		textPrice_2.text = "" + price_2;

		textLevel_3.text = "" + parameterLevel_3;
		textPrice_3.text = "" + price_3;

		textLevel_4.text = "" + parameterLevel_4;
		textPrice_4.text = "" + price_4;
	}

	public void LoadSavedUpgrades()
	{

		// A level with no saved key keeps its current value, which is 0 on first launch.
		if( PlayerPrefs.HasKey("upgr_1"))
		{
			parameterLevel_1 = PlayerPrefs.GetInt("upgr_1");
		}

		if(PlayerPrefs.HasKey("upgr_2"))
		{
			parameterLevel_2 = PlayerPrefs.GetInt("upgr_2");
		}

		if(PlayerPrefs.HasKey("upgr_3"))
		{
			parameterLevel_3 = PlayerPrefs.GetInt("upgr_3");
		}

		if(PlayerPrefs.HasKey("upgr_4"))
		{
			parameterLevel_4 = PlayerPrefs.GetInt("upgr_4");
		}

		UpgradePrices();
		UpgradeParameters();
		UpdateTextFields();
	}

    public void CheckGrayButtons()
    {
        // Only the first three upgrades are checked, so grayButtons, normalButtons and colorsArray
        // need at least three entries. An unaffordable upgrade switches to its gray button and a
        // gray level number; an affordable one gets back its normal button and its colorsArray
        // color.
        if (GameController.moneyAmount < price_1)
        {
            grayButtons[0].SetActive(true);
            normalButtons[0].SetActive(false);

			Color c;
			ColorUtility.TryParseHtmlString ("#7f7f7fFF", out c);
			textLevel_1.color = c;

        }
        else
        {
            grayButtons[0].SetActive(false);
            normalButtons[0].SetActive(true);
			textLevel_1.color = colorsArray[0];
        }

        if (GameController.moneyAmount < price_2)
        {
            grayButtons[1].SetActive(true);
            normalButtons[1].SetActive(false);

			Color c;
			ColorUtility.TryParseHtmlString ("#7f7f7fFF", out c);
			textLevel_2.color = c;			
		}
        else
        {
            grayButtons[1].SetActive(false);
            normalButtons[1].SetActive(true);
			textLevel_2.color = colorsArray[1];
        }

        if (GameController.moneyAmount < price_3)
        {
            grayButtons[2].SetActive(true);
            normalButtons[2].SetActive(false);

			Color c;
			ColorUtility.TryParseHtmlString ("#7f7f7fFF", out c);
			textLevel_3.color = c;

        }
        else
        {
            grayButtons[2].SetActive(false);
            normalButtons[2].SetActive(true);
			textLevel_3.color = colorsArray[2];
		}
    }
}
