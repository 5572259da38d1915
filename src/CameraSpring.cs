/*
 * Moves the main camera toward a point offset from the paper plane. Fire mode and normal mode each
 * have their own per-call update. StartSpring resets the shared state and starts a coroutine that
 * samples the camera-to-destination distance every half second and raises cameraOffsetPassedPeak
 * once that distance starts shrinking. In fire mode the peak flag switches the easing method, and
 * when the distance falls to 1 or less the camera is parented to the plane. StopFollow undoes the
 * parenting and stops the sampler.
 */
using UnityEngine;
using System.Collections;

public class CameraSpring: MonoBehaviour
{
    public static CameraSpring instance;
    public Camera mainCamera;
    public PaperplaneController paperPlaneController;

    /// <summary>
    /// Set only by CheckIfPeakPassed and cleared by StartSpring.
    /// </summary>
    [System.NonSerialized] public bool cameraOffsetPassedPeak = false;
    [System.NonSerialized] public Vector3 cameraFolowOffsetPosition;
    [System.NonSerialized] public Vector3 cameraFolowOffsetRotation;
    public float cameraOffsetTraversedDistance = 0;
    private float cameraFlyDeflexion = 0;
    [System.NonSerialized] public bool cameraIsChildOfPlane = false;

    private Vector3 distanceFromCameraToDestinationPoint;
    private Vector3 lastRelativeCameraPos = new Vector3();
    private float lastOffsetValue = 0;
    private int checkedDifferenceNumTimes = 0;
    private Coroutine peakPassedCo;
    /// <summary>
    /// Written by DistanceCoefficientUpdateLi, but every fire-mode update overwrites it from
    /// fireModeSpringCurve.
    /// </summary>
    float distanceCoefficient = 0;
    private bool normalModeFollowingStarted = false;
    private float planeTraversedDistance = 0;
    private float firemodeTransitionTime;
    public AnimationCurve fireModeSpringCurve;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void StartSpring()
    {
        cameraFlyDeflexion = 0.5f;
        peakPassedCo = StartCoroutine(CheckIfPeakPassed());
        normalModeFollowingStarted = false;
        cameraOffsetPassedPeak = false;
        checkedDifferenceNumTimes = 0;
        lastOffsetValue = 0;
        distanceCoefficient = 0;
        planeTraversedDistance = 0;
        firemodeTransitionTime = 0;
        distanceCoefficient = 0;
        // Seeds the plane-to-camera offset that the after-peak easing starts from.
        lastRelativeCameraPos = PaperplaneController.instance.transform.position - mainCamera.transform.position;
    }
    
    public void DistanceCoefficientUpdateLi(float newVal)
    {
        distanceCoefficient = newVal;
    }
    
    /// <summary>
    /// Samples come at 0.5, 1.0, 1.5 s and so on. The first two only record a baseline, so the test
    /// starts at the third sample. The first negative difference from then on sets the flag and
    /// ends this coroutine.
    /// </summary>
    IEnumerator CheckIfPeakPassed()
    {
        while(true)
        {
            yield return new WaitForSeconds (0.5f);

            checkedDifferenceNumTimes++;

            float offsetDifference = distanceFromCameraToDestinationPoint.magnitude - lastOffsetValue;
            lastOffsetValue = distanceFromCameraToDestinationPoint.magnitude;

            if (checkedDifferenceNumTimes > 2)
            {
                if (offsetDifference < 0)
                {
                    cameraOffsetPassedPeak = true;

                    if(peakPassedCo != null)
                    {   
                        StopCoroutine(peakPassedCo);
                    }
                }
            }
        }
    }

