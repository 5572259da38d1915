/*
 * Builds an endless track ahead of the player from pooled module objects laid end to end along x.
 * CheckModules loops until the generated distance covers a window of modules past GameController's
 * traversed distance. For each step it picks a theme (a modulesPools index) through GetLevelType,
 * which turns a level into one theme or into a combination of two to four. When the theme changes,
 * PlaceNextSettingWithTransition inserts a bridging piece chosen by GetTransitionModuleNum.
 * PlaceModule positions each object at the x cursor and triggers its ObstaclesGenerator, while
 * ResetModules returns everything to the pools once the level has changed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class ModulesController : MonoBehaviour
{
	/// <summary>
	/// Set by Awake to the first instance only; a second controller leaves it pointing at the
	/// first.
	/// </summary>
	public static ModulesController instance;

	/// <summary>
	/// How many module lengths ahead of the traversed distance CheckModules must fill. It starts at
	/// 30 so the first call builds a long stretch, drops to 7 after any call that completes its
	/// loop, and ResetModules puts it back to 30.
	/// </summary>
	int visibleModulesNum = 30;						// number of modules visible at time
	[System.NonSerialized]
	public float moduleLength = 215f;						// length of module in meters
	/// <summary>
	/// Distance cursor for CheckModules: it grows by one moduleLength per loop iteration, not per
	/// placed object, and is compared with the traversed distance.
	/// </summary>
	float currentWorkZposition;						// where modules are makes currently
	/// <summary>
	/// Index of the module being generated across the whole track; starting at -1 makes the first
	/// iteration 0. PlaceModule compares it with nextFireplaceModuleNum and runs obstacle
	/// generation only from index 2 on.
	/// </summary>
	int currentModule = -1; 						// number of module
	/// <summary>
	/// x where the next PlaceModule puts an object; every placement adds moduleLength, transition
	/// pieces included.
	/// </summary>
	float roundPositionX;							// end of current floorRounds on x
	float roundPositionY;							// end of current floorRounds on y
	/// <summary>
	/// Indexed by theme number (GetLevelType returns 0 to 8); each entry's pool grows on demand in
	/// GetModuleFromPool.
	/// </summary>
	public ModuleData[] modulesPools;

	/// <summary>
	/// Every placed module in placement order. PlaceModule nulls an older entry when a pooled
	/// object is reused, so an object appears at most once. ResetModules replaces the list with a
	/// new instance instead of clearing it.
	/// </summary>
	[System.NonSerialized]
	public List <GameObject> FlyModulesList = new List <GameObject> ();
		
	List <int> modulesSequence = new List <int>();

	[System.NonSerialized]
	public bool buildFirstTime = true;

	/// <summary>
	/// Indexed by the numbers GetTransitionModuleNum returns (up to 54) and by the fixed 6 and 7
	/// used around theme 5.
	/// </summary>
	public ModuleData [] transitionModulesPools;

	/// <summary>
	/// Length of a run of one level's modules. CheckModules overwrites it on every call with 14 +
	/// 12 × (level − 1), e.g. 14 at level 1 and 38 at level 3, and GetLevelType divides it among
	/// settings.
	/// </summary>
	int modulesInSequence = 12;
	/// <summary>
	/// Set to level + 1 at the start of each CheckModules call, then incremented per iteration once
	/// the run is over; compared with nextArchGenerationSequenceNum.
	/// </summary>
	int currentSequence;

	int nextFireBeamSequenceNum;					// we ned to know in which sequence build next firebeam
	int consecutiveModuleType_2   = 0;				// counter, how much type_2 placed
	/// <summary>
	/// Modules placed in the current run; -1 marks a run not yet started and sends CheckModules
	/// into its start branch. Only ResetModules sets it back to -1.
	/// </summary>
	int currentConsecutiveModule  = -1;				// counter, how much modules of the same type placed

	/// <summary>
	/// Value of currentModule at which PlaceModule asks for a firebeam; maintained by
	/// CalculateNextFirebeam.
	/// </summary>
	int nextFireplaceModuleNum;

	[System.NonSerialized]
	public List <GameObject> lighthousesList  = new List <GameObject>();		// list of lighthouses

	bool generatingArch = true;
	int nextArchGenerationSequenceNum;
	/// <summary>
	/// Value of currentConsecutiveModule at which the next arch is placed; it moves 9 past each
	/// arch, so arches fall at counts 9, 18, 27 and so on.
	/// </summary>
	int nextArchGenerationModuleNum  = 9;
	/// <summary>
	/// Theme of the previous iteration; compared with randomModuleNum for transitions, the theme-8
	/// handling and the lamp. ResetModules does not clear it.
	/// </summary>
	int previousRandomModuleNum;
	/// <summary>
	/// Theme (modulesPools index) chosen for the current iteration.
	/// </summary>
	int randomModuleNum;

	/// <summary>
	/// Public counters that ResetModules puts back to 7 and 9.
	/// </summary>
	[System.NonSerialized]
	public int airballModuleRiverCounter = 7;

	[System.NonSerialized]
	public int arabianModuleGatesCounter = 9;
	
	public GameObject lampObject;
	public ParticleSystem lampParticles;
	/// <summary>
	/// Run count (1 to 7, since Random.Range with ints excludes the upper bound) at which the lamp
	/// appears once it has been collected at least twice; re-rolled by ResetModules.
	/// </summary>
	int lampGenerationModule;

	[System.NonSerialized]
	public float endOfCaveX = -1.0f;
	
	void Awake()
	{
		if (instance == null) 
		{
			instance = this;
		}

		// Yields 1 or 2; the start branch of CheckModules replaces it with 5 to 7 before the else
		// branch first reads it.
		nextArchGenerationSequenceNum = Random.Range (1, 3);
	
		nextArchGenerationModuleNum = 9;

		// The lamp stays hidden until CheckModules places it on a theme-7 module.
		lampObject.SetActive(false);
	}

	void Start()
	{
		lampGenerationModule = Random.Range (1,8);
	}
	
	[System.NonSerialized]
	public List <Transform> lightCrystals = new List <Transform> ();

	/// <summary>
	/// Both are rewritten by every GetLevelType call: one setting spanning the whole run for levels
	/// 1–9, two to four shorter settings for combination levels.
	/// </summary>
	int numberOfSettingsInLevel = 1;
	int numberOfModulesInSetting = 1;

	/// <summary>
	/// Each iteration decides a theme and places one module, or two when a setting change inserts a
	/// transition first. At most 51 iterations run per call, because counter stops the loop once it
	/// drops below zero. Such an early return also skips shrinking visibleModulesNum.
	/// </summary>
	public void CheckModules ()				// check if we need to generate new stuff in next to next module to the player
	{
		float currentPasserDistance = GameController.instance.GetTraversedDistance ();

		int counter = 50;
		ShowSpentTime (true);
		
		// Example: level 2 gives 14 + 12 = 26 modules per run and starts currentSequence at 3.
		modulesInSequence = 14 + 12 * (GameController.instance.currentLevel - 1);
		currentSequence   = GameController.instance.currentLevel + 1;

		// Example: at traversed distance 0 with a window of 30, the loop runs until the cursor
		// reaches 30 × 215 = 6450, i.e. 30 iterations.
		while (currentWorkZposition < currentPasserDistance + visibleModulesNum * moduleLength) 
		{
			// Recorded so ResetModules can tell whether the level changed since generation.
			currentGenerationLevelNumber = GameController.instance.currentLevel;
			currentModule ++;
			currentModuleInSetting ++;

			int levelType;

			// Within the run the level's own themes are used. Once currentConsecutiveModule
			// reaches modulesInSequence, the else branch takes every later iteration, since only
			// ResetModules lowers the count.
			if (currentConsecutiveModule < modulesInSequence)
			{
				// Run start: the first theme is placed with no transition piece before it.
				if (currentConsecutiveModule == -1)
				{
					levelType = GetLevelType (GameController.instance.currentLevel, 0);
					randomModuleNum = levelType;
					// A combination entry is a level number: it is mapped to that level's theme,
					// and the level's own call then sets its setting counts again.
					if (numberOfSettingsInLevel > 1)
					{
						randomModuleNum = GetLevelType (levelType, 0);
						GetLevelType (GameController.instance.currentLevel, 0);
					}
					// Fog is only switched off here; theme 8 leaves it as it is.
					if (randomModuleNum != 8)
						GameController.instance.SetFog(false);

					// Gives 5, 6 or 7: the currentSequence value at which the else branch turns
					// arches on again.
					nextArchGenerationSequenceNum = Random.Range (5, 8);

					// Theme 8 starts the darkening effect at the x of the module about to be
					// placed.
					if (randomModuleNum == 8)
					{
						CaveDarkenTexture.instance.StartWorking (roundPositionX);
					}

					// First firebeam target of the run, 8 + 2 × (level − 1) modules, e.g. 8 at
					// level 1 and 12 at level 3.
					CalculateNextFirebeam (false);
				}
				else
				{
					// A setting changes once numberOfModulesInSetting modules of it have gone by
					// and a later setting remains; the last setting then lasts until the run ends.
					// Example: level 12 has 146 modules per run and two settings of 73 − 2 = 71
					// modules, from entry (1, 9), i.e. themes 3 then 6.
					if(currentModuleInSetting >= numberOfModulesInSetting && currentSettingInLevel < numberOfSettingsInLevel - 1)
					{
						currentModuleInSetting = 0;
						currentSettingInLevel ++;
						randomModuleNum = GetLevelType (GameController.instance.currentLevel, currentSettingInLevel);
						if(randomModuleNum != 0)
						{
							// A combination entry holds a level number from 1 to 9, not a pool
							// index. Feeding it back through GetLevelType turns it into that
							// level's theme. Every number in the tables is 1..9, so the zero check
							// never fires for table values. The level's own call then sets its
							// setting counts again.
							randomModuleNum = GetLevelType (randomModuleNum, 0);
							GetLevelType (GameController.instance.currentLevel, currentSettingInLevel);
						}

						// Places the piece between the old theme, still held in
						// previousRandomModuleNum, and the new one; the ordinary module below then
						// follows it in the same iteration.
						PlaceNextSettingWithTransition();
					}
					else
					{
						// No setting change: keep the previous module's theme.
						randomModuleNum = previousRandomModuleNum;
					}
				}

				// The run's first module takes the count from -1 to 0, so the n-th module of a run
				// carries n − 1.
				currentConsecutiveModule = currentConsecutiveModule + 1;

				newModule = GetModuleFromPool (randomModuleNum);

				
				// The arch threshold is checked after counting, so the module that brings the
				// count to nextArchGenerationModuleNum gets the arch.
				if (generatingArch && currentConsecutiveModule >= nextArchGenerationModuleNum)
				{
					PlaceModule(newModule, true);
					nextArchGenerationModuleNum = currentConsecutiveModule + 9;
				} else {
					PlaceModule(newModule);
				}
			} else {
				// Past the run's end, each iteration places one piece toward the next level's
				// first theme. The first is a transition from the current theme; later ones match
				// the previous theme and so are plain modules. Arches are re-enabled whenever
				// currentSequence reaches its target, which then moves 9 further.
				if(currentSequence >= nextArchGenerationSequenceNum)
				{
					generatingArch = true;
					nextArchGenerationSequenceNum = currentSequence + 9;
				}

				currentSequence++;

				// For a combination level the first entry is a level number, so it is resolved
				// once more into a theme.
				randomModuleNum = GetLevelType (GameController.instance.currentLevel + 1, 0);
				if (numberOfSettingsInLevel > 1)
					randomModuleNum = GetLevelType (randomModuleNum, 0);
				PlaceNextSettingWithTransition();


			}

			// All three cases need theme 7 and a count of at most 7, so the else branch, whose
			// count is at least 14, never places a lamp. Before two collections the lamp goes on
			// the third module of a theme-7 run following theme 7. After that it goes where the
			// count equals lampGenerationModule, or at count 1 right after theme 6 when that
			// number is 1. Example: with three collections and lampGenerationModule 4, it appears
			// at count 4.
			if (((GameController.instance.lampCollectedTimesNum < 2) && (randomModuleNum == 7) && (previousRandomModuleNum == 7) && (currentConsecutiveModule == 2)) ||
			    ((GameController.instance.lampCollectedTimesNum >= 2) && (randomModuleNum == 7) && (previousRandomModuleNum == 7) && (currentConsecutiveModule == lampGenerationModule)) ||
			    ((GameController.instance.lampCollectedTimesNum >= 2) && (randomModuleNum == 7) && (previousRandomModuleNum == 6) && (currentConsecutiveModule == 1) && (lampGenerationModule == 1)))
			{
				Debug.Log("generate lamp "+randomModuleNum+" "+currentConsecutiveModule+" "+GameController.instance.lampCollectedTimesNum);
				// AddLamp on the module just fetched returns the world position for the lamp.
				lampObject.transform.position = newModule.GetComponent<ObstaclesGenerator>().AddLamp ();
				lampObject.SetActive (true);
	
				// Restarts the lamp particles over the next three frames.
				StartCoroutine(StartLampParticles());
			}

			// Stored before moving on so the next iteration can detect a theme change.
			previousRandomModuleNum = randomModuleNum;
			currentWorkZposition += moduleLength;
			// Returning here leaves visibleModulesNum unchanged, so the next call keeps the same
			// window and continues filling it.
			counter--;
			if (counter < 0)
			{
				return;
			}
		}
		ShowSpentTime (false);
		// After a completed fill only a 7-module lead is kept, so later calls add a few modules at
		// a time.
		visibleModulesNum = 7;
	}

	/// <summary>
	/// Places the single piece joining the previous theme to randomModuleNum. Theme 5 is handled
	/// apart: it connects to theme 4 through transitions 7 (out of 5) and 6 (into 5). To any other
	/// theme it has no bridge, so a plain module of the new theme is placed instead.
	/// </summary>
	void PlaceNextSettingWithTransition()
	{
		
		int transitionModuleNum = 8;

		// Theme 8 drives CaveDarkenTexture: staying in it restarts the effect at the current x,
		// while leaving it records that x as endOfCaveX.
		if(previousRandomModuleNum == 8)
		{
			if(randomModuleNum == 8)
			{
				CaveDarkenTexture.instance.StartWorking (roundPositionX);
			}
			else
			{
				endOfCaveX = roundPositionX;

				Debug.Log ("<color='red'>endOfCaveX </color> "+endOfCaveX);
			}
		}

		// No theme change: a plain module replaces the transition.
		if(previousRandomModuleNum == randomModuleNum)
		{
			newModule = GetModuleFromPool(randomModuleNum);
			PlaceModule(newModule);
			return;
		}

		// Table lookup for every pair; the theme-5 branches below override or ignore the result.
		transitionModuleNum = GetTransitionModuleNum();

		if(previousRandomModuleNum == 5 && randomModuleNum != 5)
		{
			if(randomModuleNum == 4)
			{
				transitionModuleNum = 7;
				newModule = GetTransitionModuleFromPool(transitionModuleNum);
				PlaceModule(newModule);
			}
			else
			{
				newModule = GetModuleFromPool(randomModuleNum);
				PlaceModule(newModule);
			}
		}
		else if(randomModuleNum == 5 && previousRandomModuleNum != 5)
		{
			if(previousRandomModuleNum == 4)
			{
				transitionModuleNum = 6;
				newModule = GetTransitionModuleFromPool(transitionModuleNum);
				PlaceModule(newModule);
			}
			else
			{
				newModule = GetModuleFromPool(5);
				PlaceModule(newModule);
			}
		}
		else
		{
			newModule = GetTransitionModuleFromPool(transitionModuleNum);
			PlaceModule(newModule);
		}
	}


	#region combinations


	int currentSettingInLevel;
	int currentModuleInSetting;


	/// <summary>
	/// Maps a level number to a theme index. Levels 1–9 each have one theme. Higher levels read a
	/// combination entry and return the level number at position currentModule, which is the
	/// setting index; callers pass it back in to get its theme. Every call also resets
	/// numberOfSettingsInLevel and numberOfModulesInSetting, which is why callers repeat the call
	/// for the current level afterwards.
	/// </summary>
	int GetLevelType (int levelNum, int currentModule)
	{
		int moduleType = 0;
		numberOfSettingsInLevel = 1;
		numberOfModulesInSetting = modulesInSequence;

		switch (levelNum)
		{
			case 1:
				moduleType = 3;
			break;

			case 2:
				moduleType = 4;
			break;

			case 3:
				moduleType = 1;
			break;

			case 4:
				moduleType = 5;
			break;
				
			case 5:
				moduleType = 2;
			break;
				
			case 6:
				moduleType = 0;
			break;

			case 7:
				moduleType = 8;
			break;

			case 8:
				moduleType = 7;
			break;

			case 9:
				moduleType = 6;
			break;
				
			default:
				// Levels 10–44 read the 2-setting table at levelNum − 9, 45–128 the 3-setting
				// table at levelNum − 45, and 129 up the 4-setting table at levelNum − 129, whose
				// 126 entries cover levels up to 254.
				if (levelNum < 45)
				{
					numberOfSettingsInLevel = 2;
					// Each of the two settings gets half the run minus two modules: level 12 (146
					// per run) gives 71.
					numberOfModulesInSetting = Mathf.RoundToInt(modulesInSequence /2f - 2f);
					// Builds the table on first use only.
					GetCombinations_2();
					moduleType = combinationsArray_2[levelNum - 9].nums[currentModule];
				}
				else if (levelNum < 129)
				{
					numberOfSettingsInLevel = 3;
					// Example: level 45 has 14 + 12 × 44 = 542 per run; 542 / 3 − 3 ≈ 177.67
					// rounds to 178 per setting.
					numberOfModulesInSetting = Mathf.RoundToInt(modulesInSequence /3f - 3f);
					GetCombinations_3();
					moduleType = combinationsArray_3[levelNum - 9 - 36].nums[currentModule];
				}
				else
				{
					numberOfSettingsInLevel = 4;
					numberOfModulesInSetting = Mathf.RoundToInt(modulesInSequence /4f - 4f);
					GetCombinations_4();
					moduleType = combinationsArray_4[levelNum - 9 - 36 - 84].nums[currentModule];
				}

			break;
		}

			return moduleType;
	}

	//  Declaring array variable  
	Combination_2[] combinationsArray_2;
	/// <summary>
	/// Set on the first build so later calls return at once.
	/// </summary>
	bool combinationsExtracted_2 = false;
	/// <summary>
	/// 36 entries of two ascending level numbers, matching the count of 2-element subsets of 1–9.
	/// </summary>
	void GetCombinations_2 ()
	{
		if(combinationsExtracted_2)
		{
			return;
		}
		combinationsExtracted_2 = true;
		combinationsArray_2 = new Combination_2[36];
		combinationsArray_2[0] = new Combination_2(1, 7);
		combinationsArray_2[1] = new Combination_2(1, 4);
		combinationsArray_2[2] = new Combination_2(3, 5);
		combinationsArray_2[3] = new Combination_2(1, 9);
		combinationsArray_2[4] = new Combination_2(3, 7);
		combinationsArray_2[5] = new Combination_2(6, 8);
		combinationsArray_2[6] = new Combination_2(4, 8);
		combinationsArray_2[7] = new Combination_2(2, 7);
		combinationsArray_2[8] = new Combination_2(5, 8);
		combinationsArray_2[9] = new Combination_2(2, 8);
		combinationsArray_2[10] = new Combination_2(3, 6);
		combinationsArray_2[11] = new Combination_2(6, 7);
		combinationsArray_2[12] = new Combination_2(5, 6);
		combinationsArray_2[13] = new Combination_2(2, 6);
		combinationsArray_2[14] = new Combination_2(4, 9);
		combinationsArray_2[15] = new Combination_2(1, 2);
		combinationsArray_2[16] = new Combination_2(1, 8);
		combinationsArray_2[17] = new Combination_2(4, 5);
		combinationsArray_2[18] = new Combination_2(8, 9);
		combinationsArray_2[19] = new Combination_2(6, 9);
		combinationsArray_2[20] = new Combination_2(4, 6);
		combinationsArray_2[21] = new Combination_2(1, 3);
		combinationsArray_2[22] = new Combination_2(7, 9);
		combinationsArray_2[23] = new Combination_2(5, 9);
		combinationsArray_2[24] = new Combination_2(2, 9);
		combinationsArray_2[25] = new Combination_2(2, 5);
		combinationsArray_2[26] = new Combination_2(1, 6);
		combinationsArray_2[27] = new Combination_2(4, 7);
		combinationsArray_2[28] = new Combination_2(3, 8);
		combinationsArray_2[29] = new Combination_2(2, 3);
		combinationsArray_2[30] = new Combination_2(2, 4);
		combinationsArray_2[31] = new Combination_2(1, 5);
		combinationsArray_2[32] = new Combination_2(5, 7);
		combinationsArray_2[33] = new Combination_2(3, 9);
		combinationsArray_2[34] = new Combination_2(3, 4);
		combinationsArray_2[35] = new Combination_2(7, 8);
	}

	//  Declaring array variable  
	Combination_3[] combinationsArray_3;
	bool combinationsExtracted_3 = false;
	/// <summary>
	/// 84 entries of three ascending level numbers, matching the count of 3-element subsets of 1–9.
	/// </summary>
	void GetCombinations_3 ()
	{
		if(combinationsExtracted_3)
		{
			return;
		}
		combinationsExtracted_3 = true;
		combinationsArray_3 = new Combination_3[84];
		combinationsArray_3[0] = new Combination_3(6, 7, 8);
		combinationsArray_3[1] = new Combination_3(3, 6, 9);
		combinationsArray_3[2] = new Combination_3(1, 5, 9);
		combinationsArray_3[3] = new Combination_3(3, 5, 7);
		combinationsArray_3[4] = new Combination_3(2, 6, 8);
		combinationsArray_3[5] = new Combination_3(1, 6, 8);
		combinationsArray_3[6] = new Combination_3(3, 4, 8);
		combinationsArray_3[7] = new Combination_3(3, 4, 9);
		combinationsArray_3[8] = new Combination_3(4, 5, 8);
		combinationsArray_3[9] = new Combination_3(3, 4, 7);
		combinationsArray_3[10] = new Combination_3(1, 7, 9);
		combinationsArray_3[11] = new Combination_3(3, 8, 9);
		combinationsArray_3[12] = new Combination_3(5, 6, 9);
		combinationsArray_3[13] = new Combination_3(2, 4, 6);
		combinationsArray_3[14] = new Combination_3(4, 6, 7);
		combinationsArray_3[15] = new Combination_3(6, 7, 9);
		combinationsArray_3[16] = new Combination_3(1, 3, 8);
		combinationsArray_3[17] = new Combination_3(3, 6, 7);
		combinationsArray_3[18] = new Combination_3(1, 3, 6);
		combinationsArray_3[19] = new Combination_3(5, 6, 7);
		combinationsArray_3[20] = new Combination_3(3, 4, 6);
		combinationsArray_3[21] = new Combination_3(4, 8, 9);
		combinationsArray_3[22] = new Combination_3(4, 6, 9);
		combinationsArray_3[23] = new Combination_3(1, 2, 7);
		combinationsArray_3[24] = new Combination_3(5, 7, 8);
		combinationsArray_3[25] = new Combination_3(1, 6, 9);
		combinationsArray_3[26] = new Combination_3(1, 3, 5);
		combinationsArray_3[27] = new Combination_3(2, 6, 9);
		combinationsArray_3[28] = new Combination_3(2, 3, 8);
		combinationsArray_3[29] = new Combination_3(2, 4, 9);
		combinationsArray_3[30] = new Combination_3(1, 4, 7);
		combinationsArray_3[31] = new Combination_3(3, 4, 5);
		combinationsArray_3[32] = new Combination_3(1, 5, 6);
		combinationsArray_3[33] = new Combination_3(4, 7, 9);
		combinationsArray_3[34] = new Combination_3(1, 5, 8);
		combinationsArray_3[35] = new Combination_3(1, 5, 7);
		combinationsArray_3[36] = new Combination_3(1, 2, 3);
		combinationsArray_3[37] = new Combination_3(1, 4, 5);
		combinationsArray_3[38] = new Combination_3(3, 5, 6);
		combinationsArray_3[39] = new Combination_3(4, 5, 7);
		combinationsArray_3[40] = new Combination_3(1, 2, 5);
		combinationsArray_3[41] = new Combination_3(1, 2, 4);
		combinationsArray_3[42] = new Combination_3(1, 2, 8);
		combinationsArray_3[43] = new Combination_3(2, 5, 6);
		combinationsArray_3[44] = new Combination_3(6, 8, 9);
		combinationsArray_3[45] = new Combination_3(2, 5, 7);
		combinationsArray_3[46] = new Combination_3(2, 7, 9);
		combinationsArray_3[47] = new Combination_3(4, 5, 6);
		combinationsArray_3[48] = new Combination_3(2, 3, 4);
		combinationsArray_3[49] = new Combination_3(2, 7, 8);
		combinationsArray_3[50] = new Combination_3(2, 3, 6);
		combinationsArray_3[51] = new Combination_3(2, 3, 7);
		combinationsArray_3[52] = new Combination_3(3, 7, 9);
		combinationsArray_3[53] = new Combination_3(1, 6, 7);
		combinationsArray_3[54] = new Combination_3(3, 5, 8);
		combinationsArray_3[55] = new Combination_3(5, 8, 9);
		combinationsArray_3[56] = new Combination_3(2, 3, 5);
		combinationsArray_3[57] = new Combination_3(2, 4, 8);
		combinationsArray_3[58] = new Combination_3(2, 8, 9);
		combinationsArray_3[59] = new Combination_3(3, 6, 8);
		combinationsArray_3[60] = new Combination_3(1, 4, 9);
		combinationsArray_3[61] = new Combination_3(1, 3, 9);
		combinationsArray_3[62] = new Combination_3(2, 6, 7);
		combinationsArray_3[63] = new Combination_3(1, 7, 8);
		combinationsArray_3[64] = new Combination_3(3, 5, 9);
		combinationsArray_3[65] = new Combination_3(1, 2, 6);
		combinationsArray_3[66] = new Combination_3(2, 4, 5);
		combinationsArray_3[67] = new Combination_3(1, 4, 6);
		combinationsArray_3[68] = new Combination_3(5, 7, 9);
		combinationsArray_3[69] = new Combination_3(3, 7, 8);
		combinationsArray_3[70] = new Combination_3(2, 5, 8);
		combinationsArray_3[71] = new Combination_3(1, 8, 9);
		combinationsArray_3[72] = new Combination_3(1, 3, 4);
		combinationsArray_3[73] = new Combination_3(5, 6, 8);
		combinationsArray_3[74] = new Combination_3(1, 3, 7);
		combinationsArray_3[75] = new Combination_3(1, 2, 9);
		combinationsArray_3[76] = new Combination_3(2, 5, 9);
		combinationsArray_3[77] = new Combination_3(4, 7, 8);
		combinationsArray_3[78] = new Combination_3(4, 5, 9);
		combinationsArray_3[79] = new Combination_3(2, 3, 9);
		combinationsArray_3[80] = new Combination_3(2, 4, 7);
		combinationsArray_3[81] = new Combination_3(4, 6, 8);
		combinationsArray_3[82] = new Combination_3(7, 8, 9);
		combinationsArray_3[83] = new Combination_3(1, 4, 8);
	}

	//  Declaring array variable  
	Combination_4[] combinationsArray_4;
	bool combinationsExtracted_4 = false;
	/// <summary>
	/// 126 entries of four ascending level numbers, matching the count of 4-element subsets of 1–9.
	/// </summary>
	void GetCombinations_4 ()
	{
		if(combinationsExtracted_4)
		{
			return;
		}
		combinationsExtracted_4 = true;
		combinationsArray_4 = new Combination_4[126];
		combinationsArray_4[0] = new Combination_4(1, 4, 7, 8);
		combinationsArray_4[1] = new Combination_4(2, 3, 5, 6);
		combinationsArray_4[2] = new Combination_4(3, 4, 6, 8);
		combinationsArray_4[3] = new Combination_4(1, 4, 8, 9);
		combinationsArray_4[4] = new Combination_4(3, 5, 6, 9);
		combinationsArray_4[5] = new Combination_4(1, 2, 4, 7);
		combinationsArray_4[6] = new Combination_4(5, 6, 7, 8);
		combinationsArray_4[7] = new Combination_4(1, 4, 6, 7);
		combinationsArray_4[8] = new Combination_4(3, 4, 8, 9);
		combinationsArray_4[9] = new Combination_4(1, 5, 6, 8);
		combinationsArray_4[10] = new Combination_4(2, 6, 7, 8);
		combinationsArray_4[11] = new Combination_4(2, 4, 6, 8);
		combinationsArray_4[12] = new Combination_4(1, 4, 5, 8);
		combinationsArray_4[13] = new Combination_4(1, 2, 7, 8);
		combinationsArray_4[14] = new Combination_4(2, 5, 6, 8);
		combinationsArray_4[15] = new Combination_4(1, 6, 8, 9);
		combinationsArray_4[16] = new Combination_4(1, 4, 5, 9);
		combinationsArray_4[17] = new Combination_4(3, 4, 5, 8);
		combinationsArray_4[18] = new Combination_4(1, 2, 3, 4);
		combinationsArray_4[19] = new Combination_4(1, 3, 4, 9);
		combinationsArray_4[20] = new Combination_4(1, 2, 3, 8);
		combinationsArray_4[21] = new Combination_4(1, 2, 4, 8);
		combinationsArray_4[22] = new Combination_4(1, 2, 4, 6);
		combinationsArray_4[23] = new Combination_4(3, 6, 8, 9);
		combinationsArray_4[24] = new Combination_4(4, 5, 6, 7);
		combinationsArray_4[25] = new Combination_4(1, 4, 6, 9);
		combinationsArray_4[26] = new Combination_4(2, 4, 5, 6);
		combinationsArray_4[27] = new Combination_4(1, 3, 8, 9);
		combinationsArray_4[28] = new Combination_4(1, 2, 3, 7);
		combinationsArray_4[29] = new Combination_4(2, 4, 5, 7);
		combinationsArray_4[30] = new Combination_4(1, 5, 7, 9);
		combinationsArray_4[31] = new Combination_4(1, 2, 5, 8);
		combinationsArray_4[32] = new Combination_4(2, 6, 7, 9);
		combinationsArray_4[33] = new Combination_4(2, 5, 6, 9);
		combinationsArray_4[34] = new Combination_4(4, 6, 8, 9);
		combinationsArray_4[35] = new Combination_4(2, 5, 7, 9);
		combinationsArray_4[36] = new Combination_4(1, 3, 6, 8);
		combinationsArray_4[37] = new Combination_4(1, 2, 6, 9);
		combinationsArray_4[38] = new Combination_4(2, 4, 5, 9);
		combinationsArray_4[39] = new Combination_4(1, 5, 6, 9);
		combinationsArray_4[40] = new Combination_4(5, 7, 8, 9);
		combinationsArray_4[41] = new Combination_4(3, 4, 5, 9);
		combinationsArray_4[42] = new Combination_4(1, 3, 4, 7);
		combinationsArray_4[43] = new Combination_4(1, 3, 5, 8);
		combinationsArray_4[44] = new Combination_4(1, 5, 7, 8);
		combinationsArray_4[45] = new Combination_4(2, 3, 8, 9);
		combinationsArray_4[46] = new Combination_4(1, 5, 6, 7);
		combinationsArray_4[47] = new Combination_4(1, 2, 5, 7);
		combinationsArray_4[48] = new Combination_4(2, 3, 6, 8);
		combinationsArray_4[49] = new Combination_4(4, 5, 6, 9);
		combinationsArray_4[50] = new Combination_4(3, 6, 7, 8);
		combinationsArray_4[51] = new Combination_4(1, 4, 5, 6);
		combinationsArray_4[52] = new Combination_4(1, 3, 6, 7);
		combinationsArray_4[53] = new Combination_4(1, 2, 5, 6);
		combinationsArray_4[54] = new Combination_4(1, 4, 7, 9);
		combinationsArray_4[55] = new Combination_4(1, 2, 4, 9);
		combinationsArray_4[56] = new Combination_4(2, 6, 8, 9);
		combinationsArray_4[57] = new Combination_4(3, 7, 8, 9);
		combinationsArray_4[58] = new Combination_4(1, 2, 8, 9);
		combinationsArray_4[59] = new Combination_4(2, 4, 7, 8);
		combinationsArray_4[60] = new Combination_4(4, 5, 6, 8);
		combinationsArray_4[61] = new Combination_4(3, 4, 5, 6);
		combinationsArray_4[62] = new Combination_4(1, 6, 7, 8);
		combinationsArray_4[63] = new Combination_4(1, 2, 3, 6);
		combinationsArray_4[64] = new Combination_4(2, 3, 6, 7);
		combinationsArray_4[65] = new Combination_4(5, 6, 7, 9);
		combinationsArray_4[66] = new Combination_4(3, 5, 6, 8);
		combinationsArray_4[67] = new Combination_4(2, 4, 5, 8);
		combinationsArray_4[68] = new Combination_4(2, 5, 7, 8);
		combinationsArray_4[69] = new Combination_4(1, 3, 5, 6);
		combinationsArray_4[70] = new Combination_4(5, 6, 8, 9);
		combinationsArray_4[71] = new Combination_4(2, 3, 4, 9);
		combinationsArray_4[72] = new Combination_4(3, 5, 7, 9);
		combinationsArray_4[73] = new Combination_4(4, 6, 7, 8);
		combinationsArray_4[74] = new Combination_4(3, 6, 7, 9);
		combinationsArray_4[75] = new Combination_4(3, 5, 7, 8);
		combinationsArray_4[76] = new Combination_4(4, 5, 8, 9);
		combinationsArray_4[77] = new Combination_4(3, 4, 6, 9);
		combinationsArray_4[78] = new Combination_4(1, 3, 7, 9);
		combinationsArray_4[79] = new Combination_4(2, 3, 7, 8);
		combinationsArray_4[80] = new Combination_4(1, 2, 6, 7);
		combinationsArray_4[81] = new Combination_4(1, 3, 4, 8);
		combinationsArray_4[82] = new Combination_4(3, 4, 6, 7);
		combinationsArray_4[83] = new Combination_4(2, 5, 8, 9);
		combinationsArray_4[84] = new Combination_4(1, 3, 5, 9);
		combinationsArray_4[85] = new Combination_4(1, 3, 4, 6);
		combinationsArray_4[86] = new Combination_4(2, 3, 5, 9);
		combinationsArray_4[87] = new Combination_4(1, 3, 7, 8);
		combinationsArray_4[88] = new Combination_4(1, 2, 4, 5);
		combinationsArray_4[89] = new Combination_4(4, 6, 7, 9);
		combinationsArray_4[90] = new Combination_4(3, 4, 7, 8);
		combinationsArray_4[91] = new Combination_4(1, 2, 3, 9);
		combinationsArray_4[92] = new Combination_4(2, 4, 6, 9);
		combinationsArray_4[93] = new Combination_4(1, 2, 7, 9);
		combinationsArray_4[94] = new Combination_4(2, 3, 7, 9);
		combinationsArray_4[95] = new Combination_4(2, 3, 5, 8);
		combinationsArray_4[96] = new Combination_4(4, 5, 7, 8);
		combinationsArray_4[97] = new Combination_4(3, 5, 6, 7);
		combinationsArray_4[98] = new Combination_4(2, 4, 8, 9);
		combinationsArray_4[99] = new Combination_4(1, 4, 6, 8);
		combinationsArray_4[100] = new Combination_4(1, 6, 7, 9);
		combinationsArray_4[101] = new Combination_4(4, 5, 7, 9);
		combinationsArray_4[102] = new Combination_4(1, 4, 5, 7);
		combinationsArray_4[103] = new Combination_4(1, 2, 5, 9);
		combinationsArray_4[104] = new Combination_4(2, 5, 6, 7);
		combinationsArray_4[105] = new Combination_4(3, 5, 8, 9);
		combinationsArray_4[106] = new Combination_4(2, 3, 5, 7);
		combinationsArray_4[107] = new Combination_4(1, 2, 3, 5);
		combinationsArray_4[108] = new Combination_4(2, 3, 4, 7);
		combinationsArray_4[109] = new Combination_4(2, 7, 8, 9);
		combinationsArray_4[110] = new Combination_4(2, 3, 4, 6);
		combinationsArray_4[111] = new Combination_4(1, 5, 8, 9);
		combinationsArray_4[112] = new Combination_4(4, 7, 8, 9);
		combinationsArray_4[113] = new Combination_4(1, 7, 8, 9);
		combinationsArray_4[114] = new Combination_4(2, 4, 7, 9);
		combinationsArray_4[115] = new Combination_4(3, 4, 5, 7);
		combinationsArray_4[116] = new Combination_4(1, 3, 5, 7);
		combinationsArray_4[117] = new Combination_4(2, 3, 4, 5);
		combinationsArray_4[118] = new Combination_4(2, 3, 4, 8);
		combinationsArray_4[119] = new Combination_4(3, 4, 7, 9);
		combinationsArray_4[120] = new Combination_4(1, 2, 6, 8);
		combinationsArray_4[121] = new Combination_4(1, 3, 6, 9);
		combinationsArray_4[122] = new Combination_4(2, 3, 6, 9);
		combinationsArray_4[123] = new Combination_4(6, 7, 8, 9);
		combinationsArray_4[124] = new Combination_4(1, 3, 4, 5);
		combinationsArray_4[125] = new Combination_4(2, 4, 6, 7);
	}

	/// <summary>
	/// Module most recently fetched by CheckModules or PlaceNextSettingWithTransition; the lamp
	/// code in CheckModules reads it after either one.
	/// </summary>
	GameObject newModule;


	/// <summary>
	/// Prints C# lines that fill a Combination_4 table with every 4-element subset of 1–9 in random
	/// order, and always returns 1. Each subset from GetCombinations is joined into a string such
	/// as "1 2 3 4 ".
	/// </summary>
	int GetCombinatoricsLevelNum (int targetNum)
	{
		string[] original = {"1", "2", "3", "4", "5", "6", "7", "8", "9"}; 
	    string combinationsString = string.Empty;
		int counter = 0;
		var combos = GetCombinations(original, 4);  // get all possible 4-card combinations 

		List <string> output = new List<string> ();

	    foreach (var i in combos)                   // Display all combination 
	    {
				string outStr = string.Empty;
				foreach (var j in i)
				{
					outStr = outStr + j + " ";
				}

				output.Add (outStr);
				counter ++;
	     }

			// Random permutation: the i-th subset goes into a randomly drawn slot among those
			// still free, so each slot is filled exactly once.
			string[] shuffledCombinations = new string[counter];
			List <int> poolList = new List<int> ();
			for (int i = 0; i < counter; i ++)
			{
				poolList.Add (i);
			}

			for (int i = 0; i < counter; i ++)
			{
				int randomNum = Random.Range (0 , poolList.Count);
				shuffledCombinations [poolList[randomNum]] = output [i];
				poolList.RemoveAt (randomNum);
			}

			for (int i = 0; i < shuffledCombinations.Length; i ++)
			{
				// Characters 0, 2, 4 and 6 are the four digits, since each digit is followed by a
				// space.
				combinationsString += "combinationsArray["+i+"]=new Combination_4("+shuffledCombinations[i][0]+", "+shuffledCombinations[i][2]+", "+shuffledCombinations[i][4]+", "+shuffledCombinations[i][6]+");\n";
			}

			// For 4 of 9 items the count is 126.
			combinationsString += "Total number "+counter;

			UnityEngine.MonoBehaviour.print("========combinationsString \n"+combinationsString);

		return 1;
	}

	/// <summary>
	/// Yields the subsets of size count, taking items only after the current one, so each set is
	/// produced once, in ascending order.
	/// </summary>
	IEnumerable<IEnumerable<T>> GetCombinations<T>(IEnumerable<T> items, int count) 
	{
	    // i counts items already visited, so the recursive call only sees later items: for items
	    // 1, 2, 3 and count 2 this yields {1,2}, {1,3}, {2,3}. A count of zero or below, or above
	    // the number of items, yields nothing.
	    int i = 0;
	    foreach(var item in items)  {
	        if(count == 1)
	            yield return new T[] { item };
	        else  {
	            // Skip re-enumerates items from the start on each call, so the source must allow
	            // repeated enumeration.
	            foreach(var result in GetCombinations(items.Skip(i + 1), 
	                                                  count - 1))
	                yield return new T[] { item }.Concat(result);
	        }

	        ++i;
	    }
	}

	/// <summary>
	/// Returns the transitionModulesPools index for going from previousRandomModuleNum to
	/// randomModuleNum. Each pair appears in only one if, so their order does not matter. Pairs not
	/// listed, such as any involving theme 5 or equal themes, keep the default 8. Example: theme 0
	/// to theme 3 gives 15, and theme 3 back to 0 gives 16.
	/// </summary>
	int GetTransitionModuleNum()
	{
		int transitionModuleNum = 8;

		if(previousRandomModuleNum == 0)
		{
		 	if(randomModuleNum == 1)
			{
				transitionModuleNum = 5;
			}
		}	

		if(previousRandomModuleNum == 1)
		{
			if(randomModuleNum == 0)
			{
				transitionModuleNum = 4;
			}
		}	

		if(previousRandomModuleNum == 0)
		{
			if(randomModuleNum == 2)
			{
				transitionModuleNum = 3;
			}
		}	

		if(previousRandomModuleNum == 2)
		{
			if(randomModuleNum == 0)
			{
				transitionModuleNum = 2;
			}
		}	

		if(previousRandomModuleNum == 1)
		{
			if(randomModuleNum == 2)
			{
				transitionModuleNum = 0;
			}
		}

		if(previousRandomModuleNum == 2)
		{
			if(randomModuleNum == 1)
			{
				transitionModuleNum = 1;
			}
		}

		if(previousRandomModuleNum == 0)
		{
			if(randomModuleNum == 4)
			{
				transitionModuleNum = 7;
			}
		}
		
		if(previousRandomModuleNum == 4)
		{
			if(randomModuleNum == 0)
			{
				transitionModuleNum = 6;
			}
		}		

		if(previousRandomModuleNum == 0)
		{
			if(randomModuleNum == 3)
			{
				transitionModuleNum = 15;
			}
		}
		
		if(previousRandomModuleNum == 3)
		{
			if(randomModuleNum == 0)
			{
				transitionModuleNum = 16;
			}
		}

		if(previousRandomModuleNum == 2)
		{
			if(randomModuleNum == 4)
			{
				transitionModuleNum = 12;
			}
		}
		
		if(previousRandomModuleNum == 4)
		{
			if(randomModuleNum == 2)
			{
				transitionModuleNum = 11;
			}
		}

		if(previousRandomModuleNum == 3)
		{
			if(randomModuleNum == 4)
			{
				transitionModuleNum = 7;
			}
		}
		
		if(previousRandomModuleNum == 4)
		{
			if(randomModuleNum == 3)
			{
				transitionModuleNum = 6;
			}
		}

		if(previousRandomModuleNum == 3)
		{
			if(randomModuleNum == 1)
			{
				transitionModuleNum = 14;
			}
		}
		
		if(previousRandomModuleNum == 1)
		{
			if(randomModuleNum == 3)
			{
				transitionModuleNum = 13;
			}
		}

		if(previousRandomModuleNum == 3)
		{
			if(randomModuleNum == 2)
			{
				transitionModuleNum = 18;
			}
		}
		
		if(previousRandomModuleNum == 2)
		{
			if(randomModuleNum == 3)
			{
				transitionModuleNum = 17;
			}
		}

		if(previousRandomModuleNum == 1)
		{
			if(randomModuleNum == 4)
			{
				transitionModuleNum = 10;
			}
		}
		
		if(previousRandomModuleNum == 4)
		{
			if(randomModuleNum == 1)
			{
				transitionModuleNum = 9;
			}
		}

		if(previousRandomModuleNum == 1)
		{
			if(randomModuleNum == 6)
			{
				transitionModuleNum = 21;
			}
		}
		
		if(previousRandomModuleNum == 6)
		{
			if(randomModuleNum == 1)
			{
				transitionModuleNum = 22;
			}
		}

		if(previousRandomModuleNum == 3)
		{
			if(randomModuleNum == 6)
			{
				transitionModuleNum = 20;
			}
		}
		
		if(previousRandomModuleNum == 6)
		{
			if(randomModuleNum == 3)
			{
				transitionModuleNum = 19;
			}
		}

		if(previousRandomModuleNum == 0)
		{
			if(randomModuleNum == 6)
			{
				transitionModuleNum = 24;
			}
		}
		
		if(previousRandomModuleNum == 6)
		{
			if(randomModuleNum == 0)
			{
				transitionModuleNum = 23;
			}
		}

		if(previousRandomModuleNum == 2)
		{
			if(randomModuleNum == 6)
			{
				transitionModuleNum = 25;
			}
		}
		
		if(previousRandomModuleNum == 6)
		{
			if(randomModuleNum == 2)
			{
				transitionModuleNum = 26;
			}
		}

		if(previousRandomModuleNum == 4)
		{
			if(randomModuleNum == 6)
			{
				transitionModuleNum = 28;
			}
		}
		
		if(previousRandomModuleNum == 6)
		{
			if(randomModuleNum == 4)
			{
				transitionModuleNum = 27;
			}
		}

		if(previousRandomModuleNum == 8)
		{
			if(randomModuleNum == 6)
			{
				transitionModuleNum = 29;
			}
		}
		
		if(previousRandomModuleNum == 6)
		{
			if(randomModuleNum == 8)
			{
				transitionModuleNum = 30;
			}
		}

		if(previousRandomModuleNum == 8)
		{
			if(randomModuleNum == 1)
			{
				transitionModuleNum = 32;
			}
		}
		
		if(previousRandomModuleNum == 1)
		{
			if(randomModuleNum == 8)
			{
				transitionModuleNum = 31;
			}
		}

		if(previousRandomModuleNum == 8)
		{
			if(randomModuleNum == 7)
			{
				transitionModuleNum = 33;
			}
		}
		
		if(previousRandomModuleNum == 7)
		{
			if(randomModuleNum == 8)
			{
				transitionModuleNum = 34;
			}
		}

		if(previousRandomModuleNum == 8)
		{
			if(randomModuleNum == 2)
			{
				transitionModuleNum = 36;
			}
		}
		
		if(previousRandomModuleNum == 2)
		{
			if(randomModuleNum == 8)
			{
				transitionModuleNum = 35;
			}
		}

		if(previousRandomModuleNum == 8)
		{
			if(randomModuleNum == 0)
			{
				transitionModuleNum = 38;
			}
		}
		
		if(previousRandomModuleNum == 0)
		{
			if(randomModuleNum == 8)
			{
				transitionModuleNum = 37;
			}
		}

		if(previousRandomModuleNum == 8)
		{
			if(randomModuleNum == 4)
			{
				transitionModuleNum = 39;
			}
		}
		
		if(previousRandomModuleNum == 4)
		{
			if(randomModuleNum == 8)
			{
				transitionModuleNum = 40;
			}
		}

		if(previousRandomModuleNum == 8)
		{
			if(randomModuleNum == 3)
			{
				transitionModuleNum = 41;
			}
		}
		
		if(previousRandomModuleNum == 3)
		{
			if(randomModuleNum == 8)
			{
				transitionModuleNum = 42;
			}
		}

		if(previousRandomModuleNum == 7)
		{
			if(randomModuleNum == 3)
			{
				transitionModuleNum = 43;
			}
		}
		
		if(previousRandomModuleNum == 3)
		{
			if(randomModuleNum == 7)
			{
				transitionModuleNum = 44;
			}
		}

		if(previousRandomModuleNum == 7)
		{
			if(randomModuleNum == 1)
			{
				transitionModuleNum = 45;
			}
		}
		
		if(previousRandomModuleNum == 1)
		{
			if(randomModuleNum == 7)
			{
				transitionModuleNum = 46;
			}
		}

		if(previousRandomModuleNum == 7)
		{
			if(randomModuleNum == 6)
			{
				transitionModuleNum = 48;
			}
		}
		
		if(previousRandomModuleNum == 6)
		{
			if(randomModuleNum == 7)
			{
				transitionModuleNum = 47;
			}
		}

		if(previousRandomModuleNum == 7)
		{
			if(randomModuleNum == 2)
			{
				transitionModuleNum = 49;
			}
		}
		
		if(previousRandomModuleNum == 2)
		{
			if(randomModuleNum == 7)
			{
				transitionModuleNum = 50;
			}
		}

		if(previousRandomModuleNum == 7)
		{
			if(randomModuleNum == 0)
			{
				transitionModuleNum = 52;
			}
		}
		
		if(previousRandomModuleNum == 0)
		{
			if(randomModuleNum == 7)
			{
				transitionModuleNum = 51;
			}
		}

		if(previousRandomModuleNum == 7)
		{
			if(randomModuleNum == 4)
			{
				transitionModuleNum = 53;
			}
		}
		
		if(previousRandomModuleNum == 4)
		{
			if(randomModuleNum == 7)
			{
				transitionModuleNum = 54;
			}
		}
		return transitionModuleNum;
	}

	#endregion

	/// <summary>
	/// Calls Play on the lamp particles at the end of each of the next three frames.
	/// </summary>
	IEnumerator StartLampParticles ()
	{
		int counter = 0;
		
		while (counter < 3)
		{
			yield return new WaitForEndOfFrame ();
			
			lampParticles.Play();
			counter ++;
		}
	}

	/// <summary>
	/// Puts a module at the x cursor and advances the cursor. CleanGeneration runs on every
	/// placement, while MakeGeneration and GenerateObstacles_2 run only from currentModule 2 on.
	/// </summary>
	void PlaceModule (GameObject newModule, bool withArch = false) 
	{
		bool generateFireBeam = false;

		// When the firebeam target is reached, the next target is computed first and this module
		// is flagged for a firebeam.
		if(nextFireplaceModuleNum == currentModule)
		{
			CalculateNextFirebeam(true);
			generateFireBeam = true;
		}

		Vector3 pos;
		pos = new Vector3();
		
		pos.x = roundPositionX;
		pos.y = roundPositionY;

		newModule.transform.position = pos;
		
		newModule.GetComponent<ObstaclesGenerator>().CleanGeneration(true);

		if(currentModule >= 2)
		{
			newModule.GetComponent<ObstaclesGenerator>().MakeGeneration (0.5f, generateFireBeam, (currentSequence == 0));
			newModule.GetComponent<ObstaclesGenerator>().GenerateObstacles_2(0.05f, pos);
		}

		// Advanced after use, so the next piece starts one length further; an iteration that
		// places two pieces moves this cursor further than currentWorkZposition.
		roundPositionX += moduleLength;

		// Pooled objects come back, so any earlier entry for the same object is nulled and the
		// object then sits once, at the end of the list.
		for (int i = 0; i < FlyModulesList.Count; i++)
		{
			if (FlyModulesList[i] != null)
			if (FlyModulesList[i].GetInstanceID() == newModule.GetInstanceID())
			{
				if (FlyModulesList[i].activeSelf == true)
				{
					Debug.Log ("FlyModulesList [i].activeSelf ERROR !!! "+FlyModulesList[i].GetInstanceID()+" "+i);
				}
				FlyModulesList[i] = null;
			}
		}

		FlyModulesList.Add (newModule);

		// The arch is added after the obstacle generation above.
		if (withArch) 
		{
			newModule.GetComponent <ObstaclesGenerator> ().PlaceArch ();
		}

		// The length check comes first because Substring(0, 14) throws on shorter names; a name of
		// exactly 14 characters is skipped too.
		if (newModule.name.Length > 14)
			{
				if (newModule.name.Substring (0, 14) == "Arabian MODULE")
				{
					newModule.GetComponent <ArabianModuleGatesSwitcher> ().CheckGates ();
				}
			}
	}

	int firebeamAdditionInLevel;						// how much additional std numbers between firebeams
	int currentGenerationLevelNumber;					// Last number of level for which we do generation
	int firebeamIncrementAddition;

	/// <summary>
	/// Sets the currentModule index of the next firebeam. The run's first call uses 8 + 2 × (level
	/// − 1); each later call adds that gap plus an extra that grows by one. At level 1 after a
	/// reset the targets are 8, 17, 27, 38.
	/// </summary>
	void CalculateNextFirebeam (bool isAddition)
	{
		if (isAddition)
		{
			firebeamIncrementAddition ++;
			nextFireplaceModuleNum = nextFireplaceModuleNum + 8 + ((GameController.instance.currentLevel - 1) * 2) + firebeamIncrementAddition;
		}
		else
		{
			nextFireplaceModuleNum = 8 + ((GameController.instance.currentLevel - 1) * 2);
		}
	}

	float lastTime;
	/// <summary>
	/// Records the real time when starting; a call with false does nothing.
	/// </summary>
	void ShowSpentTime (bool starting = true)
	{
		if (starting == true)
		{
			lastTime = Time.realtimeSinceStartup;
		}
	}

	/// <summary>
	/// Same as GetModuleFromPool but for transition pieces: reuses the first inactive object, or
	/// instantiates a new one and keeps it.
	/// </summary>
	GameObject GetTransitionModuleFromPool (int moduleNum)
	{
		ModuleData moduleData = transitionModulesPools [moduleNum];
		for (int i = 0; i < moduleData.thePool.Count; i++) 
		{
			if(!moduleData.thePool[i].activeSelf)
			{
				moduleData.thePool[i].SetActive(true);
				return moduleData.thePool[i];
			}
		}
		print("ccc "+moduleData.moduleObject);
		GameObject newModule = Instantiate(moduleData.moduleObject);
		moduleData.thePool.Add(newModule);

		return newModule;
	}

	/// <summary>
	/// An object counts as free only while inactive; the first free one is activated and returned,
	/// otherwise the prefab is instantiated and added, so the pool only grows. An index outside
	/// modulesPools throws.
	/// </summary>
	GameObject GetModuleFromPool (int moduleNum)		// instantiate or take one from pool
	{
		ModuleData moduleData = modulesPools [moduleNum];
		for (int i = 0; i < moduleData.thePool.Count; i++) 
		{
			if(!moduleData.thePool[i].activeSelf)
			{
				moduleData.thePool[i].SetActive(true);
				return moduleData.thePool[i];
			}
		}
		
		GameObject newModule = Instantiate(moduleData.moduleObject);
		moduleData.thePool.Add(newModule);
		
		return newModule;
	}

	/// <summary>
	/// Does nothing unless the level differs from the one last generated for, so repeating a level
	/// keeps the existing track. Otherwise every pooled and transition module, lighthouse and
	/// crystal is deactivated and the fireplaces are reset. All counters and cursors go back to
	/// their start values, so the next CheckModules builds a fresh 30-module stretch from x = 0.
	/// </summary>
	public void ResetModules()
	{
		if (currentGenerationLevelNumber != GameController.instance.currentLevel)
		{
			for (int i = 0; i < lighthousesList.Count; i ++)
			{
				lighthousesList [i].SetActive (false);
			}
	
			for (int i = 0; i < modulesPools.Length; i++) 
			{
				for (int j = 0; j < modulesPools[i].thePool.Count; j ++)
				{
					modulesPools[i].thePool[j].SetActive(false);
				}
			}	
	
			for (int i = 0; i < transitionModulesPools.Length; i++) 
			{
				for (int j = 0; j < transitionModulesPools[i].thePool.Count; j ++)
				{
					transitionModulesPools[i].thePool[j].SetActive(false);
				}
			}	
			GameController.instance.ResetFireplaces ();
	
			// New list instances: anything holding the old FlyModulesList keeps its old contents.
			modulesSequence = new List <int>();
			FlyModulesList = new List <GameObject> ();
	
			// -1 makes the next CheckModules start a new run and recompute the first firebeam.
			currentConsecutiveModule = -1;
			currentSettingInLevel = 0;
			currentModuleInSetting= 0;
			generatingArch = true;
			// The start branch of CheckModules overwrites this with 5 to 7.
			nextArchGenerationSequenceNum = 0;
			nextArchGenerationModuleNum = 9;
			consecutiveModuleType_2 = 0;
			currentWorkZposition = 0.0f;
			currentModule = -1;
			roundPositionX = 0;
			roundPositionY = 0;
	
			currentSequence = 0;
			// CheckModules recomputes this from the level on its next call.
			modulesInSequence = 12;
	
			arabianModuleGatesCounter = 9;
			airballModuleRiverCounter = 7;
	
			// Re-rolled to 1–7.
			lampGenerationModule = Random.Range (1,8);
			lampObject.transform.position = new Vector3 (-278, 0,0);
	
			for (int i = 0; i < lightCrystals.Count; i ++)
			{
				lightCrystals [i].gameObject.SetActive (false);
			}
	
			firebeamIncrementAddition = 0;
			
			visibleModulesNum = 30;
		}
	}
}
