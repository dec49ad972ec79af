/*
 * Follows the player ship and zooms according to how far the player is from the nearest landing
 * point reported by GameManager. UpdateCamera turns that distance into a target zoom value, and
 * ApplyCamera eases position and zoom toward it; both run from whichever Unity callback updateType
 * selects. Orthographic cameras zoom by orthographic size, while perspective cameras zoom by field
 * of view when useDynamicFov is set and otherwise by pulling back along z. In each mode the ship
 * indicator is shown once the zoom passes a threshold.
 */
using UnityEngine;

public class RetroCamera : MonoBehaviour
{
	public Transform target;
    private Rigidbody2D targetRigid;
	public Vector3 offset = Vector3.back * 100;
	public Vector2 zoomRange = new Vector2(10, 30);
    public Vector2 fovRange = new Vector2(1,40);
    public float staticFov = 3f;
    public Vector2 distanceRange = new Vector2(0f, 800f);
	public float zoomSpeed = 5;
	public float camMoveSpeed = 5;
	public float rotateSpeed = 1;
	public CameraUpdate updateType;
    public bool useDynamicFov = false;
	private float currentZoom = 10;
	private float zoom;
    private float zoomSize;
    private float fovSize;

    public AnimationCurve zoomCurve;
    public AnimationCurve mobileZoomCurve;
    public AnimationCurve fovSlider;

    public float imageAssistDistance = 10f;
    public float positionalImageAssistDistance = 150f;

    public bool usePlanetAlignment = false;

    private Camera cam;
    private Vector2 newPos;
    
    private Ship ship;
    private ShipIndicator shipIndicator;

    private Transform lp;
	

	void Start()
	{
		GetShip();

		currentZoom = zoomRange.x;
		cam = GetComponent<Camera>();
		if(cam == null)
		{
			enabled = false;
			return;
		}

		cam.orthographicSize = currentZoom;
		// These spans are cached so that a 0-to-1 curve value can be mapped onto each range in
		// UpdateCamera.
		zoomSize = zoomRange.y - zoomRange.x;
        fovSize = fovRange.y - fovRange.x;

        if (!useDynamicFov)
        {
            cam.fieldOfView = staticFov;
        }
        shipIndicator = FindObjectOfType<ShipIndicator>();
    }

	void Update()
	{
		if(updateType == CameraUpdate.Update)
		{
			UpdateCamera();
			ApplyCamera(Time.deltaTime);
		}
	}

	void LateUpdate()
	{
		if(updateType == CameraUpdate.LateUpdate)
		{
			UpdateCamera();
			ApplyCamera(Time.deltaTime);
		}
	}

	void FixedUpdate()
	{
		if(updateType == CameraUpdate.FixedUpdate)
		{
			UpdateCamera();
			ApplyCamera(Time.fixedDeltaTime);
		}
	}

	void UpdateCamera()
	{
        // Without a landing point the method returns before recomputing, so ApplyCamera keeps
        // easing toward the previous zoom.
        lp = GameManager.NearestLP();

        if (lp == null)
        {
            return;
        }
        if (target == null)
        {
            GetShip();
            return;
        }
        if (cam.orthographic)
        {
            // Distance is divided by 100 and clamped: 50 units gives 0.5 to the curve, and
            // anything past 100 gives 1.
            currentZoom = mobileZoomCurve.Evaluate(Mathf.Clamp01(Vector3.Distance(lp.position, GameManager.Player.position) / 100));
        } else
        {
            currentZoom = fovSlider.Evaluate(Mathf.Clamp01(Vector3.Distance(lp.position, GameManager.Player.position) / 100f));
        }
        if (cam.orthographic)
        {
            // With zoomRange (10, 30) and a curve result of 0.5, zoom is 10 + 0.5 * 20 = 20.
            zoom = zoomRange.x + currentZoom * zoomSize;
        }
        else if (useDynamicFov)
        {
          zoom = fovRange.x + currentZoom * fovSize;
        }
        else
        {
            // With distanceRange (0, 800) and a curve result of 0.25, zoom is 200, which
            // ApplyCamera turns into a z of offset.z - 200.
            zoom = distanceRange.x + currentZoom * (distanceRange.y - distanceRange.x);
        }
    }

	void ApplyCamera(float delta)
	{
		if(target == null)
		{
			GetShip();
			return;
		}

        if (cam.orthographic)
        {
            // Settles on the target shifted by the offset.
            transform.position = Vector3.Lerp(transform.position, target.position + offset, camMoveSpeed * delta);
            // Lerp clamps its factor to 1, so with zoomSpeed 5 any frame longer than 0.2 s snaps
            // straight to the target.
            cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, zoom, zoomSpeed * delta);
            if (cam.orthographicSize >= imageAssistDistance) shipIndicator.SetActive(true);
            else shipIndicator.SetActive(false);

        }
        else if (useDynamicFov)
        {
            transform.position = Vector3.Lerp(transform.position, target.position + offset, camMoveSpeed * delta);
            cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, zoom, zoomSpeed * delta);
            if (cam.fieldOfView >= imageAssistDistance) shipIndicator.SetActive(true);
            else shipIndicator.SetActive(false);
        }
        else
        {
            if (updateType == CameraUpdate.FixedUpdate)
            {
                // In FixedUpdate the camera aims at where the rigidbody will be one physics step
                // ahead; targetRigid comes from GetShip and stays null if the target has no
                // Rigidbody2D.
                Vector2 newTargetPos = targetRigid.position + targetRigid.velocity * delta;
                newPos = Vector2.Lerp(new Vector2(transform.position.x, transform.position.y), newTargetPos, camMoveSpeed * delta);
            }
            else
            {
                newPos = Vector2.Lerp(new Vector2(transform.position.x, transform.position.y), new Vector2(target.position.x, target.position.y), camMoveSpeed * delta);
            }
            transform.position = new Vector3(newPos.x, newPos.y, Mathf.Lerp(transform.position.z, offset.z - zoom, zoomSpeed * delta));
            if (usePlanetAlignment)
            {
                // Turns the camera's up axis toward the direction from the nearest planet to the
                // target while keeping the view facing +z, so that planet sits below the ship on
                // screen.
                transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.Lerp(transform.up, (target.position - GameManager.NearestPlanet().position).normalized, rotateSpeed * delta));
            }
            if (zoom >= distanceRange.x + positionalImageAssistDistance) shipIndicator.SetActive(true);
            else shipIndicator.SetActive(false);
        }
	}

	void GetShip()
	{
		// Fills target only when none is assigned, but re-reads the rigidbody on every call.
		if(target == null)
		{
			target = GameManager.Player;
		}
		if(target != null)
			targetRigid = target.GetComponent<Rigidbody2D>();
	}

	public enum CameraUpdate
	{
		Update, LateUpdate, FixedUpdate
	}
}
