/*
 * While the game runs and a player exists, rotates this UI element each frame so that its up axis
 * follows the player's up as seen from the camera. The active flag is static, so SetActive on one
 * instance affects rotation for all of them.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipIndicator : MonoBehaviour
{
	private Transform cam;
	private RectTransform tr;
	
	private static bool active = false;
	
	void Awake()
	{
		tr = GetComponent<RectTransform>();
		cam = FindObjectOfType<Camera>().transform;
	}
	
	void Update()
	{
		if (GameManager.Running)
		{
			if (GameManager.Player != null)
			{
				if (active)
				{
					tr.rotation = Quaternion.LookRotation(Vector3.forward, cam.InverseTransformDirection(GameManager.Player.up));
				}
			}
		}
	}
	
	public void SetActive(bool activated = true)
	{
		active = activated;
		gameObject.SetActive(active);
	}
}
