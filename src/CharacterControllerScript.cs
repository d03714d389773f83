/*
 * Moves a networked, player-owned character from keyboard input. Update reads keys into a movement
 * vector and a latched jump flag, and FixedUpdate turns them into Rigidbody velocity, a smoothed
 * facing rotation and Animator parameters. Grounding comes from a short downward raycast, which is
 * suppressed for 0.1 s after each jump so takeoff does not read as grounded. Setting
 * activateKonamiCode starts a coroutine that locks movement and plays a scripted jump. It then
 * runs timed camera and audio phases that end early once konamiCodeActive is cleared. Only the
 * instance with authority reads input or moves the body.
 */
using UnityEngine;
using Mirror;

public class CharacterControllerScript : NetworkBehaviour
{
    [Header("Camera sensitivity")]
    public float cameraRotateSensitivity = 2.5f;
    public float cameraPitchSensitivity = 2.5f;
    public float cameraZoomSensitivity = 2.5f;
    public float cameraPivotThreshold = 0.5f;

    [Header("Speed variables")]
    [SerializeField] private float MOVEMENT_SPEED_CONSTANT = 5f;
    [SerializeField] private float WALK_SPEED_MODIFIER_CONSTANT = 0.8f;
    [SerializeField] private float SPRINT_SPEED_MODIFIER_CONSTANT = 1.75f;
    [SerializeField] private float CROUCH_SPEED_MODIFIER_CONSTANT = 0.75f;
    /// <summary>
    /// Measured in degrees. With no movement input, a remaining turn smaller than this is left
    /// alone instead of being lerped further.
    /// </summary>
    [SerializeField] private float DELTA_ANGLE_TO_LERP_THRESHOLD = 1;
    public float movementSpeedModifier = 1;
    public float jumpVelocity = 5f;
    public float maxVelocity = 5;
    public float acceleration = 0.5f;
    /// <summary>
    /// Not assigned elsewhere in this class, so isGrounded is decided by its raycast and
    /// enforceNotGrounded.
    /// </summary>
    private bool grounded = true;

    [Header("Animation Variables")]
    [SerializeField] private float velocityLerpRate = 7.5f;
    [SerializeField] private float velocityLerpRateCrouched = 10f;
    [SerializeField] private float velocityLerpRateSprinting = 7.5f;
    /// <summary>
    /// Multiplies the velocity lerp rate while airborne, so steering in the air is slower: 7.5 ×
    /// 0.4 = 3 per second instead of 7.5.
    /// </summary>
    [SerializeField] private float movementPentaltyInAir = 0.4f;
    [SerializeField] private float rotationLerpRate = 4f;
    /// <summary>
    /// Vertical velocity below which the body counts as falling for the AboutToTouchGround flag.
    /// That flag also needs the ground to be within isLandingDistanceThreshold.
    /// </summary>
    [SerializeField] private float isFallingVelocityThreshold = -0.25f;
    [SerializeField] private float isLandingDistanceThreshold = 0.8f;
    [SerializeField] private float crouchStandTransitionLerpRate = 5f;
    [SerializeField] private float animationMovementSpeedLerpRate = 15f;

    public Transform playerOrientation;
    public Player player;
    public CameraScript cameraScript;
    [SerializeField] StateManager stateManager;
    public Transform centerOfMass;

    private Vector3 movement;
    private Vector3 cameraRotation;
    private float cameraZoom;
    private Quaternion targetRotation;
    private float targetCrouchDistance;
    /// <summary>
    /// Latched in Update and consumed in FixedUpdate, because GetKeyDown is true for only one
    /// rendered frame and a physics step may not run in that frame.
    /// </summary>
    [SerializeField] private bool shouldJump;

    [SerializeField] Rigidbody rigidBody;
    [SerializeField] Animator animator;
    private float crouchDistance;

    private AudioSource audioSource;
    private AudioClip specialJumpAudioClip;

    public bool activateKonamiCode = false;
    private bool konamiCodeActive = false;
    private bool lockMovement = false;
    /// <summary>
    /// True for 0.1 s of real time after a jump starts. It forces isGrounded to false while the ray
    /// still reaches the floor at takeoff.
    /// </summary>
    private bool enforceNotGrounded = false;

    private void Awake() {
        rigidBody = GetComponent<Rigidbody>();
        specialJumpAudioClip = (AudioClip)Resources.Load("LostHorizon", typeof(AudioClip));
        // GameObject.Find returns null when no object named AudioManager exists, and GetComponent
        // on that null then throws.
        audioSource = GameObject.Find("AudioManager").GetComponent<AudioSource>();
        player = GetComponent<Player>();
    }

    public override void OnStartAuthority() {
        base.OnStartAuthority();
        // Starts the facing target at the spawn rotation, so the rotation lerp does not turn
        // toward a default quaternion before any input arrives.
        targetRotation = transform.rotation;
    }

