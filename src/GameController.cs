/*
 * Runs one round of the throwing game and keeps the player's progress. Start loads saved data from
 * PlayerPrefs and calls StartGame, which resets the state for the level and places the milestone
 * gate. A tap through OnTap launches the plane after a short hand animation. While the plane
 * flies, Update feeds the top progress bar, and that calls NextLevel once when the distance nears
 * the milestone. Coins, best result, level and exit time are saved as they change and on pause or
 * quit. The static instance, moneyAmount and gameStatesEnum are shared with the other controllers.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public enum GameStatesEnum {GAME, LEVEL_COMPLETED, GAME_OVER}

public class GameController : MonoBehaviour {
	/// <summary>
	/// Grows each frame in Update and is never reset in this class.
	/// </summary>
	public static float interstitialTime;
	public static GameController instance;
	public GameObject groundDummy;
	/// <summary>
	/// Cached by GetTraversedDistance, in world units rather than displayed meters.
	/// </summary>
	private float traversedDistance = 0;
	public static int moneyAmount;
	[System.NonSerialized]
	public int currentLevel = 1;

	float previousMilestoneMeters = 0f;
	bool nextLevelWasSet = false;
	public Text textMetersEnd;
	public Image progressBarFill;

	/// <summary>
	/// These are the anchored x positions of the progress ball for ratio 0 and ratio 1.
	/// </summary>
	private float UItopStartX = -339f;
	private float UItopEndX	= 345f;

	public RectTransform imageBallProgress;
	public RectTransform imageBallPerfect;

	float tempTraversedDistance = 0;
	public GameObject interactionPanel;

	private bool showingCutScene = false;
	private bool closePopupPressed;

	private float distanceBetweenStadiums = 0;
	public static GameStatesEnum gameStatesEnum = GameStatesEnum.GAME;

	public KickBar kickBar;
	[System.NonSerialized]
	public bool planeIsFlying = false;
	public Transform startPoint;
	public Transform startPointFireMode;

	[HideInInspector]
	public int coinsIncrement = 5;

	int bestResult = 0;
	public Transform bestResultMark;
	public TextMesh bestResultMarkText;
	public Transform resultMark;
	public TextMesh resultMarkText;
	public Transform fillRedBar;

	public Text timeText;
	[System.NonSerialized]
	public Vector3 initCameraPositionOffset;
	[System.NonSerialized]
	public Vector3 initCameraRotationOffset;
	[System.NonSerialized]
	public Vector3 initCameraPositionOffset_2;

	public Camera mainCamera;
	public GameObject textPerfect;
	public ParticleSystem sparksTextPerfect;
	public GameObject fireplaceObject;
	public GameObject collectibleCoinObject;
	private List<GameObject> fireplacesPool = new List<GameObject>();
	private List<GameObject> coinsPool = new List<GameObject>();

	public Transform cameraInitPosition;
	public Transform milestoneGate;
	public GameObject collisionParticles;
	public TextMesh milestoneGateDistanceText;
	private float distanceToNextMilestone = 0f;
	bool perfectAngleWasHit;
	[System.NonSerialized]
	public int lastResult = 0;
	public ParticleSystem[] milestoneFireworks;
	public GameObject upgradesBar;
	float timeScaleCoefficient = 1f;
	[System.NonSerialized]
	public int lampCollectedTimesNum;
	public GameObject panelBlack;
	public GameObject cameraBlack;

	public Color[] debugColors = new Color[] {Color.red, Color.green, Color.blue, Color.magenta};
	// Use this for initialization
	void Awake () {
		// The first instance wins, and later copies leave the static reference alone.
		if (instance == null) {
			instance = this;
		}
		imageBallPerfect.gameObject.SetActive (false);
	}
	void Start () {
		textPerfect.SetActive (false);
		// The plane must be at the start point before the offsets below are taken, because each
		// offset is the plane's position or rotation minus a hand point's.
		PaperplaneController.instance.transform.position = startPoint.position;
		PaperplaneController.instance.transform.rotation = startPoint.rotation;
		initCameraPositionOffset = PaperplaneController.instance.transform.position - HandController.instance.positionPoint_2.position;
		initCameraRotationOffset = PaperplaneController.instance.transform.eulerAngles - HandController.instance.positionPoint_2.eulerAngles;

		initCameraPositionOffset_2 = PaperplaneController.instance.transform.position - HandController.instance.positionPoint_3.position;

		// tapDelayActive starts true, so taps in the first 0.1 s are ignored.
		StartCoroutine (RemoveTapDelay ());


		UI_CONTROLLER.instance.distanceBonusPanel.gameObject.SetActive (false);
		UI_CONTROLLER.instance.offlinePopup.gameObject.SetActive (false);

		// Saved data must load before StartGame, because StartGame reads bestResult and
		// currentLevel.
		LoadSavedData ();
		StartGame ();
		UI_CONTROLLER.instance.textMoney.text = "" + moneyAmount;
		ShowMilestoneFireworks (false);
		Upgrades.instance.CheckGrayButtons ();

		StartCoroutine (RemovePanelBlack ());
	}

	IEnumerator RemovePanelBlack() {
		yield return new WaitForSeconds (0.2f);
		panelBlack.SetActive (false);
		cameraBlack.SetActive (false);
	}

	void AddManyCoins() {
		moneyAmount += 300000;
		UI_CONTROLLER.instance.textMoney.text = "" + moneyAmount;
	}

	/// <summary>
	/// The coefficient changes only above level 25. For example, level 35 gives 1 - 10 * 0.014 =
	/// 0.86. StartGame puts it back to 1.
	/// </summary>
	public void SetTimeScaleRatio() {
		if (Upgrades.instance.parameterLevel_1 > 25) {
			timeScaleCoefficient = 1f - (Upgrades.instance.parameterLevel_1 - 25) * 0.014f;
		}
	}

	public void SetTimeScale(float newTimeScale) {
		// Every time scale request is scaled by the upgrade coefficient.
		Time.timeScale = newTimeScale * timeScaleCoefficient;
	}
	string timeString = "n";

	void LoadSavedData() {
		if (PlayerPrefs.HasKey ("exitTime")) {
			timeString = PlayerPrefs.GetString ("exitTime");
			// DateTime ticks are 100 ns, so dividing by TicksPerSecond gives whole seconds away.
			// long.Parse throws if the stored text is not a number.
			long resultTime = (DateTime.UtcNow.Ticks - long.Parse (timeString)) / TimeSpan.TicksPerSecond;
			// The popup gets the whole seconds between the saved exitTime and now.
			UI_CONTROLLER.instance.ShowOfflinePopup (resultTime);
		}
		if (PlayerPrefs.HasKey ("currentCoins"))  {
			// Coins are stored as a string and read back with int.Parse.
			moneyAmount = int.Parse(PlayerPrefs.GetString ("currentCoins"));
			UI_CONTROLLER.instance.textMoney.text = "" + moneyAmount;
			Upgrades.instance.CheckGrayButtons ();
		}
		if (PlayerPrefs.HasKey ("bestResult")) {
			bestResult = PlayerPrefs.GetInt ("bestResult");
			SetBestResultMark(false);
		} else {
			SetTopUIBestScore(true);
			bestResultMark.gameObject.SetActive (false);
		}
		if (PlayerPrefs.HasKey ("currentLevel")) {
			currentLevel = PlayerPrefs.GetInt ("currentLevel");
		}
		if (PlayerPrefs.HasKey ("perfectAngleWasHit")) {
			perfectAngleWasHit = PlayerPrefs.GetInt ("perfectAngleWasHit") == 1;
		}
		if (PlayerPrefs.HasKey ("lampCollectedTimesNum")) {
			lampCollectedTimesNum = PlayerPrefs.GetInt ("lampCollectedTimesNum");
		}
	}

	// Update is called once per frame
	void Update () {
		interstitialTime += Time.deltaTime;
		if (planeIsFlying && !PaperplaneController.instance.collisionOccured) {
			SetTopUIBarProgress ();
		}
	}

	public void SetFireModePosition() {
		textPerfect.SetActive (true);
		StartCoroutine (RemoveTextPerfect ());
	}

	public GameObject GetFireplaceFromPool() {
		// Returns the first inactive pooled fireplace after turning it on. When none is free it
		// instantiates a new one and keeps it in the pool, so the pool only grows.
		for (int i = 0; i < fireplacesPool.Count; i++) {
			if(!fireplacesPool[i].activeSelf) {
				fireplacesPool[i].SetActive(true);
				return fireplacesPool[i];
			}
		}
		GameObject result = Instantiate (fireplaceObject);
		fireplacesPool.Add (result);
		return result;
	}

	public GameObject GetCoinFromPool() {
		for (int i = 0; i < coinsPool.Count; i++) {
			if(!coinsPool[i].activeSelf) {
				coinsPool[i].SetActive(true);
				return coinsPool[i];
			}
		}
		GameObject result = Instantiate (collectibleCoinObject);
		coinsPool.Add (result);
		return result;
	}

	public void SetFog(bool forCave = false) {
		
		if (forCave) {
			Color caveFogColor;
			// The cave preset starts fog at 300 instead of 700. The return value of
			// TryParseHtmlString is ignored.
			ColorUtility.TryParseHtmlString ("#220001FF", out caveFogColor);

			RenderSettings.fogColor = caveFogColor;
			RenderSettings.fogStartDistance = 300;
		} else {
			Color fogColor;
			ColorUtility.TryParseHtmlString ("#00F4BCFF", out fogColor);
			RenderSettings.fogColor = fogColor;
			RenderSettings.fogStartDistance = 700;
		}
	}
	public void CollectCoin(TextMesh textMesh) {
		// Each coin pays more than the one before: 5, then 10, then 15. StartGame sets it back to
		// 5.
		textMesh.text = "+" + coinsIncrement;
		moneyAmount += coinsIncrement;
		coinsIncrement += 5;
		UI_CONTROLLER.instance.textMoney.text = "" + moneyAmount;
		SaveCoinsAmount ();
	}
	[System.NonSerialized]
	public float metersDivideRatio = 10f;
	void SetTopUIBarProgress() {
		// The displayed distance eases toward the real distance past the last milestone, closing
		// about deltaTime*5 of the gap each frame.
		tempTraversedDistance = Mathf.Lerp (tempTraversedDistance, (GetTraversedDistance () - previousMilestoneMeters), Time.deltaTime * 5f);
		int metersTraversedDistance = Mathf.RoundToInt (tempTraversedDistance/metersDivideRatio);
		if (metersTraversedDistance > 0) {
			imageBallProgress.gameObject.SetActive (true);
			UI_CONTROLLER.instance.textMetersProgress.gameObject.SetActive (true);
		} else {
			// While the rounded meters are 0, the red bar shrinks to 0.01 and the ball and meters
			// text stay as they were.
			fillRedBar.localScale = new Vector3 (0.01f, 1f, 1f);
			return;
		}
		UI_CONTROLLER.instance.textMetersProgress.text = "" +(metersTraversedDistance);

		float ratio;
		// Completion fires 102 units before the milestone. For level 1 (3452) that is at a
		// smoothed 3350, which gives lastResult 335. nextLevelWasSet keeps NextLevel to one call
		// per level.
		if (tempTraversedDistance >= (distanceToNextMilestone - 102f)) {
			lastResult = Mathf.RoundToInt(tempTraversedDistance / metersDivideRatio);
			if (!nextLevelWasSet) {
				NextLevel ();
			}
			ratio = 1f;
		} else {
			ratio = tempTraversedDistance / distanceToNextMilestone; 
		}
		fillRedBar.localScale = new Vector3 (5f * ratio, 1f, 1f);
		// The ball slides from -339 to 345, so ratio 0.5 puts it at -339 + 684 * 0.5 = 3.
		float topX = UItopStartX + (UItopEndX - UItopStartX) * ratio;
		imageBallProgress.anchoredPosition = new Vector2 (topX, imageBallProgress.anchoredPosition.y);
	}

	public void SetBestScore() {
		// The best result is kept in raw distance units and is divided by metersDivideRatio only
		// for display.
		int result = Mathf.RoundToInt (GetTraversedDistance());
		if (bestResult < result) {
			bestResult = result;
			PlayerPrefs.SetInt ("bestResult", bestResult);
			PlayerPrefs.Save ();
			SetBestResultMark (true);
		} else {
			SetResultMark ();
		}
	}
	public void SetTopUIBestScore(bool hideRedBestScore = false) {
		// The best ball is hidden when asked, when there is no best, or when the best lies past
		// this level's milestone.
		if (hideRedBestScore || bestResult == 0 || bestResult > distanceToNextMilestone) {
			imageBallPerfect.gameObject.SetActive (false);
			return;
		} 
		imageBallPerfect.gameObject.SetActive (true);
		float ratio = (bestResult / distanceToNextMilestone);
		float topX = UItopStartX + (UItopEndX - UItopStartX) * ratio;
		if (ratio > 1f) {
			ratio = 1f;
		} 
		imageBallPerfect.anchoredPosition3D = new Vector3 (topX - 0.2f, imageBallPerfect.anchoredPosition3D.y, imageBallPerfect.anchoredPosition3D.z);
		UI_CONTROLLER.instance.textMetersBest.text = "" + Mathf.RoundToInt (bestResult/metersDivideRatio);
		// This writes the best to PlayerPrefs only if it beats the stored value, and it does not
		// call Save.
		if (!PlayerPrefs.HasKey ("bestResult") || (PlayerPrefs.HasKey ("bestResult") && PlayerPrefs.GetInt("bestResult") < bestResult)) {
			PlayerPrefs.SetInt ("bestResult", bestResult);
		} 
	}

	public float GetDistanceToNextMilestone() {
		// Levels 1 to 5 use fixed distances. After that the formula is (14 + 12 * (level - 1)) *
		// 223, so level 6 gives 74 * 223 = 16502.
		switch (currentLevel) {
		case 1:
			return 3452f;
		case 2:
			return 6220f;
		case 3:
			return 8597f;
		case 4:
			return 11181f;
		case 5:
			return 13826f;
		default:
			float result = 14 + 12 * (currentLevel - 1);
			result *= 223f;
			return result;
		}
	}

	void SetMilestoneValues() {
		distanceToNextMilestone = GetDistanceToNextMilestone ();
		textMetersEnd.text = "" + Mathf.RoundToInt(distanceToNextMilestone / metersDivideRatio);
		milestoneGateDistanceText.text = "LEVEL " + (currentLevel + 1);
	}

	public void StartGame() {
		// Taking the time-scale boost away here means it is only applied again in HandThrowWait
		// after a throw.
		timeScaleCoefficient = 1f;
		CaveDarkenTexture.instance.Reset ();
		UI_CONTROLLER.instance.SetEndLevelTopBadge (true);
		Upgrades.instance.gameObject.GetComponent<FadeAlpha> ().RestoreValues ();
		mainCamera.transform.position = HandController.instance.positionPoint_1.position;
		mainCamera.transform.rotation = HandController.instance.positionPoint_1.rotation;
		resultMark.gameObject.SetActive (false);
		ModulesController.instance.CheckModules ();
		previousMilestoneMeters = 0f;
		tempTraversedDistance = 0f;
		nextLevelWasSet = false;
		// distanceBetweenStadiums is computed here and not read again in this class.
		distanceBetweenStadiums = (currentLevel + 1) * ModulesController.instance.moduleLength;
		SetMilestoneGatePosition();
		// This must come before SetTopUIBarProgress and SetTopUIBestScore, which divide by
		// distanceToNextMilestone.
		SetMilestoneValues ();
		if (bestResult > 0) {
			SetBestResultMark (false);
		}
		SetTopUIBarProgress ();
		if (bestResult > 0) {
			SetTopUIBestScore ();
		}
		kickBar.StartMovement ();
		closePopupPressed = false;
		CameraSpring.instance.cameraOffsetTraversedDistance = 0;
		upgradesBar.SetActive (true);
		coinsIncrement = 5;
		UI_CONTROLLER.instance.SetLevelText ();
		UI_CONTROLLER.instance.textMetersProgress.gameObject.SetActive (false);
		imageBallProgress.gameObject.SetActive (false);
	}

	void SetMilestoneGatePosition() {
		milestoneGate.position = new Vector3 (GetDistanceToNextMilestone (), milestoneGate.position.y, milestoneGate.position.z);
	}
	public void GameOver() {
		planeIsFlying = false;
		UI_CONTROLLER.instance.ShowGameOverPopup ();
	}
	public void SaveCoinsAmount() {
		PlayerPrefs.SetString ("currentCoins", "" + moneyAmount);
		PlayerPrefs.Save ();
		Upgrades.instance.CheckGrayButtons ();
	}
	public void OnTap() {
		Debug.Log (" OnTap() " + planeIsFlying + " " + tapDelayActive + " " + UI_CONTROLLER.instance.distanceBonusPanelIsActive);
		// Taps are ignored while the distance bonus panel is open or during the short delay after
		// a reset.
		if (UI_CONTROLLER.instance.distanceBonusPanelIsActive || 
			tapDelayActive 
			) {
			return;
		}
		if (!planeIsFlying) {
			planeIsFlying = true;
			HandController.instance.StartHoldingPlane ();
			kickBar.StartFading ();
			Upgrades.instance.gameObject.GetComponent<FadeAlpha> ().StartFading ();

			HandController.instance.StartHoldingPlane ();
			GameController.gameStatesEnum = GameStatesEnum.GAME;
			StartCoroutine (HandThrowWait ());

			// The perfect window is within ±58 degrees until it has been hit once. After that it
			// is ±28, and the flag is saved, so for example -40 triggers fire mode only on the
			// first success.
			float perfectAngle = 58f;
			if (perfectAngleWasHit) {
				perfectAngle = 28f;
			}

			// The angle for the perfect check is read at tap time, while launch power uses the
			// angle 0.53 s later in HandThrowWait.
			if (kickBar.currentAngle > -perfectAngle && kickBar.currentAngle < perfectAngle) {
				perfectAngleWasHit = true;
				PlayerPrefs.SetInt ("perfectAngleWasHit", 1);
				PlayerPrefs.Save ();
				PaperplaneController.instance.SetFireMode ();
				SetFireModePosition ();
			} 

			Debug.Log (" +++ + + kickBar.currentAngle " + kickBar.currentAngle);
		}
	}

	IEnumerator RemoveUpgradeButtonsWait() {
		yield return new WaitForSeconds (1f);
	}
	IEnumerator HandThrowWait() {
			// This waits 0.53 s of scaled time for the throw animation before releasing the plane.
			yield return new WaitForSeconds (0.53f);
		PaperplaneController.instance.StartFlying(GetPowerFromAngle(kickBar.currentAngle));
			HandController.instance.ThrowPlane ();
		SetTimeScaleRatio ();
		SetTimeScale (1f);
	}

	IEnumerator RemoveTextPerfect() {
		yield return new WaitForSeconds (3f);
		textPerfect.SetActive (false);
	}
	public float GetPowerFromAngle(float angleFloat) {
		// Power falls off linearly with the bar angle. 0 gives 1.2, and ±87 gives (1 - 0.1) * 1.2
		// = 1.08.
		float result = 1f - ( (Mathf.Abs (angleFloat)) /870f);
		return result * 1.2f;
	}



	public void SetBestResultMark(bool fromPaperplane) {
		Vector3 result = new Vector3 ();
		bestResultMark.gameObject.SetActive (true);
		// From the plane, the mark goes where it is, dropped to y 0 when it is below 4. Otherwise
		// it goes at x equal to the stored best, the same units the milestone gate uses for its x.
		if (fromPaperplane) {
			result = PaperplaneController.instance.transform.position;
			if (PaperplaneController.instance.transform.position.y < 4f) {
				result.y = 0f;
			}
			lastResult = Mathf.RoundToInt (GetTraversedDistance() / metersDivideRatio);
			bestResultMarkText.text = "" + lastResult;
		} else {
			result.x = bestResult;
			result.z = -10.21f;
			bestResultMarkText.text = "" + Mathf.RoundToInt(bestResult/metersDivideRatio);
		}
		Debug.Log ("SetBestResultMark " + fromPaperplane + " " + 
			result + " " + PaperplaneController.instance.groundAngle);
		bestResultMark.position = result;
	}

	public void SetResultMark() {
		Debug.Log ("SetResultMark ");
		resultMark.gameObject.SetActive (true);
		Vector3 result = PaperplaneController.instance.transform.position;
		if (PaperplaneController.instance.transform.position.y < 4f) {
			result.y = 0f;
		}
		lastResult = Mathf.RoundToInt (GetTraversedDistance() / metersDivideRatio);
		resultMarkText.text = "" + lastResult;
		resultMark.position = result;
		UI_CONTROLLER.instance.textMetersProgress.text = "" + Mathf.RoundToInt(GetTraversedDistance() / metersDivideRatio);
	}

	public void CheckIfBestIsFartherThanMilestone() { 
		if (GetTraversedDistance () > distanceToNextMilestone) {
		}
	}

	public float GetTraversedDistance() {
		// With no fly modules the distance is 0.
		if (ModulesController.instance.FlyModulesList == null || ModulesController.instance.FlyModulesList.Count == 0) {
			return 0f;
		}
		GameObject currentModule = ModulesController.instance.FlyModulesList[PaperplaneController.instance.currentFlyModuleNum];
		float dist = Vector3.Distance (groundDummy.transform.position, currentModule.transform.position);
		// Distance is the gap from the ground dummy to the current module plus whole module
		// lengths before it. For example, module index 2, length 100 and a gap of 30 give 230.
		traversedDistance = dist + ModulesController.instance.moduleLength * PaperplaneController.instance.currentFlyModuleNum;
		return traversedDistance;
	}
	public void NextLevel() {
		// Only a round in the GAME state can complete. This sets LEVEL_COMPLETED, which stays
		// until the next tap in OnTap sets GAME again.
		if (gameStatesEnum != GameStatesEnum.GAME) {
			return;
		} 
		distanceToNextMilestone = GetDistanceToNextMilestone ();
		lastResult = Mathf.RoundToInt (distanceToNextMilestone / metersDivideRatio);
		UI_CONTROLLER.instance.SetEndLevelTopBadge (false);
		gameStatesEnum = GameStatesEnum.LEVEL_COMPLETED;
		planeIsFlying = false;
		// The best result is cleared and saved as 0, so the next level starts with no best mark.
		bestResult = 0;
		imageBallPerfect.gameObject.SetActive (false);
		bestResultMark.gameObject.SetActive (false);
		// The popup appears 2 s later, after the fireworks have started.
		Invoke ("ShowLevelCompletePopup", 2f);
		currentLevel++;
		nextLevelWasSet = true;
		PaperplaneController.instance.LevelComplete ();
		Debug.Log ("NextLevel currentLevel = " + currentLevel);
		ShowMilestoneFireworks (true);
		PaperplaneController.instance.OnMilestoneReached ();
		PlayerPrefs.SetInt ("bestResult", bestResult);
		PlayerPrefs.SetInt ("currentLevel", currentLevel);
		PlayerPrefs.Save ();
	}

	void ShowLevelCompletePopup() { 
		UI_CONTROLLER.instance.ShowLevelCompletePopup ();
	}

	void ShowMilestoneFireworks(bool show = true) {
		for (int i = 0; i < milestoneFireworks.Length; i++) {
			milestoneFireworks [i].gameObject.SetActive (show);
			if (show) {
				milestoneFireworks[i].Play ();
			}
		}
		if (show) {
			// Fireworks switch themselves off after 5 s.
			StartCoroutine (StopMilestoneFireworks ());
		}
	}

	IEnumerator StopMilestoneFireworks() {
		yield return new WaitForSeconds (5f);
		ShowMilestoneFireworks (false);
	}

	bool tapDelayActive = true;
	public void ResetLevel() {
		// The tap delay is armed again so a tap that closes a popup does not also throw.
		tapDelayActive = true;
		StartCoroutine (RemoveTapDelay ());
		kickBar.ResetAlpha ();
		Upgrades.instance.gameObject.GetComponent<FadeAlpha> ().RestoreValues ();
		ModulesController.instance.ResetModules ();
		PaperplaneController.instance.ResetBall (); 
		PaperplaneController.instance.transform.position = startPoint.position;
		PaperplaneController.instance.transform.rotation = startPoint.rotation;
		PaperplaneController.instance.ScanGround ();
		// Moving the ground dummy back to the origin resets the base that GetTraversedDistance
		// measures from.
		groundDummy.transform.position = Vector3.zero;
		tempTraversedDistance = 0;

	}
	public void ResetFireplaces() {
		// Deactivating all fireplaces returns them to the pool for reuse. The coin pool is not
		// touched here.
		for (int i = 0; i < fireplacesPool.Count; i++) {
			fireplacesPool[i].SetActive(false);
		}
	}
	IEnumerator RemoveTapDelay() {
		yield return new WaitForSeconds (0.1f);
		tapDelayActive = false;
	}
	public bool IsEnoughMoney(int _price)
	{
		// When the balance covers the price, it is deducted and saved at once and the call returns
		// true. A price equal to the balance is allowed. Otherwise nothing changes.
		if(moneyAmount >= _price)
		{
			moneyAmount -= _price;
			UI_CONTROLLER.instance.textMoney.text = "" + moneyAmount;
			SaveCoinsAmount();
			return true;
		}
		return false;
	}
	public string GetDebugColor(int colorNum, string message ) {
		Color col = debugColors[colorNum];
		// This builds a rich-text color tag from the RGB bytes, so Color.red gives
		// <color=#FF0000>message</color>. colorNum must index debugColors.
		return string.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>", (((byte)(col.r*255f))) , (((byte)(col.g*255f))) , (((byte)(col.b*255f))) , message);
	}

	void OnApplicationQuit() {
		SaveCoinsAndTime ();
		Upgrades.instance.gameObject.GetComponent<FadeAlpha> ().RestoreValues ();
	}

	void OnApplicationPause(bool pauseStatus) {
		Debug.Log ("OnApplicationPause " + pauseStatus);
		// Pausing saves coins and the exit time. Resuming shows the offline popup with the seconds
		// elapsed, in the same way as LoadSavedData.
		if (pauseStatus) {
			SaveCoinsAndTime ();

		} else {
			if (PlayerPrefs.HasKey ("exitTime")) {
				timeString = PlayerPrefs.GetString ("exitTime");
				long resultTime = (DateTime.UtcNow.Ticks - long.Parse (timeString)) / TimeSpan.TicksPerSecond;
				UI_CONTROLLER.instance.ShowOfflinePopup (resultTime);
			}
		}
	}

	void SaveCoinsAndTime() {
		// The exit time is stored as UTC ticks in string form, which is what the long.Parse calls
		// in LoadSavedData and OnApplicationPause expect.
		PlayerPrefs.SetString ("exitTime", "" + DateTime.UtcNow.Ticks);
		PlayerPrefs.SetString ("currentCoins", "" + moneyAmount);
		PlayerPrefs.Save ();
	}
}