    public void UpdateCameraPositionFireMode()
    {
        cameraOffsetTraversedDistance += distanceFromCameraToDestinationPoint.magnitude;
        
        firemodeTransitionTime += Time.deltaTime;

        // Vector3.Lerp clamps its t to 0..1, so any curve value of 0.5 or more puts the camera on
        // the destination in that call.
        distanceCoefficient = fireModeSpringCurve.Evaluate(firemodeTransitionTime)*2;

        // The camera keeps easing while it is more than 1 unit off or the peak has not been seen.
        // After that it gets one last ease and is parented to the plane, and from then on it rides
        // along as a child.
        if (distanceFromCameraToDestinationPoint.magnitude > 1f || !cameraOffsetPassedPeak)
        {
            if(cameraIsChildOfPlane)
            {
            }
            else
            {              
                LerpCameraPositionFireMode();
            }
        }
        else  // если расстояние стало 1 и меньше
        {
            if (!cameraIsChildOfPlane)
            {
                LerpCameraPositionFireMode();

                mainCamera.transform.SetParent(paperPlaneController.transform);
                cameraIsChildOfPlane = true;
            }
        }

        // Each call closes 2*deltaTime of the angle gap, about 1/30 at 60 fps.
        mainCamera.transform.rotation = Quaternion.Lerp (mainCamera.transform.rotation, HandController.instance.positionPoint_2.rotation, 2f * Time.deltaTime);
    }

    private void LerpCameraPositionFireMode(bool inFireMode = false)
    {
        Vector3 destinationPoint = PaperplaneController.instance.transform.position - GameController.instance.initCameraPositionOffset;

        Vector3 tempVector = Vector3.zero;
        if (cameraOffsetPassedPeak)
        {                       
            // This is where the camera would be if it kept its last offset from the plane, so
            // after the peak the easing starts from a point that moves with the plane.
            Vector3 relativeTarget = PaperplaneController.instance.transform.position - lastRelativeCameraPos;
            tempVector = iTween.Vector3Update (relativeTarget, destinationPoint, distanceCoefficient*0.72f);
        }
        else
        {
            tempVector = Vector3.Lerp(mainCamera.transform.position, destinationPoint, distanceCoefficient);
        }

        // Z is snapped to the destination, so only x and y are eased.
        tempVector.z = destinationPoint.z;
        mainCamera.transform.position = tempVector;

        lastRelativeCameraPos = PaperplaneController.instance.transform.position - mainCamera.transform.position;
        // This vector is what the peak sampler and the 1-unit test read.
        distanceFromCameraToDestinationPoint = mainCamera.transform.position - destinationPoint;
    }
    
    private void LerpCameraPositionNormalMode()
    {
		Vector3 destinationPoint = PaperplaneController.instance.transform.position - GameController.instance.initCameraPositionOffset_2;
        // Used as the Lerp rate times deltaTime. At 60 fps that is about 1.67, clamped to 1, so
        // the step lands on the destination. Only above 100 fps is the step partial.
        cameraFlyDeflexion = 100;
		Vector3 distanceVector = destinationPoint - mainCamera.transform.position;
		
		Vector3 tempTarget = Vector3.Lerp (mainCamera.transform.position, destinationPoint, cameraFlyDeflexion * Time.deltaTime);

        planeTraversedDistance += Vector3.Magnitude(tempTarget - mainCamera.transform.position);
        // The camera holds still while it is more than 2 units off and the summed step lengths are
        // under 1. With t at 0.2 and a 3-unit gap, the first call adds 0.6 and returns, and the
        // second reaches about 1.2 and following begins. The flag then keeps following on for
        // good.
        if (distanceVector.magnitude > 2f && normalModeFollowingStarted == false && planeTraversedDistance < 1f)
            return;
        normalModeFollowingStarted = true;
        tempTarget.z = destinationPoint.z; 
		mainCamera.transform.position = tempTarget;
		
		// Closes 1/20 of the angle gap per call, the short way round, regardless of deltaTime.
		mainCamera.transform.rotation = Quaternion.Lerp (mainCamera.transform.rotation, HandController.instance.positionPoint_3.rotation, 1f/20);

        distanceFromCameraToDestinationPoint = mainCamera.transform.position - destinationPoint;
        }

    public void StopFollow()
    {
        // Detaching first lets the next follow start from a free camera. StartSpring starts a
        // fresh sampler.
        mainCamera.transform.SetParent(null);
        cameraIsChildOfPlane = false;

        if (peakPassedCo != null)
        {
            StopCoroutine(peakPassedCo);
        }
    }

    public void UpdateCameraPositionNormalMode()
    {
        LerpCameraPositionNormalMode(); //плавно самолетом к выбранной точке
    }
}
