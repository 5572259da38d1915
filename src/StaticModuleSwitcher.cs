/*
 * Shows switchedObject in a repeating pattern across instances, using a counter in
 * ModulesController that every instance checks and advances once in Start.
 */
using UnityEngine;

public class StaticModuleSwitcher : MonoBehaviour
{
	public GameObject switchedObject;
	public int numModules;
	Vector3 riverLocalPosition;
	Quaternion riverLocalRotation;

	public virtual void Start()
	{
		riverLocalPosition = switchedObject.transform.localPosition;
		riverLocalRotation = switchedObject.transform.localRotation;

		// With numModules 3 and the counter at 0, instances four, seven, ten and so on show it.
		if(ModulesController.instance.airballModuleRiverCounter == numModules)
		{
			ModulesController.instance.airballModuleRiverCounter = 0;
			switchedObject.SetActive(true);
		}
		else
		{
			switchedObject.SetActive(false);
		}

		ModulesController.instance.airballModuleRiverCounter++;
	}
}
