/*
 * Hides the gate object on every module whose call finds the shared counter below numModules, and
 * lets the call that finds it equal to numModules keep its gate. That call resets the counter and
 * clears gates at its gate position on its own ObstaclesGenerator and on the newest fly module. It
 * then waits for the next fly module to appear in the list and clears that one too. The counter
 * lives on ModulesController, so every switcher instance advances the same count.
 */
using UnityEngine;
using System.Collections;

// устанвливает центральный гейт на модуль как общий гейт всех активных модулей

public class ArabianModuleGatesSwitcher: StaticModuleSwitcher
{
	int latestFlyModuleNum;

	public override void Start ()
	{
		
	}

	public void CheckGates()
	{
		// With the counter at 0 and numModules 3, the first three calls see 0, 1 and 2 and hide
		// their gates. The fourth sees 3, keeps its gate and leaves the counter at 1 after the
		// increment below.
		if (ModulesController.instance.arabianModuleGatesCounter == numModules)
		{
			ModulesController.instance.arabianModuleGatesCounter =  0;

			gameObject.GetComponent <ObstaclesGenerator> ().ClearGates (switchedObject.transform.position);
			latestFlyModuleNum = ModulesController.instance.FlyModulesList.Count;
			// Needs at least one entry in FlyModulesList. Count was stored just above so the
			// coroutine can tell when a module is added.
			ModulesController.instance.FlyModulesList [latestFlyModuleNum - 1].gameObject.GetComponent <ObstaclesGenerator> ().ClearGates (switchedObject.transform.position);

			// когда появился новый модуль в листе, вызываем его ClearGates
			StartCoroutine (ClearGatesWait(switchedObject.transform.position));
		}
		else
		{
			switchedObject.SetActive (false);
		}

		ModulesController.instance.arabianModuleGatesCounter++;
	}

	/// <summary>
	/// Polls at each end of frame until the list length differs from the stored count. It then
	/// clears the gates on the last module and stops; it keeps polling for as long as the count
	/// stays the same.
	/// </summary>
	IEnumerator ClearGatesWait(Vector3 gatesPosition)
	{
		bool flyModuleNumChanged = false;
		while(flyModuleNumChanged == false)
		{
			yield return new WaitForEndOfFrame ();

			if (ModulesController.instance.FlyModulesList.Count != latestFlyModuleNum) 
			{				
				ModulesController.instance.FlyModulesList [ModulesController.instance.FlyModulesList.Count - 1].gameObject.GetComponent <ObstaclesGenerator> ().ClearGates (gatesPosition);
				flyModuleNumChanged = true;
				yield break;
			}
		}
	}
}
