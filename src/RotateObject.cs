/*
 * Spins an object by rotateSpeed times the axis, in degrees per second, optionally with a random
 * axis, direction and start angle. Objects with a Rigidbody2D turn in FixedUpdate and others in
 * Update. Rotation stops while off-screen unless rotateWhenInvisible is set.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour {
	public Vector3 rotateAxis = Vector3.forward;
	public float rotateSpeed = 1f;
	public bool randomRotationAxis = false;
	public bool randomDirection = true;
	public bool rotateWhenInvisible = false;
	public bool localAxis = true;
	public bool randomStartRotation = false;

	private bool useFixed = false;
	private bool paused = false;
	private Rigidbody2D rigid2D;
	private Rigidbody rigid;

	// Use this for initialization
	void Start () {
		rigid2D = GetComponent<Rigidbody2D> ();
		// Whether a Rigidbody2D is present decides which of FixedUpdate or Update does the
		// turning; the other returns early.
		useFixed = (rigid2D != null);

		if (randomRotationAxis) {
			// The components come from Random.value, so the axis always points into the positive
			// octant before it is normalized.
			rotateAxis = new Vector3(Random.value, Random.value, Random.value) * 10.0f;
			rotateAxis = rotateAxis.normalized;
		}

		if (randomDirection && (Random.value > 0.5f)) {
			rotateSpeed *= -1f;
		}

		if (randomStartRotation) {
			if (!localAxis) {
				transform.rotation = Quaternion.Euler (rotateAxis * Random.Range (0f, 360f));
			} else {
				transform.Rotate (rotateAxis * Random.Range (0f, 360f), Space.Self);
			}
		}
	}

	void FixedUpdate () {
		if (!useFixed || paused || GameManager.Paused)
			return;

		if (!localAxis) {
			// The world-axis physics path turns only the 2D body angle and ignores rotateAxis; a
			// rotateSpeed of 90 turns it 90 degrees per second.
			rigid2D.rotation += rotateSpeed * Time.fixedDeltaTime;
		} else {
			transform.Rotate (rotateAxis * rotateSpeed * Time.deltaTime, Space.Self);
		}
	}
	void Update () {
		if (useFixed || paused || GameManager.Paused)
			return;

		if (!localAxis) {
			transform.rotation = Quaternion.Euler (transform.rotation.eulerAngles + (rotateAxis * rotateSpeed * Time.deltaTime));
		} else {
			transform.Rotate (rotateAxis * rotateSpeed * Time.deltaTime, Space.Self);
		}
	}

    void OnBecameVisible() {
		enabled = true;
		paused = false;
	}

	void OnBecameInvisible() {
		if (rotateWhenInvisible)
			return;

		paused = true;
		enabled = false;
	}
}
