/*
 * Flies a plane object by moving its transform directly rather than through physics forces.
 * StartFlying sets a forward speed from a launch power and an upgrade value. Each Update while
 * isFlying then adds sideways turning, drag, a falling offset and a decaying climb boost, limited
 * by bands of height above ground. A downward raycast every sixth scan call measures that height
 * and counts ground pieces flown past. SetFireMode adds a timed mode with faster climb, slow
 * motion, camera widening and special trails, then eases back down. Trigger contacts add coins,
 * barrel rolls and a carpet model, and the first collision during GAME switches to GAME_OVER and
 * calls GameController.GameOver 1.5 s later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PaperplaneController : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake only, so if a second controller exists this still points at the first
    /// one.
    /// </summary>
    public static PaperplaneController instance;

    public Camera mainCamera;
    /// <summary>
    /// Written by ScanGround as the hit ground parent's z Euler angle plus 360, so a parent at 10
    /// degrees gives 370; ResetBall sets 270.
    /// </summary>
    [System.NonSerialized]
    public float groundAngle;
    /// <summary>
    /// Height above the last GROUND hit; it changes only on frames when ScanGround actually casts,
    /// and Update picks its height band from it. ResetBall sets it to 0, so Update uses the lowest
    /// band until the first scan.
    /// </summary>
    float distanceToGround;
    /// <summary>
    /// Running minimum over all raycast hits, starting from 500, so a value of 500 means nothing
    /// was hit closer than that.
    /// </summary>
    float distanceToCollider;
    /// <summary>
    /// The parents of the two most recent distinct ground pieces under the plane, kept so that
    /// flying back over the previous piece is not counted again.
    /// </summary>
    Transform lastFlyModule;
    Transform preLastFlyModule;

    public Transform planeModel;
    public GameObject[] modelsArray;
    public MeshCollider carpetCollider;

    /// <summary>
    /// Incremented each time a new ground piece appears below the plane, and cleared by ResetBall.
    /// </summary>
    [System.NonSerialized]
    public int currentFlyModuleNum;

    private float flySpeed = 1f;
    /// <summary>
    /// Grows with Turn swipes; Update uses it as the sideways z speed and, times 0.55, as the
    /// model's x tilt.
    /// </summary>
    [System.NonSerialized]
    public float rotationValue;
    /// <summary>
    /// Update zeroes this at the end of every frame, so the value applied to the model is only the
    /// fire-mode increment added in that same frame.
    /// </summary>
    float rotationZ;

    Rigidbody rigid;
    /// <summary>
    /// x is forward speed and z is sideways speed, both in units per second; Update multiplies them
    /// by deltaTime before moving.
    /// </summary>
    Vector3 movementVector = new Vector3();
    float gravityFactor = 0.5f;
    /// <summary>
    /// Rebuilt every frame as a displacement already multiplied by deltaTime and subtracted from
    /// position; a positive y pulls the plane down and a negative y lifts it.
    /// </summary>
    Vector3 gravityVector = new Vector3();
    
    Vector3 planeRotationVector = new Vector3();
    
    [System.NonSerialized]
    public bool isFlying;
    [System.NonSerialized]
    public bool collisionOccured;

    /// <summary>
    /// Climb boost, with 5 as the neutral value: anything above 5 lifts the plane by (boost - 5)
    /// per second. StartFlying sets 38 or 58, and fire triggers add 55.
    /// </summary>
    float rotationZFlyOffset = 5.0f;

    public GameObject[] trailsArrayGliderSimple;
    public GameObject[] trailsArrayPaperplaneSimple;
    /// <summary>
    /// The base TrailRenderer.time of each paperplane trail, captured in Start; SetTrailsTime
    /// multiplies these values and never overwrites them.
    /// </summary>
    float[] trailsLengthsArray;
    public GameObject[] trailsArrayCarpet;

    public GameObject[] FireTrailsArrayGlider;
    public GameObject[] FireTrailsArrayPaperplane;
    [System.NonSerialized]
    public bool fireModeIsActive;

    public ParticleSystem fireParticles;

    public GameObject windParticles;
    public GameObject circleParticles;
    public GameObject linesParticles;
    public GameObject trianglesParticles;
    /// <summary>
    /// Unity module handles: assigning their x, y and z in SetParticlesDirection changes the live
    /// particle systems.
    /// </summary>
    ParticleSystem.VelocityOverLifetimeModule circlesParticlesVelocity;
    ParticleSystem.VelocityOverLifetimeModule linesParticlesVelocity;
    ParticleSystem.VelocityOverLifetimeModule windParticlesVelocity;

    public float linesVelocityX = 1.0f;

    float cameraFlyDeflexion;
    /// <summary>
    /// True from StartFlying until a collision or LevelComplete, and gates the per-frame
    /// CameraSpring updates.
    /// </summary>
    bool cameraIsFollowing;

    public TrailRenderer[] trailsChangeSizeArray;
    public ParticleSystem firemodeSparksParticles;
    /// <summary>
    /// True for 0.7 s after SetFireMode; during that time Update widens the field of view by 70.5
    /// degrees per second and drifts the camera.
    /// </summary>
    bool cameraFieldOfViewIsChanging;
    /// <summary>
    /// While true, barrelRotationValue (tweened from 0 to -360 per turn) is added to the model's x
    /// rotation; BarrelRotationComplete clears it.
    /// </summary>
    bool planeMakingBarrel;
    float barrelRotationValue;
    /// <summary>
    /// Held so that a collision or LevelComplete can cancel the fire-mode timer before it restores
    /// normal mode and starts the descent.
    /// </summary>
    Coroutine RemoveFiremodeCo;

    public GameObject closeTextObject;
    public GameObject spiralTrail;

    /// <summary>
    /// Latches once normal-mode flight reaches normalModeHeight above ground. After that the launch
    /// boost is dropped and later boosts lift at a quarter rate, and only below 38.
    /// </summary>
    bool maximalHeightInNormalModeAchieved;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        // Cached here because StartFlying and StopMovement switch isKinematic on it.
        rigid = GetComponent<Rigidbody>();
    }

    Vector3 positionBeforeWallCollision = new Vector3();
    Vector3 positionBeforeWallCollision_2 = new Vector3();

    /// <summary>
    /// Hides every trail, particle effect, the carpet model and the ocean shadow, so each run
    /// starts from the plain plane model.
    /// </summary>
    void Start()
    {
        ShowTrails(false);
        ShowFIRETrails(false);

        circlesParticlesVelocity = circleParticles.GetComponent<ParticleSystem>().velocityOverLifetime;
        windParticlesVelocity = windParticles.GetComponent<ParticleSystem>().velocityOverLifetime;
        linesParticlesVelocity = linesParticles.GetComponent<ParticleSystem>().velocityOverLifetime;


        firemodeSparksParticles.gameObject.SetActive(false);
        spiralTrail.SetActive(false);
        quickLightMilestone.SetActive(false);

        modelsArray[1].SetActive(false);
        trailsCarpet.SetActive(false);

        shadowOceanTransform.gameObject.SetActive(false);

        tutorialText.gameObject.SetActive(false);

        // The array is sized from the paperplane trails; SetTrailsTime also indexes it for carpet
        // trails by position.
        trailsLengthsArray = new float[trailsArrayPaperplaneSimple.Length];
        for (int i = 0; i < trailsArrayPaperplaneSimple.Length; i++)
        {
            trailsLengthsArray[i] = trailsArrayPaperplaneSimple[i].GetComponent<TrailRenderer>().time;
        }
    }

    /// <summary>
    /// Normal-mode climb stops at this ground distance, and the fire-mode descent tweens world y to
    /// this same value.
    /// </summary>
    float normalModeHeight = 13f;

    void Update()
    {
        // This block sits before the isFlying check, so the field-of-view widening also runs while
        // the plane is not flying.
        if (cameraFieldOfViewIsChanging)
        {
            Vector3 camDriftVector = new Vector3(15.5f, -1.5f, 0);
            mainCamera.transform.position += camDriftVector * Time.deltaTime;
            mainCamera.fieldOfView += 70.5f * Time.deltaTime;
        }
        
        if (!isFlying) return;

        // The same clamp runs in FixedUpdate and LateUpdate, so it holds after rigidbody steps and
        // tweens as well as after this Update.
        LimitZaxisPosition();

        // Each Euler angle is pulled 0.25 degrees per frame toward 0, so tilts left by tweens or
        // collisions settle back over time.
        Vector3 objectEuler = transform.eulerAngles;
        objectEuler.x = FixRotation(objectEuler.x);
        objectEuler.y = FixRotation(objectEuler.y);
        objectEuler.z = FixRotation(objectEuler.z);

        // The camera is detached while the rotation is assigned and then reattached keeping its
        // world pose, so the correction does not swing it.
        if (CameraSpring.instance.cameraIsChildOfPlane)
        {
            mainCamera.transform.SetParent(null);
        }

        transform.eulerAngles = objectEuler;

        if (CameraSpring.instance.cameraIsChildOfPlane)
        {
            mainCamera.transform.SetParent(transform);
        }

        movementVector.z = rotationValue;

        // Exponential decay of 1.7 per second toward 5: at 60 fps a boost of 38 loses about 38 *
        // 0.0167 * 1.7 = 1.08 in one frame, and it never drops below 5.
        if (rotationZFlyOffset > 5.0f)
        {
            rotationZFlyOffset -= rotationZFlyOffset * Time.deltaTime * 1.7f;
            if (rotationZFlyOffset < 5.0f)
            {
                rotationZFlyOffset = 5.0f;
            }
        }

        if (fireModeIsActive)
        {
            rotationZ += rotationZFlyOffset * 0.35f;
        }

        if (planeMakingBarrel)
        {
            planeRotationVector.x = rotationValue * 0.55f + barrelRotationValue;
        }
        else
        {
            planeRotationVector.x = rotationValue * 0.55f;
        }

        planeRotationVector.z = rotationZ;
        planeModel.localRotation = Quaternion.Euler(planeRotationVector);

        Vector3 priorPosition = transform.position;

        // Fire mode skips drag and the height latch, so the whole boost lifts: with boost 58 the
        // net rise is (58 - 5) - 0.5 = 52.5 per second.
        if (fireModeIsActive)
        {
            gravityVector.y = gravityFactor * Time.deltaTime;
            gravityVector.y -= (rotationZFlyOffset - 5.0f) * Time.deltaTime;
        }
        else
        {
            Vector3 normalizedMovementVector = movementVector.normalized;
            // Drag removes parameter_2 units per second along the direction of motion, slowing
            // forward and sideways speed together.
            movementVector -= normalizedMovementVector * Time.deltaTime * Upgrades.instance.parameter_2;

            gravityVector.y = gravityFactor * Time.deltaTime;

            if (distanceToGround < normalModeHeight && !maximalHeightInNormalModeAchieved)
            {
                gravityVector.y -= (rotationZFlyOffset - 5.0f) * Time.deltaTime;
            }
            else
            {
                // The first time the height is reached, the launch boost is cut to 5 so it cannot
                // carry the plane higher.
                if (!maximalHeightInNormalModeAchieved)
                {
                    rotationZFlyOffset = 5.0f;
                }

                maximalHeightInNormalModeAchieved = true;

                if (rotationZFlyOffset > 5.0f)
                {
                    rotationZFlyOffset -= Time.deltaTime * 1.7f;
                }

                if (distanceToGround < 38.0f)
                {
                    gravityVector.y -= (rotationZFlyOffset - 5.0f) * Time.deltaTime * 0.25f;
                }
            }

            // Below a forward speed of 150, an extra fall is added of 0.5 * (150 - x) * 0.1 per
            // second; for example, x = 100 adds 2.5 per second.
            if (movementVector.x < 150.0f)
            {
                float gainY = gravityFactor * (150.0f - movementVector.x);
                gravityVector.y += gainY * Time.deltaTime * 0.1f;
                rotationZ = (movementVector.x - 150.0f) * 0.1f;
            }
            else
            {
                rotationZ = 0.0f;
            }

            // Normal-mode gravity is scaled by (parameter_2 + 1) / 10; for example, parameter_2 =
            // 4 halves it.
            gravityVector *= ((Upgrades.instance.parameter_2 + 1.0f) / 10.0f);
        }

        rotationZ = 0;

        // Above 38, lift from gravityVector is ignored and the plane sinks at a fixed 0.5 per
        // second. From 35 to 38, vertical speed is divided by 3. At or below 35, gravity and
        // movement apply in full.
        if (distanceToGround > 38.0f)
        {
            if (gravityVector.y > 0)
            {
                transform.position -= gravityVector;
            }

            Vector3 heightVector = movementVector;
            heightVector.y = -0.5f;

            transform.position += heightVector * Time.deltaTime;
        }
        else if (distanceToGround > 35.0f)
        {
            if (gravityVector.y > 0)
            {
                transform.position -= gravityVector;
            }

            Vector3 heightVector = movementVector;
            heightVector.y /= 3f;

            transform.position += heightVector * Time.deltaTime;
        }
        else
        {
            transform.position -= gravityVector;

            transform.position += movementVector * Time.deltaTime;
        }

        // The previous position minus the new one points against the motion, and it is multiplied
        // by deltaTime again before SetParticlesDirection scales it.
        SetParticlesDirection((priorPosition - transform.position) * Time.deltaTime);

        // Runs after the move, so the ground distance it records belongs to the new position.
        ScanGround();

        if (cameraIsFollowing)
        {
            if (fireModeIsActive)
            {
                CameraSpring.instance.UpdateCameraPositionFireMode();
            }
            else
            {
                CameraSpring.instance.UpdateCameraPositionNormalMode();
            }
        }
    }

    private void FixedUpdate()
    {
        LimitZaxisPosition();
    }

    private void LateUpdate()
    {
        LimitZaxisPosition();
    }

    /// <summary>
    /// Maps angles above 180 into the negative range, then steps them 0.25 toward 0 without
    /// crossing it. For example, 350 becomes -10 and then -9.75, while 359.9 becomes -0.1 and then
    /// 0.
    /// </summary>
    float FixRotation(float targetFloat)
    {
        if (targetFloat > 180)
        {
            targetFloat -= 360;
        }

        float speed = 0.25f;
        if (targetFloat > 0)
        {
            targetFloat -= speed;
            if (targetFloat < 0)
            {
                return 0;
            }
        }
        else if (targetFloat < 0)
        {
            targetFloat += speed;
            if (targetFloat > 0)
            {
                return 0;
            }
        }
        return targetFloat;
    }

    /// <summary>
    /// The upper z bound of 75 is enforced only while sideways speed is positive, so the plane can
    /// turn back freely; the lower bound of -90 is always enforced.
    /// </summary>
    void LimitZaxisPosition()
    {
        if (transform.position.z > 75 && movementVector.z > 0)
        {
            Vector3 aux = transform.position;
            aux.z = 75;
            transform.position = aux;
        }

        if (transform.position.z < -90)
        {
            Vector3 aux = transform.position;
            aux.z = -90;
            transform.position = aux;
        }
    }

    int scanGroundCounter;

    public void ScanGround()
    {
        scanGroundCounter++;
        // Scans the ground only every sixth frame and only while the state is GAME;
        // otherwise it returns early.
        if (scanGroundCounter > 5 && GameController.gameStatesEnum == GameStatesEnum.GAME)
        {
            scanGroundCounter = 0;
        }
        else
        {
            return;
        }

        RaycastHit[] hits;

        Vector3 rayDirection = new Vector3();

        // A direction of 270 degrees gives approximately (0, -1, 0), so the ray points straight
        // down for 1750 units.
        float angle = 270.0f;

        rayDirection.x = Mathf.Cos(angle * Mathf.Deg2Rad);
        rayDirection.y = Mathf.Sin(angle * Mathf.Deg2Rad);

        float rayLen = 1750;

        // The hits from RaycastAll come in no guaranteed order, so when several GROUND colliders
        // are hit, the last one in the array sets the values.
        hits = Physics.RaycastAll(transform.position, rayDirection, rayLen);

        Debug.DrawRay(transform.position, rayDirection * rayLen, Color.yellow);

        float minDistance = 500.0f;

        string hitsNames = string.Empty;

        for (int i = 0; i < hits.Length; i++)
        {
            hitsNames += " " + hits[i].collider.name;

            if (minDistance > hits[i].distance)
            {
                minDistance = hits[i].distance;
            }

            // The name must be longer than 6 characters and start with GROUND, so a collider named
            // exactly GROUND is skipped.
            if (hits[i].collider.name.Length > 6 && hits[i].collider.name.Substring(0, 6) == "GROUND")
            {
                groundAngle = hits[i].collider.transform.parent.eulerAngles.z;
                groundAngle += 360.0f;

                while (angle < 0)
                {
                    angle += 360.0f;
                }

                distanceToGround = hits[i].distance;

                GameController.instance.groundDummy.transform.position = hits[i].point;

                // Counting works like this: going from A to B counts, and going from B back to A
                // does not, because A is still preLastFlyModule. Going on from B to C counts again
                // and calls CheckModules.
                if (lastFlyModule == null)
                {
                    lastFlyModule = hits[i].collider.transform.parent;
                }
                else if (lastFlyModule != hits[i].collider.transform.parent)
                {
                    if (preLastFlyModule == null || preLastFlyModule != hits[i].collider.transform.parent)
                    {
                        preLastFlyModule = lastFlyModule;
                        lastFlyModule = hits[i].collider.transform.parent;
                        currentFlyModuleNum++;
                        ModulesController.instance.CheckModules();
                    }
                }

                if (groundAngle - angle > 10)
                {
                    angle = Mathf.Lerp(angle, groundAngle, Time.deltaTime * 5.0f);
                }
            }

            // This is assigned inside the loop, so after the last hit it holds the overall
            // minimum.
            distanceToCollider = minDistance;
        }
    }

    bool isAboveOcean;

    public Transform shadowOceanTransform;

    /// <summary>
    /// Places the shadow along a 35-degree direction scaled by dist and divided by the parent's
    /// scale. Its size shrinks linearly to zero at dist 55; for example, dist 27.5 gives 0.4, and x
    /// gets 0.32.
    /// </summary>
    void SetOceanShadow(float dist, bool really = true)
    {
        float parentScaleValue = shadowOceanTransform.parent.localScale.x;

        float angle = 35.0f;
        float angleRad = angle * Mathf.Deg2Rad;

        float cos = Mathf.Cos(angleRad);
        float sin = Mathf.Sin(angleRad);

        Vector3 auxPos = new Vector3(0.8f * dist / 45.0f, -cos - 0.12f, sin) * dist / parentScaleValue;
        shadowOceanTransform.localPosition = auxPos;

        float scaleValue = (1.0f - dist / 55f) * 0.8f;
        Debug.Log("=== scaleValue " + scaleValue);

        shadowOceanTransform.localScale = new Vector3(scaleValue * 0.8f, scaleValue, scaleValue);
    }

    /// <summary>
    /// When this runs before StartFlying, the launch gets 1.2 times the speed, a boost of 58 and
    /// fire trails. Time scale first drops to 0.2, then is tweened from 0.25 back to 1 over 0.5 s.
    /// </summary>
    public void SetFireMode()
    {
        RemoveFiremodeCo = StartCoroutine(RemoveFiremodeWait());

        fireModeIsActive = true;

        ShowTrails(false);
        firemodeSparksParticles.gameObject.SetActive(true);
        GameController.instance.SetTimeScale(0.2f);

        iTween.ValueTo(gameObject, iTween.Hash("name", "TimeFaster", "from", 0.25f, "to", 1.0f, "time", 0.5f,
            "onupdatetarget", gameObject, "onupdate", "TimeFasterUpdateLi", "easetype", iTween.EaseType.easeInQuint));
        StartCoroutine(RemoveSparksWait());

        // Update widens the view for the 0.7 s until RestoreCameraAngle eases it back to 60.
        cameraFieldOfViewIsChanging = true;

        StartCoroutine(RestoreCameraAngle());
    }

    IEnumerator RemoveFiremodeWait()
    {
        // Fire mode lasts 5 + 0.15 * parameterLevel_1 seconds; for example, level 10 gives 6.5 s.
        yield return new WaitForSeconds(5.0f + Upgrades.instance.parameterLevel_1 * 0.15f);
        Debug.Log("RemoveFiremodeWait()");

        if (RemoveFiremodeCo != null) StopCoroutine(RemoveFiremodeWait());

        // Dividing by 1.2 takes back the multiplier StartFlying applies to a fire-mode launch.
        movementVector.x /= 1.2f;

        fireModeIsActive = false;
        ShowFIRETrails(false);
        ShowTrails(true);

        StartFireModeDescend();
    }

    void StartFireModeDescend()
    {
        // The descent lasts 3 + 0.15 * level seconds, capped at 7; for example, level 30 gives
        // 7.5, which is clamped to 7.
        float descendTime = 3 + 0.15f * Upgrades.instance.parameterLevel_1;
        descendTime = descendTime > 7 ? 7 : descendTime;

        iTween.ValueTo(gameObject, iTween.Hash("name", "FireDescend", "from", transform.position.y, "to", normalModeHeight, "time", descendTime,
            "onupdatetarget", gameObject, "onupdate", "FireModeDescendLi", "easetype", iTween.EaseType.easeOutExpo));
    }

    /// <summary>
    /// Called by iTween by name; it overwrites y after Update's own vertical movement has been
    /// applied.
    /// </summary>
    public void FireModeDescendLi(float newVal)
    {
        Vector3 posVector = transform.position;
        posVector.y = newVal;
        transform.position = posVector;
    }

    public void CameraAngleLi_2(float newVal)
    {
        mainCamera.fieldOfView = newVal;
    }

    /// <summary>
    /// Waits 0.7 s, then stops the widening and eases the field of view from its current value to
    /// 60 over 0.8 s.
    /// </summary>
    IEnumerator RestoreCameraAngle()
    {
        yield return new WaitForSeconds(0.7f);

        cameraFieldOfViewIsChanging = false;

        iTween.ValueTo(this.gameObject, iTween.Hash("name", "CameraAngle_2", "from", mainCamera.fieldOfView, "to", 60f, "time", 0.8f,
           "onupdatetarget", this.gameObject, "onupdate", "CameraAngleLi_2", "easetype", iTween.EaseType.easeOutExpo));
    }

    IEnumerator RemoveSparksWait()
    {
        yield return new WaitForSeconds(0.8f);
        firemodeSparksParticles.gameObject.SetActive(false);
    }

    /// <summary>
    /// iTween callback that drives the time scale back toward 1 after the fire-mode slowdown.
    /// </summary>
    public void TimeFasterUpdateLi(float newVal)
    {
        GameController.instance.SetTimeScale(newVal);
    }

    /// <summary>
    /// Clears the collision flag and the height latch, so each launch can collide once and climb
    /// again.
    /// </summary>
    public void StartFlying(float _power)
    {
        Debug.Log("+ + + StartFlying " + _power + string.Empty);
        collisionOccured = false;

        maximalHeightInNormalModeAchieved = false;

        rigid.isKinematic = false;

        isFlying = true;

        Debug.Log("StartFlying Upgrades.instance.parameter_1= " + Upgrades.instance.parameter_1);
        // For example, power 0.8 with parameter_1 = 1.5 gives 120, which is below 150, so the
        // low-speed extra fall applies from the start.
        movementVector.x = 100f * _power * Upgrades.instance.parameter_1;

        if (fireModeIsActive)
        {
            movementVector *= 1.2f;
            ShowFIRETrails(true);
        }
        else
        {
            // A normal launch resets orientation; a fire-mode launch keeps the current one.
            transform.eulerAngles = Vector3.zero;
        }
        CameraSpring.instance.StartSpring();
        cameraIsFollowing = true;

        if (!fireModeIsActive)
        {
            rotationZFlyOffset = 38.0f;
            ShowTrails(true);
        }
        else
        {
            rotationZFlyOffset = 58.0f;
        }

        // Below upgrade level 20 the run plays slightly faster, at 1.15 times speed.
        if (Upgrades.instance.parameterLevel_1 < 20)
        {
            GameController.instance.SetTimeScale(1.15f);
        }
        else
        {
            GameController.instance.SetTimeScale(1.0f);
        }

        SetTrailsTime();

        // The hint is shown when no count is stored, and again while the stored count is below 11,
        // so it appears on at most 11 launches.
        if (PlayerPrefs.HasKey("tutorialShownNumTimes"))
        {
            tutorialShownNumTimes = PlayerPrefs.GetInt("tutorialShownNumTimes");

            if (tutorialShownNumTimes < 11)
            {
                StartTutorialFade(false);
            }
        }
        else
        {
            StartTutorialFade(false);
        }
    }
    
    int tutorialShownNumTimes = 0;

    public Text tutorialText;
    /// <summary>
    /// Kept so that StopTutorial can cancel the scheduled fade-out.
    /// </summary>
    Coroutine tutorialShowWaitCo;

    /// <summary>
    /// true fades the hint out over 2 s; false fades it in over 1 s, shows it and schedules the
    /// fade out 2.5 s later. Each fade in increments the stored count.
    /// </summary>
    void StartTutorialFade(bool fadeOut)
    {
        if (!fadeOut)
        {
            tutorialShownNumTimes++;
            PlayerPrefs.SetInt("tutorialShownNumTimes", tutorialShownNumTimes);
        }

        // Both fades write alpha through the text's material, and both share the name fadeAlpha so
        // StopTutorial can stop whichever one is running.
        Material mat = tutorialText.material;

        if (fadeOut)
        {
            iTween.ValueTo(gameObject, iTween.Hash("name", "fadeAlpha", "from", 1f, "to", 0.0f, "time", 2.0f,
                "onupdatetarget", gameObject, "onupdate", new System.Action<object>((newVal) =>
                {
                    Color c = mat.color;
                    c.a = (float)newVal;
                    mat.SetColor("_Color", c);
                }),
                "easetype", iTween.EaseType.easeInQuint));
        }
        else
        {
            iTween.ValueTo(gameObject, iTween.Hash("name", "fadeAlpha", "from", 0f, "to", 1.0f, "time", 1.0f,
                "onupdatetarget", gameObject, "onupdate", new System.Action<object>((newVal) =>
                {
                    Color c = mat.color;
                    c.a = (float)newVal;
                    mat.SetColor("_Color", c);
                }),
                "easetype", iTween.EaseType.easeInQuint));

            tutorialText.gameObject.SetActive(true);

             tutorialShowWaitCo = StartCoroutine(TutorialShowWait());
        }
    }

    IEnumerator TutorialShowWait()
    {
        yield return new WaitForSeconds(2.5f);
        StartTutorialFade(true);
    }

    /// <summary>
    /// Hides the hint right away and cancels both a running fade and the pending fade-out.
    /// </summary>
    void StopTutorial()
    {
        tutorialText.gameObject.SetActive(false);
        iTween.StopByName("fadeAlpha");

        if (tutorialShowWaitCo != null) StopCoroutine(tutorialShowWaitCo);
    }

    /// <summary>
    /// Duration factor is 0.5 * (5 - (L1 + 0.2 * L2) * 0.08), with a floor of 0.2, then doubled.
    /// For example, L1 = 10 and L2 = 5 give 0.5 * (5 - 0.88) * 2 = 4.12.
    /// </summary>
    void SetTrailsTime()
    {
        float trailTime = 0.5f * (5.0f - (Upgrades.instance.parameterLevel_1 + Upgrades.instance.parameterLevel_2 * 0.2f) * 0.08f);

        if (trailTime < 0.2f)
        {
            trailTime = 0.2f;
        }

        trailTime *= 2.0f;

        Debug.Log("++++++++++trailTime " + trailTime + " " + carpetIsActive);

        if (!carpetIsActive)
        {
            for (int i = 0; i < trailsArrayPaperplaneSimple.Length; i++)
            {
                trailsArrayPaperplaneSimple[i].GetComponent<TrailRenderer>().time = trailTime * trailsLengthsArray[i];
            }
        }
        else
        {
            for (int i = 0; i < trailsArrayCarpet.Length; i++)
            {
                trailsArrayCarpet[i].GetComponent<TrailRenderer>().time = trailTime * trailsLengthsArray[i];
            }
        }
    }

    /// <summary>
    /// Showing clears each trail first, so stale points do not draw a streak from an old position;
    /// the four fire particle objects follow the same flag.
    /// </summary>
    void ShowFIRETrails(bool show)
    {
        for (int i = 0; i < FireTrailsArrayPaperplane.Length; i++)
        {
            FireTrailsArrayPaperplane[i].GetComponent<TrailRenderer>().enabled = show;
            if (show)
            {
                FireTrailsArrayPaperplane[i].GetComponent<TrailRenderer>().Clear();
            }
        }

        windParticles.SetActive(show);
        linesParticles.SetActive(show);
        circleParticles.SetActive(show);
        trianglesParticles.SetActive(show);
    }

    /// <summary>
    /// Does nothing while the carpet is active, so the carpet's trails are left untouched.
    /// </summary>
    void ShowTrails(bool show)
    {
        if (carpetIsActive) return;

        for (int i = 0; i < trailsArrayPaperplaneSimple.Length; i++)
        {
            trailsArrayPaperplaneSimple[i].GetComponent<TrailRenderer>().enabled = show;
            if (show)
            {
                trailsArrayPaperplaneSimple[i].GetComponent<TrailRenderer>().Clear();
            }
        }
    }

    /// <summary>
    /// Acts only in fire mode; the reversed displacement is scaled by 600 and mapped onto the wind
    /// and lines particle axes.
    /// </summary>
    void SetParticlesDirection(Vector3 flyDirection)
    {
        flyDirection *= 120;

        if (fireModeIsActive)
        {
            flyDirection *= 5;

            windParticlesVelocity.x = flyDirection.z;
            windParticlesVelocity.y = -flyDirection.y;
            windParticlesVelocity.z = -flyDirection.x * 8.0f;

            Vector3 windPosAux = windParticles.transform.localPosition;
            // The wind emitter moves forward with speed; for example, x = 150 puts it at 5.
            windPosAux.x = movementVector.x / 30;
            windParticles.transform.localPosition = windPosAux;

            linesParticlesVelocity.x = -flyDirection.z * 1.2f;
            linesParticlesVelocity.z = flyDirection.y * 2.55f;
            linesParticlesVelocity.y = flyDirection.x * 1.8f > 200 ? 200 : flyDirection.x * 1.5f;

            var auxMainModule = linesParticles.GetComponent<ParticleSystem>().main;
            auxMainModule.startRotation = flyDirection.z / -flyDirection.x * Mathf.Deg2Rad * 55.0f;
        }
    }

    /// <summary>
    /// For example, a swipe of 30 adds 9.9: that is 9.9 units per second of sideways speed and a
    /// tilt of 5.4 degrees.
    /// </summary>
    public void Turn(float swipeDeltaX)
    {
        rotationValue += swipeDeltaX * 0.33f;
    }

    /// <summary>
    /// Resets the per-run ground, turning, collision and model state; flight, speed, fire mode and
    /// time scale are left as they are.
    /// </summary>
    public void ResetBall()
    {
        currentFlyModuleNum = 0;
        groundAngle = 270.0f;
        distanceToGround = 0;

        rotationValue = 0;
        planeRotationVector.x = rotationValue;
        rotationZ = 0;
        planeRotationVector.z = rotationZ;
        planeModel.localRotation = Quaternion.Euler(planeRotationVector);

        collisionOccured = false;

        lastFlyModule = null;
        preLastFlyModule = null;

        modelsArray[0].SetActive(true);
        modelsArray[1].SetActive(false);
        trailsCarpet.SetActive(false);

        carpetIsActive = false;

        tutorialText.gameObject.SetActive(false);
    }

    void OnCollisionEnter(Collision collision)
    {
        // Collisions count only during the GAME state and only once per flight, until
        // StartFlying or ResetBall clears collisionOccured.
        if (GameController.gameStatesEnum != GameStatesEnum.GAME)
        {
            return;
        }

        if (collisionOccured)
        {
            return;
        }

        GameController.instance.SetTimeScale(1.0f);

        // Only contacts below y = 3.5 stop physics at once. A parent whose name starts with ocean
        // sinks the plane, and anything else plays the ground-hit rotation.
        if (transform.position.y < 3.5f)
        {
            StopMovement();
            if (collision.collider.transform.parent != null && collision.collider.transform.parent.name.Length > 5 &&
                collision.collider.transform.parent.name.Substring(0, 5) == "ocean")
            {
                Debug.Log("OCEAN PARENT");
                StartPlaneWaterSink();
            }
            else
            {
                Debug.Log("OnCollisionEnter NO PARENT - ");
                StartPlaneGroundHitRotation();
            }
        }

        GameObject collisionCloud = Instantiate(GameController.instance.collisionParticles);
        collisionCloud.transform.position = collision.contacts[0].point;

        // Higher contacts keep moving at half speed until GameOverWait stops them 1.5 s later.
        movementVector *= 0.5f;
        collisionOccured = true;
        cameraIsFollowing = false;
        CameraSpring.instance.StopFollow();

        StopTutorial();

        // GameOverWait switches the state to GAME_OVER immediately, so the state check also blocks
        // later collisions.
        StartCoroutine(GameOverWait());

        if (fireModeIsActive)
        {
            if (RemoveFiremodeCo != null) StopCoroutine(RemoveFiremodeCo);

            fireModeIsActive = false;
            ShowFIRETrails(false);
        }
    }
    
    /// <summary>
    /// Ends camera following and fire mode without stopping movement.
    /// </summary>
    public void LevelComplete()
    {
        cameraIsFollowing = false;
        CameraSpring.instance.StopFollow();

        StopTutorial();

        if (fireModeIsActive)
        {
            if (RemoveFiremodeCo != null) StopCoroutine(RemoveFiremodeCo);

            fireModeIsActive = false;
            ShowFIRETrails(false);
        }
    }

    public void NextLevel()
    {
        ShowTrails(false);
        ShowFIRETrails(false);

        StopMovement();
    }

    /// <summary>
    /// The carpet levels out and triggers its STOP animation. Otherwise Random.Range(0, 2) returns
    /// 0 or 1, so the tilt goes either way with equal chance.
    /// </summary>
    void StartPlaneGroundHitRotation()
    {
        if (carpetIsActive)
        {
            iTween.RotateTo(gameObject, iTween.Hash("rotation", new Vector3(0.0f, 0, 0.0f), "time", 0.1f,
                "name", "rotationGroundHit", "easeType", "easeOutSine"));

            modelsArray[1].GetComponent<Animator>().SetTrigger("STOP");
        }
        else if (Random.Range(0,2) > 0)
        {
            iTween.RotateTo(gameObject, iTween.Hash("rotation", new Vector3(-4.671f, 0, 0), "time", 0.1f,
                "name", "rotationGroundHit", "easeType", "easeOutSine"));
        }
        else
        {
            iTween.RotateTo(gameObject, iTween.Hash("rotation", new Vector3(4.671f, 0, 0), "time", 0.1f,
                "name", "rotationGroundHit2", "easeType", "easeOutSine"));
        }
    }

    void StartPlaneWaterSink()
    {
        // Drifts the plane 30 units forward and 10 units down over 5 s.
        iTween.MoveTo(gameObject, iTween.Hash("position", transform.position + new Vector3(30,-10,0), "time", 5f,
                "name", "moveSink", "easeType", "easeOutSine"));
    }

    void OnTriggerEnter(Collider other)
    {
        // The coin is parented to the plane so it travels along. Its label TextMesh sits at child
        // 0 of child 0, and that child is pushed 36 times the coin's local z; for example, 0.5
        // gives 18.
        if (other.name.Length > 16 && other.name.Substring(0, 16) == "COLLECTIBLE_coin")
        {
            other.transform.SetParent(transform);

            GameController.instance.CollectCoin(other.transform.GetChild(0).GetChild(0).GetComponent<TextMesh>());

            float posZ = other.transform.localPosition.z;

            Debug.Log("COIN COLLECT = " + posZ);

            Vector3 posVectorAux = other.transform.GetChild(0).localPosition;
            posVectorAux.z = posZ * 1.2f * 30;
            other.transform.GetChild(0).localPosition = posVectorAux;

            other.transform.GetComponent<Animator>().SetTrigger("COLLECT");

            StartCoroutine(HideCoinWait(other.transform));
        }

        // With the length check this matches only the exact name. It starts a single roll, shows
        // the spiral for 2 s, swaps to the carpet after 0.2 s and stores the lamp count.
        if (other.name.Length == 13 && other.name.Substring(0, 13) == "LAMP COLLIDER")
        {
            planeMakingBarrel = true;
            RotateBarrel();
            barrelRotationPhase = 1;
            spiralTrail.SetActive(true);
            StartCoroutine(RemoveSpiral());

            StartCoroutine(ShowCarpetHideGlider());

            poofParticles.Play();

            GameController.instance.lampCollectedTimesNum++;
            PlayerPrefs.SetInt("lampCollectedTimesNum", GameController.instance.lampCollectedTimesNum);
        }

        if (other.name.Length > 4 && other.name.Substring(0, 4) == "fire")
        {
            // For example, a boost of 5 becomes 60, which lifts 55 per second in fire mode. In
            // normal mode after the latch, it lifts only a quarter of that, and only below 38.
            rotationZFlyOffset += 55.0f;

            movementVector += new Vector3(20, 0, 0);

            planeMakingBarrel = true;
            RotateBarrel();
            barrelRotationPhase = 1;

            spiralTrail.SetActive(true);
            StartCoroutine(RemoveSpiral());
        }
    }

    /// <summary>
    /// Hides the coin 2 s later, giving its COLLECT animation time to play.
    /// </summary>
    IEnumerator HideCoinWait(Transform coinTransform)
    {
        yield return new WaitForSeconds(2.0f);
        coinTransform.gameObject.SetActive(false);
    }

    IEnumerator ShowCarpetHideGlider()
    {
        yield return new WaitForSeconds(0.2f);

        modelsArray[0].SetActive(false);
        modelsArray[1].SetActive(true);
        trailsCarpet.SetActive(true);
        // ShowTrails runs before carpetIsActive is set because it returns early once the carpet is
        // active. SetTrailsTime runs after, so it picks the carpet trails.
        ShowTrails(false);
        carpetIsActive = true;
        SetTrailsTime();

        modelsArray[1].GetComponent<Animator>().SetTrigger("FLY");
    }

    IEnumerator RemoveSpiral()
    {
        yield return new WaitForSeconds(2.0f);
        spiralTrail.SetActive(false);
    }

    /// <summary>
    /// A milestone plays a double roll: -720 degrees over 1.3 s.
    /// </summary>
    public void OnMilestoneReached()
    {
        planeMakingBarrel = true;
        barrelRotationPhase = 2;
        RotateBarrel(2);

        spiralTrail.SetActive(true);
        StartCoroutine(RemoveSpiral());

        ShowQuickLight();
    }

    public GameObject quickLightMilestone;

    /// <summary>
    /// Fades the light's alpha from 0.4 to 0 over 1.5 s, and QuickLightComplete then hides it.
    /// </summary>
    void ShowQuickLight()
    {
        quickLightMilestone.SetActive(true);

        iTween.ValueTo(gameObject, iTween.Hash("name", "quickLight", "from", 0.4f, "to", 0.0f, "time", 1.5f,
            "onupdatetarget", gameObject, "onupdate", "QuickLightUpdate", "oncomplete", "QuickLightComplete", "easetype", iTween.EaseType.easeOutQuart));
    }

    /// <summary>
    /// Stays white across calls; only its alpha is written, on the renderer's own material.
    /// </summary>
    Color quickLightColor = Color.white;
    public void QuickLightUpdate(float newVal)
    {
        quickLightColor.a = newVal;
        quickLightMilestone.GetComponent<MeshRenderer>().material.color = quickLightColor;
    }
    public void QuickLightComplete()
    {
        quickLightMilestone.SetActive(false);
    }

    /// <summary>
    /// Hides closeTextObject one second after being started.
    /// </summary>
    IEnumerator RemoveCloseTextObject()
    {
        yield return new WaitForSeconds(1.0f);
        closeTextObject.SetActive(false);
    }
    
    public ParticleSystem poofParticles;
    public GameObject trailsCarpet;
    bool carpetIsActive;
    public TrailRenderer trailLarge;

    /// <summary>
    /// Both phases end the same way, so barrelRotationValue stops being added once any roll's tween
    /// completes.
    /// </summary>
    public void BarrelRotationComplete()
    {
        Debug.Log("BarrelRotationComplete() barrelRotationPhase " + barrelRotationPhase);

        if (barrelRotationPhase == 1)
        {
            planeMakingBarrel = false;
            barrelRotationPhase = 0;
        }

        if (barrelRotationPhase == 2)
        {
            planeMakingBarrel = false;
            barrelRotationPhase = 0;
        }
    }

    /// <summary>
    /// Each turn is -360 degrees over 0.65 s, and every roll uses the tween name barrelRotation.
    /// </summary>
    void RotateBarrel(float xNum = 1.0f)
    {
        iTween.ValueTo(gameObject, iTween.Hash("name", "barrelRotation", "from", 0.0f, "to", -360.0f * xNum, "time", 0.65f * xNum,
            "onupdatetarget", gameObject, "onupdate", "BarrelRotationUpdate", "oncomplete", "BarrelRotationComplete", "easetype", iTween.EaseType.easeOutQuart));
    }
    int barrelRotationPhase;

    public void BarrelRotationUpdate(float newVal)
    {
        barrelRotationValue = newVal;
    }

    /// <summary>
    /// The state and best score are updated before the wait, and the wait uses scaled time, which
    /// the collision has reset to 1.
    /// </summary>
    IEnumerator GameOverWait()
    {
        GameController.gameStatesEnum = GameStatesEnum.GAME_OVER;

        GameController.instance.SetBestScore();

        GameController.instance.SetTopUIBestScore(false);

        GameController.instance.CheckIfBestIsFartherThanMilestone();

        ShowTrails(false);
        ShowFIRETrails(false);

        yield return new WaitForSeconds(1.5f);

        StopMovement();

        GameController.instance.GameOver();
    }

    /// <summary>
    /// Velocities are zeroed before the body turns kinematic, and clearing isFlying stops all of
    /// Update's movement.
    /// </summary>
    void StopMovement()
    {
        isFlying = false;
        rigid.velocity = Vector3.zero;
        rigid.angularVelocity = Vector3.zero;
        rigid.isKinematic = true;
    }
}
