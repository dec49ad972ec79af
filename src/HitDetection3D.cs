/*
 * Reports each collision's impact speed upwards as a Collision3D message; a receiver is optional.
 */
using UnityEngine;

public class HitDetection3D : MonoBehaviour {

	private void OnCollisionEnter(Collision col)
	{
		SendMessageUpwards("Collision3D", col.relativeVelocity.magnitude, SendMessageOptions.DontRequireReceiver);
	}
}
