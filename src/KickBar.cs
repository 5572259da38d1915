/*
 * Moves a UI pointer back and forth along a bar with iTween, and fades the bar out. StartMovement
 * centres the pointer and tweens its anchored x to the right edge in half the movement time. Each
 * finished tween flips direction and starts a full sweep between -350 and 350, so the motion
 * repeats until StopMovement or StartFading stops the object's tweens. Each tween step writes the
 * value to currentAngle and the pointer.
 */
using UnityEngine;


public class KickBar : MonoBehaviour
{
    public RectTransform pointer;
    [HideInInspector]
    public float currentAngle;
    public UnityEngine.UI.Image barImage;
    public UnityEngine.UI.Image barImagePointer;

    private bool arrowMovesRight = true;
    private float minArrowRotation = -350f; //-350
    private float maxArrowRotation = 350f; //350
    private float movementTime = 1f;
    private Color fadeColor = Color.white;

    void Start()
    {

    }

    public void StartMovement()
    {    	
        // Puts the pointer at 0 so it matches the tween's starting value and does not jump.
        SetPointerX (0f);

    	arrowMovesRight = true;

		iTween.ValueTo (gameObject, iTween.Hash 
		("from", 0, 
         "to", maxArrowRotation,
         "time", movementTime / 2,
         "onupdatetarget", gameObject,
         "onupdate", "ArrowUpdateListener",
         "oncomplete", "ArrowMovementCompleteListener",
         "easetype", iTween.EaseType.easeInOutSine));
    }

    public void StopMovement()
    {
		iTween.Stop (gameObject);
    }

    public void StartFading()
    {	   
        // Stops the movement chain first, because the movement tween's oncomplete would otherwise
        // keep starting new sweeps.
        iTween.Stop (gameObject); 
		iTween.ValueTo (gameObject, iTween.Hash 
		("from", 1, 
         "to", 0,
         "time", 0.5f,
         "onupdatetarget", gameObject,
         "onupdate", "FadeUpdateListener",
		 "easetype", iTween.EaseType.easeInOutSine));
    }

    void ArrowMovementCompleteListener()
    {
		// Direction is flipped before the branch: after the first half-sweep ends at 350, the flag
		// becomes false, so the next tween runs from 350 to -350.
		arrowMovesRight = !arrowMovesRight;
		if(arrowMovesRight)
		{
			iTween.ValueTo (gameObject, iTween.Hash 
			("from", minArrowRotation, 
			         "to", maxArrowRotation,
			         "time", movementTime,
			         "onupdatetarget", gameObject,
			         "onupdate", "ArrowUpdateListener",
			         "oncomplete", "ArrowMovementCompleteListener",
					"easetype", iTween.EaseType.easeInOutSine));
		}
		else
		{
			iTween.ValueTo (gameObject, iTween.Hash 
			("from", maxArrowRotation, 
			         "to", minArrowRotation,
			         "time", movementTime,
			         "onupdatetarget", gameObject,
			         "onupdate", "ArrowUpdateListener",
			         "oncomplete", "ArrowMovementCompleteListener",
					"easetype", iTween.EaseType.easeInOutSine));
		}
    }

    void ArrowUpdateListener(float newValue)
    {
    	currentAngle = newValue;
    	SetPointerX (currentAngle);
	}

    void SetPointerX(float newX)
    {
    	Vector2 pos = new Vector2 (newX, pointer.anchoredPosition.y);
    	pointer.anchoredPosition = pos;
    }

    void FadeUpdateListener(float newVal)
    {
        // fadeColor stays white, so only alpha changes, and both images share it.
        fadeColor.a = newVal;
        barImage.color = fadeColor;
        barImagePointer.color = fadeColor;
    }

    public void ResetAlpha()
    {
        fadeColor.a = 1;
        barImage.color = fadeColor;
        barImagePointer.color = fadeColor;
    }
}
