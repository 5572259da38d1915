/*
 * Sets the CanvasScaler reference resolution once at Start from the display's aspect ratio. The
 * ratio is sorted into one of the enum cases by truncating width/height times 100. Only the
 * tallest portrait case also moves three UI panels. A ratio that matches no case leaves the scaler
 * as it was.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// NONE is 0, so the field's default below means no match.
/// </summary>
public enum ResolutionType {NONE = 0, RT_X_V, RT_9_16, RT_3_4, RT_2_3, RT_16_9, RT_4_3, RT_3_2, RT_X}

public class CanvasScalerSetter : MonoBehaviour
{
	private CanvasScaler canvasScaler;
	private ResolutionType resolutionType = 0;

	private Vector2 currentResolution = new Vector2(0, 0);

	public RectTransform topPanelRectTransform;
    public RectTransform upgradesPanelRectTransform;
    public RectTransform kickBarPanelRectTransform;

	void Awake()
	{
		canvasScaler = GetComponent<CanvasScaler> ();
	}

	void Start () 
	{
		// Screen.currentResolution is the display's current mode.
		int w = Screen.currentResolution.width;
		int h = Screen.currentResolution.height;
		
		resolutionType = GetRT (w, h);

        switch (resolutionType)
        {
            case ResolutionType.RT_X_V:
                // This case also moves the panels. The top panel gets an absolute y of -340, while
                // the other two are raised by 15 from wherever they sit. Start runs once, so the
                // shift is not repeated.
                currentResolution = new Vector2(1125, 2436);

                Vector3 newPos = topPanelRectTransform.anchoredPosition3D;
                newPos.y = -340;
                topPanelRectTransform.anchoredPosition3D = newPos;
                
                newPos = upgradesPanelRectTransform.anchoredPosition3D;
                newPos.y += 15;
                upgradesPanelRectTransform.anchoredPosition3D = newPos;

                newPos = kickBarPanelRectTransform.anchoredPosition3D;
                newPos.y += 15;
                kickBarPanelRectTransform.anchoredPosition3D = newPos;
                break;
            case ResolutionType.RT_9_16:
                currentResolution = new Vector2(1080, 1920);
                break;
			case ResolutionType.RT_3_4:
                currentResolution = new Vector2(1440, 1920);
                break;
            case ResolutionType.RT_2_3:
                currentResolution = new Vector2(1280, 1920);
                break;
            case ResolutionType.RT_16_9:
                currentResolution = new Vector2(1920, 1080);
                break;
            case ResolutionType.RT_4_3:
                currentResolution = new Vector2(1920, 1440);
                break;
            case ResolutionType.RT_3_2:
                currentResolution = new Vector2(1920, 1280);
                break;
            case ResolutionType.RT_X:
                currentResolution = new Vector2(2436, 1125);
                break;
		}

		// For NONE the vector is still zero, so the scaler keeps its own setting.
		if (currentResolution != Vector2.zero)
		{
			canvasScaler.referenceResolution = currentResolution;
		}
	}
	
	/// <summary>
	/// The ratio is multiplied by 100 and truncated, not rounded. 1080x1920 gives 0.5625, so 56 and
	/// RT_9_16. 1125x2436 gives 0.4618, so 46. 2436x1125 gives 2.165, so 216. 1920x1080 gives
	/// 1.777, so 177. Ratios that land between listed values, such as 0.6 giving 60, fall through
	/// to NONE.
	/// </summary>
	private ResolutionType GetRT (float w, float h)
	{
		float tempResolutionValue = w / h;

        switch ((int)(tempResolutionValue*100))
        {
            case 46: return ResolutionType.RT_X_V; // 0,458
            case 56: return ResolutionType.RT_9_16; // 0,56
            case 75: return ResolutionType.RT_3_4; // 0,75
            case 66: return ResolutionType.RT_2_3; // 0.666
            case 177: return ResolutionType.RT_16_9; // 1,777
            case 133: return ResolutionType.RT_4_3; // 1,333
            case 150: return ResolutionType.RT_3_2; // 1,5
            case 216: return ResolutionType.RT_X; // 2,16
        }

        return ResolutionType.NONE;
	}
}
