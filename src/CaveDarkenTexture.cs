/*
 * Drives a darkening overlay for a cave. Awake makes it fully transparent. StartWorking makes it
 * opaque, turns fog on and starts a fixed-step loop that keeps the overlay distanceX ahead of the
 * camera. Once the overlay passes ModulesController.endOfCaveX it stops following and fades as the
 * plane closes in. Reset clears the flags so a later StartWorking call is accepted.
 */
using UnityEngine;
using System.Collections;

public class CaveDarkenTexture : MonoBehaviour
{
    public static CaveDarkenTexture instance;

	private MeshRenderer darkMeshRenderer;
	private Color darkColor;
	private Vector3 tempPosition;

	private bool endOfCaveReached = false;
	private bool isStartedWorking = false;

    private float distanceX = 905;
    private float roundPositionX = 0;

	void Awake()
	{
        if (instance == null)
        {
            instance = this;
        }

        darkMeshRenderer = gameObject.GetComponent<MeshRenderer> ();
		darkColor = darkMeshRenderer.material.color;
		darkColor.a =  0;
		darkMeshRenderer.material.color = darkColor;
	}

	void Start () 
	{
	}
	
	public void StartWorking(float posX)
	{
		// Repeat calls are ignored until Reset.
		if (isStartedWorking)
			return;

		isStartedWorking = true;
		// The overlay is first placed at posX+280, and later following never puts it left of
		// posX+50.
		roundPositionX = posX + 50;
		print ("<color='red'>CAVEDARKTEXTURE StartWorking()</color> " + posX);

		tempPosition = transform.position;
		tempPosition.x = posX + 280;
		transform.position = tempPosition;

		StartCoroutine (CheckPlaneAndCave ());
		
		endOfCaveReached = false;

		darkColor.a = 1;
		darkMeshRenderer.material.color = darkColor;

		GameController.instance.SetFog (true);
	}
	
	private IEnumerator CheckPlaneAndCave()
	{
		int tempCounter = 0;
		
		// Runs at most 100000 fixed steps. Passing the cave end adds 100000 to the counter, which
		// ends the loop on the next check.
		while (tempCounter < 100000)
		{
			yield return new WaitForFixedUpdate ();
			tempCounter++;

			if (endOfCaveReached)
            {
                // Alpha is the overlay-to-plane gap over distanceX. A gap of 452.5 gives 0.5, and
                // the value falls to 0 as the plane reaches the overlay.
                darkColor.a = (transform.position.x - PaperplaneController.instance.transform.position.x) / distanceX;
				darkMeshRenderer.material.color = darkColor;
				
				if (ModulesController.instance.endOfCaveX > 0)
				{
					if (PaperplaneController.instance.transform.position.x > ModulesController.instance.endOfCaveX)
					{
						tempCounter = tempCounter + 100000;
					}
				}
			}
			else
			{
				tempPosition = transform.position;
                tempPosition.x = GameController.instance.mainCamera.transform.position.x + distanceX;
                if(tempPosition.x < roundPositionX)
                {
                    tempPosition.x = roundPositionX;
                }
				transform.position = tempPosition;
				
				// An endOfCaveX of 0 or less counts as not yet known, so neither end test can
				// fire.
				if (ModulesController.instance.endOfCaveX > 0)
				{
					if (transform.position.x > ModulesController.instance.endOfCaveX)
					{
						endOfCaveReached = true;
					}
				}
            }
		}
	}

    public void Reset()
    {
        endOfCaveReached = false;
        isStartedWorking = false;
    }
}
