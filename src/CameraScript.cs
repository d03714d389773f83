/*
 * Orbits the camera around a pivot using mouse input. The camera sits as a child of pivotPoint at
 * local (0, 0, -1), so the pivot's rotation sets yaw and pitch and its uniform scale sets the
 * distance. Update turns right-drag and the scroll wheel into clamped target values. FixedUpdate
 * eases the pivot toward those targets while the right button is held, and otherwise pins the
 * targets to the current values. Nothing runs until SetPlayer supplies a player.
 */
using UnityEngine;
using Cinemachine;

public class CameraScript : MonoBehaviour
{
    // this allows the camera to pitch, rotate and zoom independently

    #region Variables
    public Transform pivotPoint;

    /// <summary>
    /// Base speeds; the public sensitivity fields scale them.
    /// </summary>
    float CAMERA_ROTATION_SPEED = 2.5f;
    float CAMERA_PITCH_SPEED = 2.5f;
    float CAMERA_ZOOM_SPEED = 2.5f;

    public float cameraRotationSensitivity = 1;
    public float cameraPitchSensitivity = 1;
    public float cameraZoomSensitivity = 1;
    public float cameraRotationThreshold = 0.1f;
    public float cameraPitchThreshold = 0.1f;
    public float cameraZoomThreshold = 0.1f;

    public float zoomLinearRate = 5;
    public float rotateLinearRate = 5;
    public float pitchLinearRate = 5;

    public float zoomLerpRate = 15;
    public float rotateLerpRate = 15;
    public float pitchLerpRate = 15;

    [SerializeField]
    float minCameraPitch = 15, maxCameraPitch = 60;

    [SerializeField]
    float minCameraZoom = 8, maxCameraZoom = 20;

    CharacterControllerScript characterController;

    Player player;

    [SerializeField]
    StateManager stateManager;

    [SerializeField]
    float targetCameraDistance = 12, targetCameraPitch = 30;

    /// <summary>
    /// Only LerpCameraDistance reads this flag. When it is true, distance moves at a fixed
    /// zoomLinearRate units per second instead of easing.
    /// </summary>
    public bool rotateLinearly;

    [SerializeField]
    float targetCameraRotation;

    #endregion

    #region Built-in methods
    // Start is called before the first frame update
    void Start()
    {
        // Since the camera's offset is one unit, the pivot's scale becomes the camera's distance
        // from the pivot.
        transform.SetParent(pivotPoint);
        transform.localPosition = new Vector3(0, 0, -1);
        SetTargetCameraDistance(targetCameraDistance);
        SetTargetCameraRotation(targetCameraRotation);
        SetTargetCameraPitch(targetCameraPitch);
        // Setting the current values equal to the clamped targets stops FixedUpdate from easing
        // anything at startup.
        cameraDistance = targetCameraDistance;
        cameraRotation = targetCameraRotation;
        cameraPitch = targetCameraPitch;
        transform.LookAt(pivotPoint);
    }

    // Update is called once per frame
    void Update()
    {
        if (player == null) 
            return;

        if (holdingRightClick)
        {
            float y = -Input.GetAxis("Mouse Y"),
                x = Input.GetAxis("Mouse X");

            // Index 0 is pitch and index 1 is yaw. Input below its threshold counts as zero.
            // Example: Mouse Y 0.05 gives 0, and Mouse X 0.4 gives 0.4 * 2.5 * 1 = 1 degree of
            // yaw.
            Vector2 angles = new Vector2(
                Mathf.Abs(y) < cameraPitchThreshold 
                    ? 0 
                    : y * CAMERA_PITCH_SPEED * cameraPitchSensitivity,
                Mathf.Abs(x) < cameraRotationThreshold
                    ? 0
                    : x * CAMERA_ROTATION_SPEED * cameraRotationSensitivity);

            OffsetTargetCameraRotation(angles[1]);
            OffsetTargetCameraPitch(angles[0]);
        }

        if (Mathf.Abs(Input.GetAxis("Mouse ScrollWheel")) >= 0.1f)
        {
            // Negated so that scrolling up shortens the distance. A scroll of 0.1 gives -0.25.
            float zoom = -Input.GetAxis("Mouse ScrollWheel") * CAMERA_ZOOM_SPEED * cameraZoomSensitivity;

            if (Mathf.Abs(zoom) > cameraZoomThreshold)
            {
                OffsetTargetCameraDistance(zoom);
            }
        }
    }

    void FixedUpdate()
    {
        if (player == null) 
            return;

        if (Mathf.Abs(targetCameraDistance - cameraDistance) >= 0.1f)
        {
            LerpCameraDistance();
        }

        // A 0.1 tolerance stops endless tiny corrections once the pivot is close to the target.
        if (Mathf.Abs(targetCameraRotation - cameraRotation) >= 0.1f
            || Mathf.Abs(targetCameraPitch - cameraPitch) >= 0.1f)
        {
            if (holdingRightClick)
            {
                LerpCameraRotationAndPitch();
            }
            else
            {
                // Pinning the targets to the current pose makes easing stop where the pivot is
                // when the button is released, so it never resumes toward a stale target.
                targetCameraRotation = cameraRotation;
                targetCameraPitch = cameraPitch;
            }
        }
    }
    #endregion

