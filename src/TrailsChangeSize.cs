/*
 * While the plane's fire mode is active, each trail's lifetime drifts toward its own random target
 * and draws a new target on arrival, so the trails keep changing length.
 */
using UnityEngine;

public class TrailsChangeSize : MonoBehaviour
{
	public TrailRenderer[] trailsArray;
	float[] sizeTargetsArray;
	int[] directionArray;
	float minSize = 0.07f;
	float maxSize = 0.20f;
	float growValue = 0.05f;

	void Start ()
	{
		sizeTargetsArray = new float[trailsArray.Length];

		directionArray = new int[trailsArray.Length];

		for (int i = 0; i < trailsArray.Length; i++) 
		{
			GenerateNewTarget(i);
		}
	}
	
	void Update ()
	{
		if(!PaperplaneController.instance.fireModeIsActive)
		{
			return;
		}

		for (int i = 0; i < trailsArray.Length; i++) 
		{
			// Time changes by 0.05 per second, so going from 0.10 to a target of 0.15 takes one
			// second before a new target is drawn.
			if(directionArray[i] > 0)
			{
				if(trailsArray[i].time < sizeTargetsArray[i])
				{
					trailsArray[i].time += growValue * Time.deltaTime;
				}
				else
				{
					GenerateNewTarget(i);
				}
			}
			else
			{
				if(trailsArray[i].time > sizeTargetsArray[i])
				{
					trailsArray[i].time -= growValue * Time.deltaTime;
				}
				else
				{
					GenerateNewTarget(i);
				}
			}
		}
	}

	void GenerateNewTarget(int targetNum)
	{
		// The direction is fixed when the target is drawn, from which side of the current time the
		// target lies.
		sizeTargetsArray[targetNum] = Random.Range(minSize, maxSize);

		if(sizeTargetsArray[targetNum] > trailsArray[targetNum].time)
		{
			directionArray[targetNum] = +1;
		}
		else
		{
			directionArray[targetNum] = -1;
		}
	}
}
