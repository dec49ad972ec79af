/*
 * Reports renderer visibility to this object and its parents as Visible(bool). A receiver is
 * optional.
 */
using UnityEngine;

public class ChildVisible : MonoBehaviour
{
	void OnBecameVisible()
	{
		SendMessageUpwards("Visible", true, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnBecameInvisible()
	{
		SendMessageUpwards("Visible", false, SendMessageOptions.DontRequireReceiver);
	}
}
