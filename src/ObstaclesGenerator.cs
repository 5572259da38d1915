/*
 * Fills one level section with pooled obstacles, a fireplace and coins, and on request
 * lighthouses, arches and lamps, each at a random spot inside the rectangle spanned by two marker
 * transforms. MakeGeneration is the entry point: it reads the bounds into minX/maxX/minZ/maxZ,
 * hides the obstacles, arches and coins of the previous pass through ResetPool, then runs the
 * main, third, fourth and fifth obstacle passes, the fireplace and the coins in that order.
 * Spacing rests on obstaclesList: each obstacle a pass adds makes later candidates keep
 * minimalDistance from it, so the order of passes shapes the layout. Pooled instances are reused
 * by deactivating and reactivating them, while the lighthouse and light crystal lists on
 * ModulesController are shared with other sections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region COMBINATIONS
/// <summary>
/// Holds two ints in a fixed two-element array; the three- and four-value structs below follow the
/// same pattern.
/// </summary>
struct Combination_2
{
	public int[] nums;
	public Combination_2(int _num_1, int _num_2)
	{
		nums = new int[2];
		nums[0] = _num_1;
		nums[1] = _num_2;
	}
}

struct Combination_3
{
	public int[] nums;
	public Combination_3(int _num_1, int _num_2, int _num_3)
	{
		nums = new int[3];
		nums[0] = _num_1;
		nums[1] = _num_2;
		nums[2] = _num_3;
	}
}

struct Combination_4
{
	public int[] nums;
	public Combination_4(int _num_1, int _num_2, int _num_3, int _num_4)
	{
		nums = new int[4];
		nums[0] = _num_1;
		nums[1] = _num_2;
		nums[2] = _num_3;
		nums[3] = _num_4;
	}
}

#endregion
#region MODULE DATA
/// <summary>
/// Same layout as ObstacleData below: a name, a prefab and the list of instances made from it, with
/// the constructor starting that list empty.
/// </summary>
[Serializable]
public struct ModuleData
{
	public string moduleName;
	public GameObject moduleObject;
	public List<GameObject> thePool;

	public ModuleData(string _moduleName, GameObject _moduleObject)
	{
		moduleName = _moduleName;
		moduleObject = _moduleObject;
		thePool = new List<GameObject>();
	}
}
#endregion
#region OBSTACLES
public class ObstaclesGenerator : MonoBehaviour
{
	/// <summary>
	/// -10 is a marker meaning "use numObjects instead"; any other value, including 0, replaces
	/// numObjects for the main pass.
	/// </summary>
	public int numObjects_1 = -10;
	public ObstacleData[] obstaclesPools;
	List<GameObject> obstaclesList = new List<GameObject>();
	public ObstacleData[] obstaclesPools_2;
	public ObstacleData[] obstaclesPools_3;
	public ObstacleData[] obstaclesPools_4;
	public int numObjects_2 = 10;
	public int numObjects_3 = 10;
	public int numObjects_4 = 10;
	public ObstacleData[] obstaclesPools_5;
	public int numObjects_5;

	/// <summary>
	/// Only the local x and z of the two markers are read: rightBackBound supplies the minimum and
	/// leftForwardBound the maximum of each random range.
	/// </summary>
	public Transform leftForwardBound;
	public Transform rightBackBound;
	public GameObject[] objectsToRemove;

	/// <summary>
	/// Local-space bounds copied from the markers by MakeGeneration; GenerateObstacles_2,
	/// GetCoinPosition and the lamp search also read them, so MakeGeneration must have run first
	/// for them to hold real values.
	/// </summary>
	float minX;
	float maxX;
	float minZ;
	float maxZ;
	public bool showDebug;
	public Color[] debugColors = { Color.red, Color.green, Color.blue, Color.magenta };

	/// <summary>
	/// Minimum local distance between a new candidate and any obstacle in obstaclesList; a minDist
	/// of 0 passed to the distance checks falls back to this value.
	/// </summary>
	public float minimalDistance = 20.0f;
	/// <summary>
	/// A lighthouse candidate closer than this to any active lighthouse in the shared list is
	/// dropped.
	/// </summary>
	public float minimalDistanceBetweenLightHouses = 20.0f;
	public float maximalDistance = 185.0f;
	public float maximalDistanceSameType = 152.0f;
	public int numObjects = 10;
	public bool setSmallRotation;

	bool parametersWasGenerated;

	public bool setRandomRotation = true;

	List<GameObject> fireplacesList = new List<GameObject>();

	public GameObject archObject;
	List<GameObject> archesList = new List<GameObject>();
	List<GameObject> coinsList = new List<GameObject>();

	public float lighthouseMinimalDistance = 20.0f;

	/// <summary>
	/// Recent main-pool type indices, oldest first, used by IsRepetitiveObstacle; ResetPool does
	/// not clear it, so the history carries over from one generation to the next.
	/// </summary>
	List<int> generationListTypes = new List<int>();
	/// <summary>
	/// Set by GetObstacleFromPool to the module name of the pool just drawn from; GenerateObstacles
	/// reads it right after each draw for the balloon height and tent rotation rules.
	/// </summary>
	string lastGeneratedModuleName;

	void Awake()
	{
		// Caps the repetition history at half the main pool count; Mathf.RoundToInt sends halves
		// to the even integer, so 5 pools give 2.5 and thus 2, and 7 pools give 3.5 and thus 4.
		repetitiveListNum_1 = Mathf.RoundToInt(obstaclesPools.Length / 2.0f);
	}

	/// <summary>
	/// numObstaclesFactor scales each pass's count (0.5 halves it, then rounds) and turns coins off
	/// below 0.3; isFirstFireplace is only logged.
	/// </summary>
	public void MakeGeneration(float numObstaclesFactor, bool createFirePlace, bool isFirstFireplace = false)
	{
		// Bounds are re-read on each call, before any placement uses them, and the markers are
		// then hidden.
		minX = rightBackBound.localPosition.x;
		maxX = leftForwardBound.localPosition.x;
		minZ = rightBackBound.localPosition.z;
		maxZ = leftForwardBound.localPosition.z;
		leftForwardBound.gameObject.SetActive(false);
		rightBackBound.gameObject.SetActive(false);
		parametersWasGenerated = true;

		// The previous call's obstacles, arches and coins are hidden first so their instances can
		// be reused and the spacing checks start from an empty obstaclesList.
		ResetPool();
		// Pass order matters: each pass adds to obstaclesList, which the distance checks of the
		// later passes consult.
		GenerateObstacles(numObstaclesFactor);
		GenerateObstacles_3(numObstaclesFactor);
		GenerateObstacles_4(numObstaclesFactor);
		GenerateObstacles_5(numObstaclesFactor);

		if (createFirePlace)
		{
			GenerateFireplaces(isFirstFireplace);
		}

		// Nothing in this class turns these objects back on.
		for (int i = 0; i < objectsToRemove.Length; i++)
		{
			objectsToRemove[i].gameObject.SetActive(false);
		}

		// Coins come last and are not checked against obstacles.
		GenerateCoins(numObstaclesFactor);
	}

	/// <summary>
	/// Clears the section without generating: pooled objects are hidden as in MakeGeneration, and
	/// the fireplace is hidden and forgotten only if it is currently active.
	/// </summary>
	public void CleanGeneration(bool createFirePlace = true)
	{
		ResetPool();

		for (int i = 0; i < objectsToRemove.Length; i++)
		{
			objectsToRemove[i].gameObject.SetActive(false);
		}

		// The fireplace lives in theFireplace rather than obstaclesList, so ResetPool never
		// touches it; this is the only place it is hidden.
		if (theFireplace != null)
		{
			if (theFireplace.activeSelf)
			{
				theFireplace.SetActive(false);
				theFireplace = null;
			}
		}
	}

	void GenerateCoins(float numObstaclesFactor)
	{
		if (numObstaclesFactor < 0.3f)
			return;
		// The int Random.Range excludes its upper bound, so this gives 0, 1 or 2 coins.
		int randomNum = UnityEngine.Random.Range(0, 3);
		
		for (int i = 0; i < randomNum; i++)
		{
			GameObject newObject = GameController.instance.GetCoinFromPool();
			newObject.transform.SetParent(transform);
			newObject.transform.GetComponent<Animator>().SetTrigger("RESET");
			// Coins are not spaced from obstacles or from each other; GetCoinPosition picks any
			// spot in the bounds at height 7.
			newObject.transform.localPosition = GetCoinPosition();
			coinsList.Add(newObject);
		}

	}

	/// <summary>
	/// The fireplace currently shown on this section, or null; CleanGeneration reads and clears it.
	/// </summary>
	GameObject theFireplace;
	#region FIREPLACE
	/// <summary>
	/// Takes a fireplace from GameController's pool and places it with the obstacle spacing search,
	/// ignoring that search's failure flag; it is not added to obstaclesList, so no spacing check
	/// considers it.
	/// </summary>
	void GenerateFireplaces(bool isFirst = false)
	{
		Debug.Log("+GenerateFireplaces = " + isFirst+ " ");
		GameObject newObject = GameController.instance.GetFireplaceFromPool();
		newObject.SetActive(true);
		theFireplace = newObject;
		Vector3 placementPos = CheckGenerationConditions_2();
		newObject.transform.SetParent(transform);
		newObject.transform.localPosition = placementPos;
	}
	#endregion

	#region OBSTACLES GENERATION

	/// <summary>
	/// Main pass. Worked count: numObjects 10 with numObjects_1 at -10 gives 10; at
	/// parameterLevel_1 20 the two level checks each remove one, leaving 8; random = round(1.6) =
	/// 2; Random.Range(6, 10) picks 6 to 9; a pick of 7 with factor 0.5 gives round(3.5) = 4
	/// obstacles.
	/// </summary>
	void GenerateObstacles(float numObstaclesFactor)
	{
		
		if (obstaclesPools.Length == 0)
			return;
		int tempNumObjects = (numObjects_1 == -10) ? numObjects : numObjects_1;

		// The first check removes one for canyon modules or levels above 15, plus one more above
		// 30; the next removes one for desert modules or levels above 15, so level 31 takes 3 off
		// any module.
		if (transform.name == "canyon MODULE(Clone)" || Upgrades.instance.parameterLevel_1 > 15)
		{
			tempNumObjects--;
			if (Upgrades.instance.parameterLevel_1 > 30)
				tempNumObjects--;
		}
		if (transform.name == "desert MODULE(Clone)" || Upgrades.instance.parameterLevel_1 > 15)
			tempNumObjects--;
		int random = Mathf.RoundToInt(tempNumObjects * 0.2f);

		// The upper bound is exclusive, so the count lies in [n - random, n + random - 1]; when
		// random is 0 both bounds match and the count is exactly n.
		int numObjects_temp =  UnityEngine.Random.Range(tempNumObjects - random, tempNumObjects + random);
		numObjects_temp = Mathf.RoundToInt(numObjects_temp * numObstaclesFactor);

		for (int i = 0; i < numObjects_temp; i++)
		{
			// The position is found before the type so a failed search skips the slot without
			// drawing an instance; a section can therefore hold fewer obstacles than counted.
			Vector3 placementPos = CheckGenerationConditions_2();
			if (breakingMinimalDistance)
				continue;
			int numTry = 0;
			int numTypePool = UnityEngine.Random.Range(0, obstaclesPools.Length);
			// Up to five re-rolls try to avoid a type in the recent history; after that the last
			// roll is kept even if it repeats.
			while (IsRepetitiveObstacle(numTypePool) && numTry<5)
			{
				numTry++;
				numTypePool = UnityEngine.Random.Range(0, obstaclesPools.Length);
			}
			// Recorded here so the next iteration's IsRepetitiveObstacle sees it.
			generationListTypes.Add(numTypePool);
		
			GameObject newObject = GetObstacleFromPool(numTypePool);
			newObject.transform.SetParent(transform);
			//airballs check
			if (lastGeneratedModuleName.Length > 6)
			{
				if (lastGeneratedModuleName.Substring(0, 6) == "Baloon")
				{
					placementPos.y = UnityEngine.Random.Range(0.0f, 0.8f);
				}
			}
			// SetParent keeps the world position, so the local position is written after it to
			// place the object relative to the section; the search's y of 0 puts ordinary
			// obstacles on the section's base plane.
			newObject.transform.localPosition = placementPos;
			// Rotations are set in world space and later lines win: small rotation replaces full
			// random rotation when both flags are on, and tent types are turned to 90 degrees
			// after both.
			if (setRandomRotation)
				newObject.transform.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0.0f, 360.0f), 0);
			if (setSmallRotation)
				newObject.transform.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(-25.0f, 25.0f), 0);
			if (lastGeneratedModuleName.Length > 4)
			{
				if (lastGeneratedModuleName.Substring(0, 4) == "TENT")
				{
					newObject.transform.rotation = Quaternion.Euler(0, 90.0f, 0);
				}
			}

			obstaclesList.Add(newObject);
		}
		
	}

	/// <summary>
	/// Trims at most one oldest entry per call once the history exceeds repetitiveListNum_1, then
	/// reports whether targetNum remains. With a cap of 2 and history [1, 3, 4], index 1 is
	/// dropped, leaving [3, 4], so 4 is repetitive and 1 is not.
	/// </summary>
	public bool IsRepetitiveObstacle(int targetNum)
	{
		if (generationListTypes.Count > repetitiveListNum_1)
			generationListTypes.RemoveAt(0);
		
		for (int i = 0; i < generationListTypes.Count; i++)
		{
			if (generationListTypes[i] == targetNum)
				return true;
		}
		return false;
	}

	int repetitiveListNum_1;

	/// <summary>
	/// Hides every obstacle within 110 world units of gatesPosition; hidden obstacles stay in
	/// obstaclesList, so the spacing checks still count them until ResetPool.
	/// </summary>
	public void ClearGates(Vector3 gatesPosition)
	{
		for (int i = 0; i < obstaclesList.Count; i++)
		{
			if (Vector3.Distance(gatesPosition, obstaclesList[i].transform.position) < 110.0f)
			{
				obstaclesList[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Lighthouse pass, not part of MakeGeneration; newLandPosition is the section's world position
	/// so candidates can be compared against ModulesController's shared lighthousesList.
	/// </summary>
	public void GenerateObstacles_2(float numObstaclesFactor, Vector3 newLandPosition)
	{
		if (obstaclesPools_2.Length == 0)
			return;

		int random = Mathf.RoundToInt(numObjects_2 * 0.2f);
		int numObjects_temp;
		// With numObjects_2 of 2 or less, random rounds to 0 (2 * 0.2 = 0.4); the count then
		// ignores numObjects_2 and the factor and is 1 when Random.Range(0, 5) gives 2, 3 or 4, a
		// 3 in 5 chance.
		if (random < 1)
		{
			if (UnityEngine.Random.Range(0, 5) > 1)
				numObjects_temp = 1;
			else
			numObjects_temp = 0;
		}
		else
		{
			numObjects_temp = UnityEngine.Random.Range(numObjects_2 - random, numObjects_2 + random);
			numObjects_temp = Mathf.RoundToInt(numObjects_temp * numObstaclesFactor);
		}

		for (int i = 0; i < numObjects_temp; i++)
		{
			// Candidates are not checked against obstaclesList, and one too close to another
			// lighthouse is dropped with no retry, so fewer lighthouses than counted may appear.
			Vector3 placementPos = new Vector3();
			placementPos.x = UnityEngine.Random.Range(minX, maxX);
			placementPos.z = UnityEngine.Random.Range(minZ, maxZ);

			if (!CheckLighthousesMinimalDistance(placementPos, newLandPosition))
			{
				int numTypePool = UnityEngine.Random.Range(0, obstaclesPools_2.Length);

				GameObject newObject = GetObstacleFromPool_2(numTypePool);
				// Lighthouses are not in obstaclesList or the main pools, so ResetPool does not
				// hide them.
				ModulesController.instance.lighthousesList.Add(newObject);
				newObject.transform.SetParent(transform);
				newObject.transform.localPosition = placementPos;
				newObject.transform.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0.0f, 360.0f), 0);

			}
		}
	}

	/// <summary>
	/// Third pass: the main pass's count formula without the upgrade adjustments or type history;
	/// it places each object at the search result even when the search flagged a failure.
	/// </summary>
	void GenerateObstacles_3(float numObstaclesFactor)
	{
		if (obstaclesPools_3.Length == 0)
			return;

		int random = Mathf.RoundToInt(numObjects_3 * 0.2f);
		int numObjects_temp =  UnityEngine.Random.Range(numObjects_3 - random, numObjects_3 + random);
		numObjects_temp = Mathf.RoundToInt(numObjects_temp * numObstaclesFactor);

		// A zero count becomes 1 with a 3 in 11 chance (Random.Range(0, 11) above 7 means 8, 9 or
		// 10), except on airball modules, which keep 0.
		if (numObjects_temp == 0)
		{
			if (transform.name.Length == 21 && transform.name == "airball MODULE(Clone)")
			{
			
			}
			else
			{
				int randomChance = UnityEngine.Random.Range(0, 11);
				if (randomChance > 7)
					numObjects_temp = 1;
			}
		}

		for (int i = 0; i < numObjects_temp; i++)
		{
			int numTypePool = UnityEngine.Random.Range(0, obstaclesPools_3.Length);

			// The instance is drawn before the position search, so it is always used.
			GameObject newObject = GetObstacleFromPool_3(numTypePool);
			newObject.transform.SetParent(transform);
			Vector3 placementPos = CheckGenerationConditions_2();
			newObject.transform.localPosition = placementPos;
			if (setRandomRotation)
				newObject.transform.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0.0f, 360.0f), 0);
			if (setSmallRotation)
				newObject.transform.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(-25.0f, 25.0f), 0);

			obstaclesList.Add(newObject);
		}
	}

	/// <summary>
	/// Fourth pass with two branches chosen by the section's name: airball modules lift objects
	/// into the air, and cave modules place a light crystal spaced against the crystals of all
	/// sections instead of against obstacles.
	/// </summary>
	void GenerateObstacles_4(float numObstaclesFactor)
	{
		if (obstaclesPools_4.Length == 0)
			return;
		bool isAirball = false;

		if (transform.name.Length == 21 && transform.name == "airball MODULE(Clone)")
		{
			isAirball = true;
		}

		int random = Mathf.RoundToInt(numObjects_4 * 0.2f);
		int numObjects_temp = UnityEngine.Random.Range(numObjects_4 - random, numObjects_4 + random);
		numObjects_temp = Mathf.RoundToInt(numObjects_temp * numObstaclesFactor);
		// A zero count becomes 1 with an even chance.
		if (numObjects_temp == 0)
			numObjects_temp = (UnityEngine.Random.Range(0, 2) > 0) ? 1 : 0;

		bool isCave = false;
		if (transform.name.Length == 18 && transform.name == "Cave MODULE(Clone)")
		{
			numObjects_temp = 3;
			isCave = true;
		}

		for (int i = 0; i < numObjects_temp; i++)
		{
			int numTypePool = UnityEngine.Random.Range(0, obstaclesPools_4.Length);

			GameObject newObject = GetObstacleFromPool_4(numTypePool);
			newObject.transform.SetParent(transform);
			Vector3 placementPos;
			if (isCave)
			{
				// The flag is reset so the check below reflects only this search; on failure the
				// drawn instance is deactivated, returning it to its pool, and the method ends.
				breakingMinimalDistance = false;
				placementPos = CheckGenerationConditions_3();
				if (breakingMinimalDistance)
				{
					newObject.SetActive(false);
					return;
				}

				newObject.transform.localPosition = placementPos;
				if (setRandomRotation)
					newObject.transform.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0.0f, 360.0f), 0);
				if (setSmallRotation)
					newObject.transform.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(-25.0f, 25.0f), 0);
				// Crystals go into ModulesController's shared lightCrystals list rather than
				// obstaclesList, and the method returns right after placing one.
				ModulesController.instance.lightCrystals.Add(newObject.transform);
				return;
			}


			placementPos = CheckGenerationConditions_2();
			if (isAirball)
			{
				// x comes from the spacing search, but height is raised by 45 to 95 and z is
				// replaced by a value from -155 to 145 that ignores the z bounds and is not
				// spacing-checked.
				Vector3 airballPos = new Vector3(placementPos.x, placementPos.y+UnityEngine.Random.Range(45.00f, 95.00f), UnityEngine.Random.Range(-155.00f, 145.00f));
				newObject.transform.localPosition = airballPos;
			}

			else
				newObject.transform.localPosition = placementPos;
			if (setRandomRotation)
				newObject.transform.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0.0f, 360.0f), 0);
			if (setSmallRotation)
				newObject.transform.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(-25.0f, 25.0f), 0);

			obstaclesList.Add(newObject);
		}
	}

	/// <summary>
	/// Fifth pass: the third pass's flow without its zero-count fallback.
	/// </summary>
	void GenerateObstacles_5(float numObstaclesFactor)
	{
		if (obstaclesPools_5.Length == 0)
			return;

		int random = Mathf.RoundToInt(numObjects_5 * 0.2f);
		int numObjects_temp = UnityEngine.Random.Range(numObjects_5 - random, numObjects_5 + random);
		numObjects_temp = Mathf.RoundToInt(numObjects_temp * numObstaclesFactor);

		for (int i = 0; i < numObjects_temp; i++)
		{
			int numTypePool = UnityEngine.Random.Range(0, obstaclesPools_5.Length);

			GameObject newObject = GetObstacleFromPool_5(numTypePool);
			newObject.transform.SetParent(transform);
			Vector3 placementPos = CheckGenerationConditions_2();
			newObject.transform.localPosition = placementPos;
			if (setRandomRotation)
				newObject.transform.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0.0f, 360.0f), 0);
			if (setSmallRotation)
				newObject.transform.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(-25.0f, 25.0f), 0);

			obstaclesList.Add(newObject);
		}
	}
	#endregion

	/// <summary>
	/// Shows an arch at the section's local origin, reusing the first hidden arch before
	/// instantiating a new child; ResetPool hides all arches, so one placed before MakeGeneration
	/// is hidden again by it.
	/// </summary>
	public void PlaceArch()
	{
		if (archObject == null)
			return;

		Vector3 spawnPos = new Vector3();
		spawnPos.y = 0;

		for (int i = 0; i < archesList.Count; i++)
		{
			if (!archesList[i].activeSelf)
			{
				archesList[i].SetActive(true);
				archesList[i].transform.localPosition = spawnPos;
				return;
			}
		}

		GameObject newObject = Instantiate(archObject, transform);
		
		newObject.transform.localPosition = spawnPos;
		
		archesList.Add(newObject);
	}
	Vector3 GetCoinPosition()
	{
		Vector3 placementPos = new Vector3();
		placementPos.x = UnityEngine.Random.Range(minX, maxX);
		placementPos.y = 7;
		placementPos.z = UnityEngine.Random.Range(minZ, maxZ);

		return placementPos;
	}

	#region COMMON FUNCTIONS
	/// <summary>
	/// Result flag of the placement searches, true when the last search ran out of tries; read it
	/// right after a search, since the next one overwrites it.
	/// </summary>
	bool breakingMinimalDistance;

	/// <summary>
	/// Draws random x and z in the bounds until one keeps minimalDistance from every obstacle in
	/// obstaclesList. Six candidates are checked; if all fail, a seventh is drawn, returned
	/// unchecked and the flag set; y is always 0.
	/// </summary>
	Vector3 CheckGenerationConditions_2()
	{
		Vector3 placementPos = new Vector3();
		placementPos.x = UnityEngine.Random.Range(minX, maxX);
		placementPos.z = UnityEngine.Random.Range(minZ, maxZ);

		int numTry = 0;
		while (IsBreakingMinimalDistance(placementPos))
		{
			placementPos.x = UnityEngine.Random.Range(minX, maxX);
			placementPos.z = UnityEngine.Random.Range(minZ, maxZ);
			numTry++;
			if (numTry > 5)
			{
				Debug.Log("ERROR TOO MANY TRIES !!! CheckGenerationConditions_2 " + numTry);
				breakingMinimalDistance = true;
				return placementPos;
			}
		}
		breakingMinimalDistance = false;

		return placementPos;
	}

	/// <summary>
	/// Same retry scheme as CheckGenerationConditions_2, but spacing is tested by
	/// IsBreakingMinimalDistance_2 at 150 units against the shared light crystals.
	/// </summary>
	Vector3 CheckGenerationConditions_3()
	{
		Vector3 placementPos = new Vector3();
		placementPos.x = UnityEngine.Random.Range(minX, maxX);
		placementPos.z = UnityEngine.Random.Range(minZ, maxZ);

		int numTry = 0;
		while (IsBreakingMinimalDistance_2(placementPos, 150.0f))
		{
			placementPos.x = UnityEngine.Random.Range(minX, maxX);
			placementPos.z = UnityEngine.Random.Range(minZ, maxZ);
			numTry++;
			if (numTry > 5)
			{
				Debug.Log("<color='blue'>ERROR TOO MANY TRIES !!! CheckGenerationConditions_2 </color>" + numTry);
				breakingMinimalDistance = true;
				return placementPos;
			}
		}
		breakingMinimalDistance = false;

		return placementPos;
	}

	/// <summary>
	/// Keeps z 70 units inside each z bound and, instead of moving the lamp, hides every obstacle
	/// within 100 local units of it; those obstacles stay in obstaclesList.
	/// </summary>
	Vector3 CheckGenerationConditions_LAMP()
	{
		Vector3 placementPos = new Vector3();
		float offset =70;
		float newMinZ = minZ + offset;
		float newMaxZ = maxZ - offset;
		placementPos.x = UnityEngine.Random.Range(minX, maxX);
		placementPos.z = UnityEngine.Random.Range(newMinZ, newMaxZ);
		float tempMin;
		float tempDistance = 100.0f;
		for (int i = 0; i < obstaclesList.Count; i++)
		{
			tempMin = Vector3.Distance(obstaclesList[i].transform.localPosition, placementPos);
			if (tempMin < tempDistance)
			{
				obstaclesList[i].SetActive(false);
			}
		}
		breakingMinimalDistance = false;

		return placementPos;
	}

	/// <summary>
	/// Local positions are comparable because every listed obstacle is a child of this transform;
	/// hidden obstacles still count, and y is part of the distance, so raised obstacles sit far
	/// from ground candidates.
	/// </summary>
	bool IsBreakingMinimalDistance(Vector3 newPos, float minDist = 0)
	{
		if (minDist == 0)
			minDist = minimalDistance;
		float tempMin;

		for (int i = 0; i < obstaclesList.Count; i++)
		{
			tempMin = Vector3.Distance(obstaclesList[i].transform.localPosition, newPos);
			if (tempMin < minDist)
			{
				objectBreakingMinimalDistance = obstaclesList[i];
				return true;
			}
		}

		return false;
	}

	GameObject objectBreakingMinimalDistance;

	/// <summary>
	/// Compares only x: the candidate's local x plus this transform's world x against each active
	/// crystal's world x. With minDist 150, a crystal at x 400 and a section at x 300 block any
	/// local x between -50 and 250.
	/// </summary>
	bool IsBreakingMinimalDistance_2(Vector3 newPos, float minDist = 0)
	{
		float tempMin = 0.0f;

		if (minDist == 0)
			minDist = this.minimalDistance;

		for (int i = 0; i < ModulesController.instance.lightCrystals.Count; i++)
		{

			if (!ModulesController.instance.lightCrystals[i].gameObject.activeSelf)
				continue;
			
			tempMin = Math.Abs(ModulesController.instance.lightCrystals[i].position.x - (newPos.x+ this.transform.position.x));
			if (tempMin < minDist)
			{
				
				return true;
			}
		}
		distanceCrystals = tempMin;
		return false;
	}

	float distanceCrystals;

	/// <summary>
	/// True when newPos offset by newLandPosition lies closer than
	/// minimalDistanceBetweenLightHouses to any active lighthouse; the sum treats local and world
	/// axes as aligned.
	/// </summary>
	bool CheckLighthousesMinimalDistance(Vector3 newPos, Vector3 newLandPosition)
	{
		float tempMin;

		for (int i = 0; i < ModulesController.instance.lighthousesList.Count; i++)
		{

			if (!ModulesController.instance.lighthousesList[i].gameObject.activeSelf)
				continue;
			tempMin = Vector3.Distance(ModulesController.instance.lighthousesList[i].transform.position, newPos + newLandPosition);
			if (tempMin < minimalDistanceBetweenLightHouses)
			{
				return true;
			}
		}

		return false;
	}

	Vector3 CheckGenerationConditions(GameObject newObject, int numTry)
	{
		Vector3 placementPos = new Vector3();
		placementPos.x = UnityEngine.Random.Range(minX, maxX);
		placementPos.z = UnityEngine.Random.Range(minZ, maxZ);

		numTry--;
		if (numTry < 1)
			return placementPos;

		//repetition detect (X coord)
		List<GameObject> repetitiveList = new List<GameObject>();
		for (int i = 0; i < obstaclesList.Count; i++)
		{
			float tempValue = 50.0f;
			float tempFloat = Mathf.Abs(placementPos.x - obstaclesList[i].transform.position.x);
			if (tempValue > tempFloat)
			{
				repetitiveList.Add(obstaclesList[i]);
				if (repetitiveList.Count > 3)
				{
					placementPos = CheckGenerationConditions(newObject, numTry);
				}
			}
		}

		bool sameTypeBool = false;

		for (int i = 0; i < obstaclesList.Count; i++)
		{
			float tempMax = Vector3.Distance(placementPos, obstaclesList[i].transform.position);
			string typeName = GetObstacleTypeName(obstaclesList[i]);
			sameTypeBool = typeName == GetObstacleTypeName(newObject);

			if (sameTypeBool)
			{
				if (tempMax > maximalDistanceSameType)
				{
					placementPos = CheckGenerationConditions(newObject, numTry);
				}
				else
				{
					break;
				}
			}
			else
			{
				if (tempMax > maximalDistance)
				{
					placementPos = CheckGenerationConditions(newObject, numTry);
				}
				else
				{
					break;
				}
			}
		}

		for (int i = 0; i < obstaclesList.Count; i++)
		{
			float tempMin = Vector3.Distance(placementPos, obstaclesList[i].transform.position);

			if (tempMin < minimalDistance)
			{
				placementPos = CheckGenerationConditions(newObject, numTry);
			}
			else
			{
				break;
			}
		}
		return placementPos;
	}

	#endregion

	#region DEBUG
	/// <summary>
	/// Scales each 0 to 1 channel of debugColors[colorNum] to a byte written as two hex digits, so
	/// Color.red gives &lt;color=#FF0000&gt;; colorNum must be a valid index, 0 to 3 with the
	/// default array.
	/// </summary>
	public string GetDebugColor(int colorNum, string message)
	{
		Color newColor = debugColors[colorNum];
		string hexColor = string.Format("{0:X2}{1:X2}{2:X2}", (byte)(newColor.r * 255.0f), (byte)(newColor.g * 255.0f), (byte)(newColor.b * 255.0f));
		return "<color=#" + hexColor + ">" + message + "</color>";
	}


	void DebugWithColor(int colorNum, string message)
	{
		Color newColor = debugColors[colorNum];
	}

	float lastTime;

	/// <summary>
	/// Used in pairs: true stores the start time, then false logs the difference in
	/// realtimeSinceStartup.
	/// </summary>
	void ShowSpentTime(bool starting = true)
	{
		if (starting)
		{
			lastTime = Time.realtimeSinceStartup;
		}
		else
		{
			Debug.Log("ShowSpentTime = " + (Time.realtimeSinceStartup - lastTime) + " milliseconds");
		}
	}

	/// <summary>
	/// Searches only the main pools and returns the owning pool's moduleName, or "none" for an
	/// object not found there.
	/// </summary>
	string GetObstacleTypeName(GameObject targetObject)
	{
		for (int ii = 0; ii < obstaclesPools.Length; ii++)
		{
			ObstacleData pool = obstaclesPools[ii];
			for (int i = 0; i < pool.thePool.Count; i++)
			{
				if (pool.thePool[i] == targetObject)
				{
					return pool.moduleName;
				}
			}
		}
		return "none";
	}

	#endregion

	#region POOL FUNCTIONS
	/// <summary>
	/// Lighthouses, crystals and the fireplace are left untouched; obstaclesList is replaced so the
	/// next distance checks start empty.
	/// </summary>
	void ResetPool()
	{
		for (int i = 0; i < obstaclesList.Count; i++)
		{
			obstaclesList[i].gameObject.SetActive(false);
		}
		obstaclesList = new List<GameObject>();

		for (int ii = 0; ii < obstaclesPools.Length; ii++)
		{
			ObstacleData pool = obstaclesPools[ii];
			for (int i = 0; i < pool.thePool.Count; i++)
			{
				pool.thePool[i].SetActive(false);
			}
		}

		for (int i = 0; i < archesList.Count; i++)
		{
			archesList[i].SetActive(false);
		}

		// A coin collected here may since have been handed to another section by the pool, so only
		// coins still on this section are hidden, and the list starts again.
		for (int i = 0; i < coinsList.Count; i++)
		{
			if (coinsList[i].transform.parent == transform)
				coinsList[i].SetActive(false);
		}
		coinsList = new List<GameObject>();
	}

	/// <summary>
	/// ObstacleData is a struct, so pool is a copy, but thePool refers to the same List and
	/// additions persist. The first inactive instance is reactivated; if all are active, a new
	/// unparented one is instantiated and added.
	/// </summary>
	GameObject GetObstacleFromPool(int typeNum)
	{
		ObstacleData pool = obstaclesPools[typeNum];
		lastGeneratedModuleName = pool.moduleName;
		for (int i = 0; i < pool.thePool.Count; i++)
		{
			if (!pool.thePool[i].activeSelf)
			{
				pool.thePool[i].SetActive(true);
				return pool.thePool[i];
			}
		}

		GameObject newObject = Instantiate(pool.moduleObject);
		pool.thePool.Add(newObject);
		return newObject;
	}

	/// <summary>
	/// Same reuse scheme as GetObstacleFromPool, without recording the module name; the three
	/// getters below repeat it on their own arrays.
	/// </summary>
	GameObject GetObstacleFromPool_2(int typeNum)
	{
		ObstacleData pool = obstaclesPools_2[typeNum];

		for (int i = 0; i < pool.thePool.Count; i++)
		{
			if (!pool.thePool[i].activeSelf)
			{
				pool.thePool[i].SetActive(true);
				return pool.thePool[i];
			}
		}

		GameObject newObject = Instantiate(pool.moduleObject);
		pool.thePool.Add(newObject);
		return newObject;
	}

	GameObject GetObstacleFromPool_3(int typeNum)
	{
		ObstacleData pool = obstaclesPools_3[typeNum];

		for (int i = 0; i < pool.thePool.Count; i++)
		{
			if (!pool.thePool[i].activeSelf)
			{
				pool.thePool[i].SetActive(true);
				return pool.thePool[i];
			}
		}

		GameObject newObject = Instantiate(pool.moduleObject);
		pool.thePool.Add(newObject);
		return newObject;
	}

	GameObject GetObstacleFromPool_4(int typeNum)
	{
		ObstacleData pool = obstaclesPools_4[typeNum];

		for (int i = 0; i < pool.thePool.Count; i++)
		{
			if (!pool.thePool[i].activeSelf)
			{
				pool.thePool[i].SetActive(true);
				return pool.thePool[i];
			}
		}

		GameObject newObject = Instantiate(pool.moduleObject);
		pool.thePool.Add(newObject);
		return newObject;
	}

	GameObject GetObstacleFromPool_5(int typeNum)
	{
		ObstacleData pool = obstaclesPools_5[typeNum];

		for (int i = 0; i < pool.thePool.Count; i++)
		{
			if (!pool.thePool[i].activeSelf)
			{
				pool.thePool[i].SetActive(true);
				return pool.thePool[i];
			}
		}

		GameObject newObject = Instantiate(pool.moduleObject);
		pool.thePool.Add(newObject);
		return newObject;
	}
	#endregion

	/// <summary>
	/// Adds this transform's world position to the local spot, ignoring any rotation or scale of
	/// the section.
	/// </summary>
	public Vector3 AddLamp()
	{
		Vector3 placementPos = CheckGenerationConditions_LAMP();
		return placementPos+ transform.position;
	}

}

/// <summary>
/// One obstacle type: its name, which the main pass checks for prefixes, its prefab, and every
/// instance made from it, active or not.
/// </summary>
[Serializable]
public struct ObstacleData
{
	public string moduleName;
	public GameObject moduleObject;
	public List<GameObject> thePool;

	public ObstacleData(string _moduleName, GameObject _moduleObject)
	{
		moduleName = _moduleName;
		moduleObject = _moduleObject;
		thePool = new List<GameObject>();
	}

}
#endregion