    #region Private methods
    private void LerpCameraDistance()
    {
        // Example: at distance 10 with target 12, a 0.02 step moves linearly to 10.1, or by lerp
        // 30% of the gap (15 * 0.02) to 10.6.
        cameraDistance = (rotateLinearly
            ? (targetCameraDistance > cameraDistance
                ? Mathf.Min(cameraDistance + zoomLinearRate * Time.deltaTime, targetCameraDistance)
                : Mathf.Max(cameraDistance - zoomLinearRate * Time.deltaTime, targetCameraDistance))
            : Mathf.Lerp(cameraDistance, targetCameraDistance, zoomLerpRate * Time.deltaTime));
    }

    private void LerpCameraRotationAndPitch()
    {
        // Yaw and pitch are eased together as one rotation. Quaternion.Lerp takes the shortest
        // arc, so crossing 0/360 degrees doesn't spin the long way round.
        pivotPoint.rotation = Quaternion.Lerp(pivotPoint.transform.rotation, Quaternion.Euler(new Vector3(targetCameraPitch, targetCameraRotation, 0)), rotateLerpRate * Time.deltaTime);
    }

    private void LerpCameraRotation()
    {

    }

    private void LerpCameraPitch()
    {

    }
    #endregion

    #region Public methods
    /// <summary>
    /// Gives the character controller this script and the pivot as its orientation, and moves the
    /// pivot to the character's centre-of-mass offset.
    /// </summary>
    public void SetPlayer(Player player)
    {
        this.player = player;
        characterController = player.GetComponent<CharacterControllerScript>();
        characterController.cameraScript = this;
        characterController.playerOrientation = pivotPoint.transform;
        pivotPoint.localPosition = characterController.centerOfMass.localPosition;
        transform.LookAt(pivotPoint);
    }

    public void SetTargetCameraDistance(float value)
    {
        targetCameraDistance = value < minCameraZoom ? minCameraZoom
            : value > maxCameraZoom ? maxCameraZoom : value;
    }

    public void SetTargetCameraRotation(float value)
    {
        // Wraps the value into 0..360. For example, -30 gives 330 and 370 gives 10.
        targetCameraRotation = value < 0
            ? 360 - Mathf.Abs(value) % 360
            : value >= 360
                ? value % 360 : value;
    }

    public void SetTargetCameraPitch(float value)
    {
        // Clamped to minCameraPitch..maxCameraPitch, which is 15..60 by default.
        targetCameraPitch = value < minCameraPitch ? minCameraPitch
            : value > maxCameraPitch ? maxCameraPitch
                : value;
    }

    public void OffsetTargetCameraDistance(float offset)
    {
        SetTargetCameraDistance(targetCameraDistance + offset);
    }

    public void OffsetTargetCameraRotation(float offset)
    {
        SetTargetCameraRotation(targetCameraRotation + offset);
    }

    public void OffsetTargetCameraPitch(float offset)
    {
        SetTargetCameraPitch(targetCameraPitch + offset);
    }

    /// <summary>
    /// Restores the camera's local placement from Start, facing straight down the pivot's forward
    /// axis.
    /// </summary>
    public void RevertCameraTransform()
    {
        transform.localPosition = new Vector3(0, 0, -1);
        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
    }
    #endregion

    #region Properties
    /// <summary>
    /// Distance is stored as the pivot's z scale. The setter writes a uniform scale clamped to
    /// 8..20 by default.
    /// </summary>
    public float cameraDistance
    {
        get { return pivotPoint.transform.localScale.z; }
        set
        {
            pivotPoint.transform.localScale = new Vector3(1, 1, 1) * (value < minCameraZoom ? minCameraZoom
                : value > maxCameraZoom ? maxCameraZoom : value);
        }
    }

    public float cameraRotation
    {
        // Read from Euler angles, so the value is always in 0..360, matching
        // SetTargetCameraRotation.
        get { return pivotPoint.transform.rotation.eulerAngles.y; }
        set
        {
            pivotPoint.transform.rotation = Quaternion.Euler(new Vector3(
                pivotPoint.rotation.eulerAngles.x,
                value,
                pivotPoint.rotation.eulerAngles.z));
        }
    }

    public float cameraPitch
    {
        get { return pivotPoint.transform.rotation.eulerAngles.x; }
        set
        {
            // Only pitch is clamped here; yaw and roll are copied over from the current rotation.
            pivotPoint.transform.rotation = Quaternion.Euler(new Vector3(
                value < minCameraPitch ? minCameraPitch
                    : value > maxCameraPitch ? maxCameraPitch
                        : value,
                    pivotPoint.rotation.eulerAngles.y,
                    pivotPoint.rotation.eulerAngles.z));
        }
    }

    /// <summary>
    /// Read live from mouse buttons 0 and 1 on each access; no state is stored.
    /// </summary>
    public bool holdingLeftClick { get { return Input.GetMouseButton(0); } }

    public bool holdingRightClick { get { return Input.GetMouseButton(1); } }
    #endregion
}