    private void Update() {
        DoDebug();

        // Input is read only on the client that has authority over this object.
        if (!hasAuthority) { return; }

        HandleInputs();
    }

    private void FixedUpdate() {
        if (!hasAuthority) { return; }
        // The special sequence starts only from the ground with no jump pending. Clearing the
        // request flag and setting konamiCodeActive makes it start once per request.
        if (activateKonamiCode && !konamiCodeActive && isGrounded && !shouldJump) {
            lockMovement = true;
            StartCoroutine(HandleSpecialJump());
            activateKonamiCode = false;
            konamiCodeActive = true;
        }
        UpdatePlayerMovement();
        UpdateAnimationState();
    }

    private void HandleInputs() {
        // While movement is locked, movement keeps its last value and no jump can be latched.
        if (lockMovement) { return; }
        movement = new Vector3(0, 0, 0);

        // Opposite keys cancel to 0. For example, W and D together give (1, 0, 1), a 45° heading.
        float xAxisMovement = ((Input.GetKey("a") ? -1 : 0) + (Input.GetKey("d") ? 1 : 0));
        float zAxisMovement = ((Input.GetKey("s") ? -1 : 0) + (Input.GetKey("w") ? 1 : 0));
        movement = new Vector3(xAxisMovement, 0, zAxisMovement);

        shouldJump = shouldJump || (Input.GetKeyDown("space") && isGrounded);

        // Once movement is unlocked, any direction key, a latched jump, or a crouch or sprint
        // press clears konamiCodeActive, which cuts short the coroutine's remaining phases.
        if (konamiCodeActive && (xAxisMovement != 0 || zAxisMovement != 0 
                                || shouldJump 
                                || Input.GetKeyDown("left ctrl") || Input.GetKeyDown("left shift"))) {
            konamiCodeActive = false;
        }
    }

    private void UpdatePlayerMovement() {
        // Camera offsets are applied before the lock check, so the camera still responds while
        // movement is locked.
        if (cameraRotation.x != 0 || cameraRotation.y != 0) {
            cameraScript.OffsetTargetCameraRotation(cameraRotation.y);
            cameraScript.OffsetTargetCameraPitch(cameraRotation.x);
        }
        if (cameraZoom != 0) {
            cameraScript.OffsetTargetCameraDistance(cameraZoom);
        }
        if (lockMovement) { return; }

        if (movement.x != 0 || movement.z != 0) {
            // The heading is the input direction taken relative to the yaw of playerOrientation.
            // Its pitch and roll are ignored.
            targetRotation = Quaternion.Euler(0, playerOrientation.rotation.eulerAngles.y, 0) * Quaternion.LookRotation(movement);
            float angle = facingAngle;

            // facingAngle adds 270° to the yaw so that (cos, −sin) gives targetRotation's forward
            // direction in world XZ. Yaw 0 gives angle 270 and (0, 1), which is +Z; yaw 90 gives
            // angle 0 and (1, 0), which is +X. Because the vector has unit length, diagonals move
            // no faster than straight lines.
            Vector2 targetMovement = new Vector2(GetXComponent(angle, 1), GetZComponent(angle, 1)) * MOVEMENT_SPEED_CONSTANT * movementSpeedModifier
                                        * (isCrouching ? CROUCH_SPEED_MODIFIER_CONSTANT : 1)
                                        * (isSprinting ? SPRINT_SPEED_MODIFIER_CONSTANT : 1);
            // Current vertical velocity is kept, so gravity and jumps are not damped by the
            // horizontal lerp.
            Vector3 targetVelocity = new Vector3(targetMovement.x, rigidBody.velocity.y, targetMovement.y);
            float velRate = isCrouching ? velocityLerpRateCrouched : velocityLerpRate;
            // The lerp factor is rate × deltaTime, so velocity moves a fixed share of the way to
            // the target each step. With a 0.02 s step, a rate of 7.5 gives 15% on the ground and
            // 6% in the air.
            rigidBody.velocity = Vector3.Lerp(rigidBody.velocity, targetVelocity, (isGrounded ? velRate : velRate * movementPentaltyInAir) * Time.deltaTime);
        }

        // Turning continues while the body still slides at 0.5 or more without input, so it
        // finishes facing the last heading.
        if (currentSpeed >= 0.5f || movement.x != 0 || movement.z != 0) {
            float angleDelta = Quaternion.Angle(transform.rotation, targetRotation);
            transform.rotation = angleDelta < DELTA_ANGLE_TO_LERP_THRESHOLD && movement.x == 0 && movement.z == 0 ? transform.rotation : Quaternion.Lerp(transform.rotation, targetRotation, (isGrounded ? rotationLerpRate : rotationLerpRate * 0.75f) * Time.deltaTime);
        }

        // Set to 1 while crouching on the ground and 0 otherwise. The animator's CrouchDistance is
        // lerped toward it.
        targetCrouchDistance = (isCrouching && isGrounded) ? 1 : 0;
        // A jump replaces the vertical velocity instead of adding to it, so the takeoff speed does
        // not depend on the current fall speed.
        rigidBody.velocity = shouldJump ? new Vector3(rigidBody.velocity.x, jumpVelocity, rigidBody.velocity.z) : rigidBody.velocity;

    }

