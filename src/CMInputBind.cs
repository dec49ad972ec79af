using UnityEngine;

public class CMInputBind : MonoBehaviour {
	// Use this for initialization
	void Awake () {
	
		// Init must run before any key or axis binding below.
		cInput.Init();
	
		cInput.SetKey("Left","A",Keys.Xbox1LStickLeft);//new key
		cInput.SetKey("Right","D",Keys.Xbox1LStickRight);//new key
		
		cInput.SetKey("Thrust","W",Keys.Xbox1TriggerRight);//new key
		
		cInput.SetKey("Cancel","Escape",Keys.Xbox1Start);
		
		// Builds an axis from the Left and Right actions defined above, so those must be set
		// first.
		cInput.SetAxis("Horizontal","Left","Right");
		
		// Single-action axis driven only by Thrust.
		cInput.SetAxis("Vertical","Thrust");
	}
}