    private void UpdateAnimationState() {
        if (lockMovement) { return; }

        Debug.Log("Current speed: " + currentSpeed);
        Debug.Log("Target crouch distance: " + targetCrouchDistance + " Current crouch distance: " + crouchDistance);

        // True when standing with no jump pending. Outside the post-jump window, it is also true
        // when falling faster than 0.25 downward with the ground under 0.8 away.
        bool aboutToTouchGround = (isGrounded && !shouldJump) || (!enforceNotGrounded && ((rigidBody.velocity.y < isFallingVelocityThreshold) && distToGround < isLandingDistanceThreshold));
        Debug.Log("FallingVelocity: " + (Mathf.Round(rigidBody.velocity.y * 1000) / 1000) + " DistToGround: " + distToGround + " AboutToTouchGround: " + aboutToTouchGround);

        // Each animator float is smoothed toward its new value at its own rate instead of being
        // set directly.
        animator.SetFloat("MovementSpeed", Mathf.Lerp(animator.GetFloat("MovementSpeed"), currentSpeed, animationMovementSpeedLerpRate * Time.deltaTime));
        animator.SetFloat("CrouchDistance", Mathf.Lerp(animator.GetFloat("CrouchDistance"), targetCrouchDistance, crouchStandTransitionLerpRate * Time.deltaTime));

        animator.SetBool("IsGrounded", isGrounded);
        animator.SetBool("ShouldJump", shouldJump);
        animator.SetBool("AboutToTouchGround", aboutToTouchGround);

        // The grounding suppression starts only on the step the jump is applied. shouldJump is
        // cleared afterwards, so each key press jumps once.
        if (shouldJump && isGrounded) {
            enforceNotGrounded = true;
            StartCoroutine(RemoveNotGroundedEnforcement());
        }

        shouldJump = false;
    }

    private System.Collections.IEnumerator RemoveNotGroundedEnforcement() {
        // Uses real time, so the window length does not change with Time.timeScale.
        yield return new WaitForSecondsRealtime(0.1f);
        enforceNotGrounded = false;
        yield break;
    }

    private System.Collections.IEnumerator HandleSpecialJump() {
                // Saved so later phases can lerp the camera back toward its starting local
                // position.
                Vector3 cameraDefaultPosition = cameraScript.transform.localPosition;

        konamiCodeActive = true;

        animator.SetBool("KonamiCodeActivate", true);
        animator.SetBool("KonamiCodeActive", false);

        // The opening phases are a 0.5 s activation animation, a 0.9 s wait, an upward velocity of
        // 5, a 1 s wait, and then a wait for the ground.
        yield return new WaitForSeconds(0.5f);
        animator.SetBool("KonamiCodeActivate", false);
        animator.SetBool("KonamiCodeActive", true);


        float currentTime = 0;
        float finalTime = 1f;

        // Start enactment of jump at leg recalibrate
        currentTime = 0f;
        finalTime = 0.9f;
        while (currentTime < finalTime){
            yield return null;
            currentTime += Time.deltaTime;
        }
        rigidBody.velocity = new Vector3(rigidBody.velocity.x, 5f, rigidBody.velocity.z);

        currentTime = 0f;
        finalTime = 1f;
        while (currentTime < finalTime) {
            yield return null;
            currentTime += Time.deltaTime;
        }

        // Polls every frame. Until this loop ends movement stays locked, so HandleInputs cannot
        // cut the sequence short yet.
        while (true) {
            if (isGrounded) {
                animator.SetBool("IsGrounded", true);
                break;
            }
            yield return null;
        }

        lockMovement = false;

        // From here on, each timed phase stops early once konamiCodeActive is cleared, and the
        // phases after it are skipped.
        animator.SetBool("StartFlare", true);

        currentTime = 0f;
        finalTime = 1f;
        while (currentTime < finalTime && konamiCodeActive){
            yield return null;
            currentTime += Time.deltaTime;
        }

        audioSource.clip = specialJumpAudioClip;
        audioSource.volume = 0.5f;
        audioSource.Play();

        currentTime = 0f;
        finalTime = 7.2f;
        while (currentTime < finalTime && konamiCodeActive) {
            // animateCameraTransform moves a share of rate × deltaTime × 50 toward the target each
            // frame, which is about 0.4% at a rate of 0.005 and 60 fps.
            animateCameraTransform(new Vector3(0, 0f, 0f), 0.005f);
            yield return null;
            currentTime += Time.deltaTime;
        }

        if (konamiCodeActive) {
            animator.SetBool("HeadSpin", true);

            currentTime = 0f;
            finalTime = 7.2f;
            while (currentTime < finalTime && konamiCodeActive) {
                animateCameraTransform(cameraDefaultPosition, 0.01f);
                // animatePanViaRotation rolls the camera at amount × 50 degrees per second. An
                // amount of 0.2 gives 10° per second.
                animatePanViaRotation(0.2f);
                yield return null;
                currentTime += Time.deltaTime;
            }

            if (konamiCodeActive) {
                        animator.SetBool("HeadSpin", false);
                        
                        cameraScript.RevertCameraTransform();

                currentTime = 0f;
                finalTime = 5f;
                while (currentTime < finalTime && konamiCodeActive) {
                    yield return null;
                    currentTime += Time.deltaTime;
                }

                if (konamiCodeActive) {
                    audioSource.volume = 1;
                    audioSource.Play();
                    currentTime = 0f;
                    finalTime = 7.2f;

                    while (currentTime < finalTime && konamiCodeActive) {
                        animateCameraTransform(new Vector3(0, 0f, 0f), 0.0065f);
                        animatePanViaRotation(0.1f);
                        yield return null;
                        currentTime += Time.deltaTime;
                    }
                    
                    

                    if (konamiCodeActive) {
                        currentTime = 0f;
                        finalTime = 7.2f;
                        while (currentTime < finalTime && konamiCodeActive) {
                            animateCameraTransform(cameraDefaultPosition, -0.0025f);
                            // A negative amount rolls the other way, here at 15° per second.
                            animatePanViaRotation(-0.3f);
                            yield return null;
                            currentTime += Time.deltaTime;
                        }


                    }
                }

            }
        }

        // Reached both on completion and on early exit. It resets the audio, the camera transform
        // and every animator flag the sequence set.
        konamiCodeActive = false;
        audioSource.Stop();
            cameraScript.RevertCameraTransform();

        animator.SetBool("KonamiCodeActive", false);
        animator.SetBool("StartFlare", false);
        animator.SetBool("HeadSpin", false);
        yield break;
    }

    private void InterruptKonamiCode() {
        if (!konamiCodeActive) { return; }
        konamiCodeActive = false;
        audioSource.Stop();
    }

    private System.Collections.IEnumerator SetShouldJumpNextFrame() {
        yield return null;
        shouldJump = true;
        yield break;
    }

    private void DoDebug() {

    }

    /* MOVEMENT RELATED FUNCTIONS */

    public bool isSprinting { get => Input.GetKey(KeyCode.LeftShift); }
    public bool isCrouching { get => Input.GetKey(KeyCode.LeftControl); }
    /// <summary>
    /// Casts from 2.5 cm above the pivot straight down for 0.1; the direction is normalized, so its
    /// length does not matter. Ground up to 7.5 cm below the pivot therefore counts, and a hit
    /// returns the grounded field.
    /// </summary>
    public bool isGrounded { get => !enforceNotGrounded && Physics.Raycast(transform.position + new Vector3(0, 0.025f, 0), new Vector3(0, -0.05f, 0), 0.1f) ? grounded : false; }
    private float GetXComponent(float angle, float radius = 1f) { return radius * Mathf.Cos(angle % 360 * Mathf.PI / 180f); }
    private float GetZComponent(float angle, float radius = 1f) { return -radius * Mathf.Sin(angle * Mathf.PI / 180f); }
    public float currentSpeed {
        get {
            return Mathf.Sqrt(Mathf.Pow(rigidBody.velocity.x, 2) + Mathf.Pow(rigidBody.velocity.z, 2));
        }
    }
    public float facingAngle {
        get {
            return (targetRotation.eulerAngles.y + 270) % 360;
        }
    }

    /// <summary>
    /// Casts an unlimited ray downward from the pivot and returns Infinity on a miss, so the
    /// landing check in UpdateAnimationState fails over empty space.
    /// </summary>
    public float distToGround {
        get {
            RaycastHit hit;
            if (Physics.Raycast(transform.position, -Vector3.up, out hit))
            {
                return hit.distance;
            }
            // Nothing was hit, so the character is never near the ground.
            return Mathf.Infinity;
        }
    }

    public bool isMoving { get => (currentSpeed >= 0.25f); }

    private void animatePanViaRotation(float amount) {
        cameraScript.transform.Rotate(new Vector3(0, 0, amount) * Time.deltaTime * 50f);
    }

    private void animateCameraTransform(Vector3 dest, float lerpRate) {
        cameraScript.transform.localPosition = Vector3.Lerp(cameraScript.transform.localPosition, dest, lerpRate*Time.deltaTime*50f);
    }
}
