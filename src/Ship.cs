/*
 * Flies a 2D player ship. Update turns controller and touch input into inputDir, pushes gravity
 * and fuel to the HUD and updates the flame, sounds and trail. FixedUpdate spends that input on
 * rotation, thrust and fuel, then applies the gravity summed through ApplyGravity since the last
 * step. Struts are probed by raycasts each physics step, and when all of them touch a pad the ship
 * refuels and reports the landing. Collisions, meteor particles and an empty tank lead to Die,
 * which runs once per life until Reset restores fuel, model and hull.
 */
using UnityEngine;
using System.Collections;

public class Ship : MonoBehaviour {
	
	#region Private Variables
	/// <summary>
	/// Set each frame while a touch on that half is held; the touch times add up how long it has
	/// been held and return to zero once it is released.
	/// </summary>
	private bool leftTouch;
	private bool rightTouch;

	private float leftTouchTime;
	private float rightTouchTime;

	/// <summary>
	/// Time.time of the last touch ending on each half; this stops a lifted finger from starting a
	/// rotation for thrustTouchDelay seconds.
	/// </summary>
	private float leftReleaseTime;
	private float rightReleaseTime;
	
	/// <summary>
	/// Stops a second OutOfFuel countdown from starting while one runs.
	/// </summary>
	private bool noFuelCheck;

	public bool rewardOnly = false;
	#endregion
	
	#region Public Variables
	[Header("Visual")]
	public Sprite ownedOutline;
	public Sprite invisOutline;
	public Transform engineFlame;
	public TrailRenderer engineTrail;
	public GameObject deathParticle;
	public GameObject model;

	[Header("Audio")]
	public AudioClip thrustAudio;
	public AudioClip deathAudio;
	public AudioClip yellowFuelAudio;
	public AudioClip redFuelAudio;
	public AudioClip altitudeAudio;

	/// <summary>
	/// Set once a low-fuel sound has started, and cleared only when fuel climbs back above that
	/// level.
	/// </summary>
	private bool playedYellow;
	private bool playedRed;

	private bool redPlaying;
	private bool yellowPlaying;

	public float vacuumDrag;
	
	[HideInInspector]
	public Rigidbody2D rigid;

	private LandingStrut[] struts;
	/// <summary>
	/// landingCheck blocks re-entry into CheckForLanding. landingDeparture becomes true when a
	/// strut leaves its pad or the struts are cleared, and LandingGood reads it.
	/// </summary>
	private bool landingCheck = false;
	private bool landingDeparture = false;
	
	private ShipWeapon weapon;
	private GameCanvas gameCanvas;

	[SerializeField]
	private bool canControl = true;
	public bool useMobileInput = true;
	
	[Header("Controls")]
	public float thrustForce = 1f;
	public float torqueForce = 1f;
	public float thrustTouchDelay = 0.05f;
	
	[Header("Assists")]
	public float rotationArrestForce = 1f;
	/// <summary>
	/// x is rotation input in [-1, 1] and z is thrust in [0, 1]. Update adds to it each frame and
	/// ApplyMotor clears it after each physics step, so several frames between two steps add up to
	/// the clamp.
	/// </summary>
	private Vector3 inputDir = Vector3.zero;

	[Header("Stats")]
	public float maxFuel = 100f;
	public float currentFuel = 100f;
	public float burnRate = 0.1f;
	private float fuelAtStart = 100f;
	private bool isAlive = true;
	public int cost = 100000;
	public string description = "Generic ship description.";
	public float flameScaleRate = 5f;
	private float currentFlameScale = 1f;

	[Header("Physics")]
	public float atmosphericDrag = 0.85f;
	public float blackholeDrag = 0.85f;
	/// <summary>
	/// Sum of the pulls given to ApplyGravity; it is applied and zeroed in each physics step.
	/// </summary>
	private Vector2 currentGravity = Vector2.zero;

	[Header("Weapon")]
	public bool weaponEnabled = true;
	
	/// <summary>
	/// Time of the last Reset, or -1 before any. OutOfFuel uses it to cancel a self-destruct that
	/// began before the reset.
	/// </summary>
	private float lastResetTime = -1f;
	#endregion
	
	#region Unity Functions
	private void Awake () {
		rigid = GetComponent<Rigidbody2D>();
		weapon = GetComponentInChildren<ShipWeapon>();
		gameCanvas = GameObject.FindObjectOfType<GameCanvas>();
		struts = GetComponentsInChildren<LandingStrut>();
	}

	private void Start() {
		// Control starts off whatever the serialized value is, so CanControl must be set before
		// the ship answers input.
		canControl = false;
	}

	private void FixedUpdate() {
		if(GameManager.Paused || !GameManager.Running) return;

		if(CanControl){
			ApplyMotor();
		}

		// Gravity and strut checks keep running without control, such as inside an ion cloud, but
		// stop after death.
		if(isAlive){
			ApplyPhysics();
			UpdateLandingStruts();
		}		
	}	

	private void Update() {
		if(GameManager.Paused || !GameManager.Running) return;

		gameCanvas.SetGravity(currentGravity);
		gameCanvas.SetFuel(currentFuel);

		// Out of control, the input is dropped and the effects follow it (flame and thrust sound off).
		if(CanControl){
			UpdateControls();		
		} else {
			ClearControls();
		}
		UpdateEffects();
	}
	#endregion
	
	#region Gameplay Functions	
	void UpdateControls() {
		if(GameManager.ControllerPluggedIn){
			// A negative controller axis can lower thrust only down to 0.
			inputDir.z = Mathf.Clamp01(inputDir.z + cInput.GetAxis("Vertical") * OptionsManager.ThrustSensitivity);
		}

		leftTouch = rightTouch = false;
		for(int i = 0; i < Input.touches.Length; i++){
			var touch = Input.touches[i];

			if(touch.position.x < Screen.width/2){
				if(touch.phase == TouchPhase.Ended){
					leftReleaseTime = Time.time;
				} else {
					leftTouch = true;
					leftTouchTime += Time.deltaTime;
				}
			} else if(touch.position.x > Screen.width/4){
				if(touch.phase == TouchPhase.Ended){
					rightReleaseTime = Time.time;
				} else {
					rightTouch = true;
					rightTouchTime += Time.deltaTime;
				}
			}
		}

		if(!rightTouch) rightTouchTime = 0;

		if(!leftTouch) leftTouchTime = 0;

		// Both halves held means thrust. A single half rotates only after it has been held for
		// thrustTouchDelay and the other half has not been released within that time. Example with
		// 0.05: lifting the right finger from a two-finger thrust leaves the left one held, but
		// rotation waits 0.05 s, so the leftover finger does not spin the ship.
		if(leftTouch && rightTouch) {
			inputDir.z = Mathf.Clamp01(inputDir.z + 1f * OptionsManager.ThrustSensitivity);
		} else if(leftTouch && leftTouchTime >= thrustTouchDelay && 
		          Time.time - rightReleaseTime >= thrustTouchDelay) {
			// Left and right turn in opposite directions; RotateDirection can swap them.
			inputDir.x = Mathf.Clamp(inputDir.x + OptionsManager.RotateSensitivity * OptionsManager.RotateDirection, -1f, 1f);
		} else if(rightTouch && rightTouchTime >= thrustTouchDelay && 
		          Time.time - leftReleaseTime >= thrustTouchDelay) {
			inputDir.x = Mathf.Clamp(inputDir.x - OptionsManager.RotateSensitivity * OptionsManager.RotateDirection, -1f, 1f);
		}
	}

	void ClearControls(){
		inputDir = Vector3.zero;
	}

	void UpdateEffects() {
		if(inputDir.z != 0 && engineFlame != null && HasFuel){
			if(!engineFlame.gameObject.activeSelf){
				engineFlame.gameObject.SetActive(true);
				AudioManager.PlayClip(thrustAudio, true);
			}
			// Gives a flicker between 0.75 and 1, because the clamp caps the sum; the previous
			// scale feeds the next phase.
			currentFlameScale = Mathf.Clamp01(0.75f + Mathf.Abs(Mathf.Sin(currentFlameScale * flameScaleRate * Time.time)));
			engineFlame.localScale = new Vector3(currentFlameScale, currentFlameScale, 1f);
		} else {
			if(engineFlame != null && engineFlame.gameObject.activeSelf){
				engineFlame.gameObject.SetActive(false);
				AudioManager.StopClip(thrustAudio);	
			}
		}

		// Red warns at 10% of max fuel and yellow at 25%, each sound playing once per drop below
		// its level; with maxFuel 100, yellow starts at 25 and red at 10. Rising back above a
		// level stops its sound and clears its flags. Only one branch runs per frame, so stopping
		// both sounds takes two frames.
		if(currentFuel <= maxFuel * 0.1f && !redPlaying && !playedRed){
			redPlaying = true;
			AudioManager.PlayClip(redFuelAudio, false);
			playedRed = true;	
		} else if(currentFuel <= maxFuel * 0.25f && !yellowPlaying && !playedYellow){
			yellowPlaying = true;
			AudioManager.PlayClip(yellowFuelAudio, false);
			playedYellow = true;
		} else if(currentFuel > maxFuel * 0.1f && redPlaying){
			redPlaying = false;
			playedRed = false;
			AudioManager.StopClip(redFuelAudio);
		} else if(currentFuel > maxFuel * 0.25f && yellowPlaying){
			yellowPlaying = false;
			playedYellow = false;
			AudioManager.StopClip(yellowFuelAudio);	
		}

		// A trail time of 0 hides the trail while the ship is slow, dead or out of control.
		if(Speed < 5 || !isAlive || !CanControl) {
			engineTrail.time = 0;
		} else {
			engineTrail.time = 5;
		}
	}
	
	void BurnFuel(float v) {
		// v is the thrust input. With burnRate 0.1, a fixedDeltaTime of 0.02 and full thrust, fuel
		// drops 0.002 per step, and the clamp stops it at 0.
		currentFuel = Mathf.Clamp(currentFuel - v * burnRate * Time.fixedDeltaTime, 0f, maxFuel);

		if(currentFuel == 0 && !noFuelCheck){
			StartCoroutine(OutOfFuel());
		}
	}

	IEnumerator OutOfFuel() {
		noFuelCheck = true;
		GameManager.SetWarning("Out of Fuel\nBeginning Self Destruct...");
		GameManager.blockPause = true;
		// Pausing stays blocked for the 3 s countdown. The ship dies only if it is still empty,
		// still alive and was not reset in the last 3 s, and Die(true) skips the pause check.
		yield return new WaitForSeconds(3f);
		if(!HasFuel && isAlive && Time.time - lastResetTime > 3f) Die(true);
		GameManager.blockPause = false;
		noFuelCheck = false;
	}
	
	void Die(bool ignorePause = false) {
		// Without ignorePause, hits while paused or not running are ignored.
		if(!ignorePause){
			if(GameManager.Paused || !GameManager.Running) return;
		}

		if(!isAlive) return;

		isAlive = false;
		canControl = false;
		// Clearing the struts sets landingDeparture, so LandingGood is false after death.
		ClearStruts();
		
		AudioManager.StopAll();
		AudioManager.PlayClip(deathAudio, false);
		GameManager.SetHull(false);
		
		if(deathParticle != null){
			Instantiate(deathParticle, transform.position, Quaternion.identity);
		}
		
		if(model != null){
			model.SetActive(false);
		}

		rigid.velocity = Vector2.zero;
	
		GameManager.LoseLife(true);
	}

	void CheckForLanding(LandingPad lp) {
		// landingCheck stops a nested call while Refuel and PlayerLanded run.
		if(landingCheck) return;

		landingCheck = true;
		lp.Refuel(this);
		// Clearing landingDeparture makes LandingGood true until a strut leaves.
		landingDeparture = false;

		GameManager.PlayerLanded(lp);
		landingCheck = false;
	}

	IEnumerator LandingRoutine(LandingPad lp) {
		bool satisfied = true;
		float wait = 0f;
		while(satisfied && wait < 1f){
			if(!isAlive) { satisfied = false; landingCheck = false; break; }
			for(int i = 0; i < struts.Length; i++){
				if(!struts[i].IsTouching){
					satisfied = false;
					landingCheck = false;
					break;
				}
			}
			yield return new WaitForFixedUpdate();
			wait += Time.fixedDeltaTime;
		}

		if(satisfied && isAlive) {
			GameManager.PlayerLanded(struts[0].LandingPad);
			lp.Refuel(this);
		}
		landingCheck = false;
		yield return null;
	}
	#endregion

	#region Movement Functions
	void ApplyMotor(){
		if(!HasFuel) return;

		// MoveRotation takes degrees, so full input turns the ship torqueForce degrees per second;
		// thrust pushes along the ship's local up.
		rigid.MoveRotation(rigid.rotation + torqueForce * inputDir.x * Time.fixedDeltaTime);
		rigid.AddRelativeForce((thrustForce * Vector2.up * inputDir.z) * Time.fixedDeltaTime);
		BurnFuel(inputDir.z);
		ClearControls();
	}

	void ApplyPhysics() {
		// Gravity is added as acceleration times the step, then zeroed so each step uses only the
		// pulls added since the last one.
		rigid.velocity += currentGravity * Time.fixedDeltaTime;				
		currentGravity = Vector2.zero;	
	}	

	void UpdateLandingStruts() {
		for(int i = 0; i < struts.Length; i++){
			// The ray starts one unit above the strut's touch point along the ship's up and runs
			// 1.03 downward, so it reaches 0.03 past the touch point and hits only the LandingPad
			// layer.
			var ray = Physics2D.Raycast(
				struts[i].touchPoint.position.Get2D() + transform.up.Get2D().normalized, 
				-transform.up.Get2D(), 1.03f, (1 << LayerMask.NameToLayer("LandingPad")));
			// Only changes are acted on: a new contact marks the strut and checks for a full
			// landing, and a lost contact tells the pad of the departure and unmarks the strut.
			if(ray.collider != null && !struts[i].IsTouching){
				struts[i].Touching(ray.transform.gameObject, Time.time, true);
				CheckAllStruts();
			} else if(ray.collider == null && struts[i].IsTouching) {
				struts[i].LandingPad.Departure();
				struts[i].Touching(struts[i].LandingPad.gameObject, Time.time, false);
				landingDeparture = true;
			}
		}
	}

	void CheckAllStruts(){
		bool allTouching = true;
		
		for(int i = 0; i < struts.Length; i++){
			if(!struts[i].IsTouching) {
				allTouching = false;
				break;
			}
		}

		// A landing needs every strut touching, and the first strut's pad is the one reported.
		if(allTouching){
			CheckForLanding(struts[0].LandingPad);
		}
	}

	void ClearStruts(){
		for(int i = 0; i < struts.Length; i++){
			struts[i].Touching(null, Time.time, false);
		}

		landingDeparture = true;
	}

	void SlowRotation(){
		if(!HasFuel) return;
		rigid.angularVelocity = 0f;
	}
	#endregion
	
	#region Collision Functions 
	private void OnTriggerEnter2D(Collider2D col) {
		if(col.CompareTag("Atmosphere")){
			// Drag follows the volume entered and returns to vacuumDrag on exit.
			rigid.drag = atmosphericDrag;
		} else if(col.CompareTag("Blackhole")){
			rigid.drag = blackholeDrag;
		}

		if(col.gameObject.layer == LayerMask.NameToLayer("IonCloud")){
			canControl = false;
			GameManager.Log("Lost control in ion cloud.", null);
		}

		WarningObject wo = null;
		if((wo = col.gameObject.GetComponentInChildren<WarningObject>()) != null){
			GameManager.SetWarning(wo.GetWarning());
		}
	}

	private void OnTriggerStay2D(Collider2D col) {
		// Takes control away again if it was handed back while the ship is still inside an ion
		// cloud.
		if(canControl){
			if(col.gameObject.layer == LayerMask.NameToLayer("IonCloud")){
				canControl = false;
				GameManager.Log("Lost control in ion cloud.", null);
			}
		}
	}
	
	private void OnTriggerExit2D(Collider2D col) {
		if(col.CompareTag("Atmosphere")){
			rigid.drag = vacuumDrag;
		} else if(col.CompareTag("Blackhole")){
			rigid.drag = vacuumDrag;
		}

		if(col.gameObject.layer == LayerMask.NameToLayer("IonCloud")){
			canControl = true;
			GameManager.Log("Regained control exiting ion cloud.", null);
		}
	}

	public void Collision3D(float v){
		if(!isAlive) return;

		// Uses the ship's own scaled speed, the same scale as Speed, with the same limit of 5 as
		// hull hits.
		float velocity = rigid.velocity.magnitude * OptionsManager.speedMultiplier;

		if(velocity > 5f){
			GameManager.Log("Ouch, you died in 3D at " + velocity, null);
			Die();	
		}
	}

	private void OnCollisionEnter2D(Collision2D col) {
		if(!isAlive) return;

		float velocity = col.relativeVelocity.magnitude * OptionsManager.speedMultiplier;
		bool hullStruck = false;
		for(int i = 0; i < col.contacts.Length; i++){
			// hullStruck is true when one of the ship's own colliders tagged Hull took the contact.
			if(col.contacts[i].otherCollider.gameObject.CompareTag("Hull")){
				hullStruck = true;
				break;
			}
		}

		// Enemy shots always kill. Other hits kill above 25, or above 5 when the hull took the
		// contact: 10 on the struts survives, but 10 on the hull kills.
		if(col.gameObject.layer == LayerMask.NameToLayer("EnemyProjectile")){
			Die();
		} else if(velocity > 25f){
			Die();
		} else if(velocity > 5f && hullStruck) {
			Die();
		}
	}

	private void OnParticleCollision (GameObject other) {
		if(other.layer == LayerMask.NameToLayer("MeteorShower")){
			Die();
		}
	}
	#endregion
	
	#region External Functions
	public void ApplyGravity(Vector2 dir, float g) {
		// Several sources add up within one physics step.
		currentGravity += dir * g;
	}

	public bool Refuel(float v){
		// Returns false when the tank is already full. Otherwise it adds and clamps, so 95 + 10
		// with a max of 100 gives 100 and returns true.
		if(currentFuel < maxFuel){
			currentFuel = Mathf.Clamp(currentFuel + v, 0, maxFuel);
			return true;
		}
		return false;
	}

	public void SetStartingFuel() {
		fuelAtStart = currentFuel;
	}
	
	public void Reset(){
		// Recording the reset time cancels a pending self-destruct; canControl is not restored
		// here.
		lastResetTime = Time.time;
		isAlive = true;
		currentFuel = fuelAtStart;
		rigid.drag = vacuumDrag;
		// The restored fuel is also stored in PlayerPrefs under Fuel.
		PlayerPrefs.SetFloat("Fuel", currentFuel);
		PlayerPrefs.Save();
		if(!model.activeSelf){
			model.SetActive(true);
		}
		GameManager.SetHull(true);
	}

	public void SetAsGhost() {
		Collider[] cols = GetComponentsInChildren<Collider>();
		foreach(var c in cols){
			Destroy(c);
		}

		Collider2D[] cols2d = GetComponentsInChildren<Collider2D>();
		foreach(var c in cols2d){
			Destroy(c);
		}

		Destroy(GetComponentInChildren<Rigidbody>());
		Destroy(GetComponentInChildren<Rigidbody2D>());
		Destroy(GetComponentInChildren<ShipWeapon>());
		Destroy(GetComponentInChildren<WeaponAudio>());

		LandingStrut[] struts = GetComponentsInChildren<LandingStrut>();
		foreach(var s in struts){
			Destroy(s);
		}

		// Disabling this component after stripping physics, colliders, weapon and struts stops
		// Update and FixedUpdate.
		enabled = false;
	}
	#endregion
	
	#region Helper Properties
	/// <summary>
	/// CanControl reads false while dead even if the flag is set; the setter changes only the flag.
	/// </summary>
	public bool CanControl { get { return canControl && isAlive; } set { canControl = value; } }
	public bool Alive { get { return isAlive; } }
	public float Speed { get { return rigid.velocity.magnitude * OptionsManager.speedMultiplier; } }
	public bool HasFuel {get{ return currentFuel > 0; } }
	/// <summary>
	/// True while alive and while no strut has left a pad since the last landing.
	/// </summary>
	public bool LandingGood { get { if(!landingDeparture && isAlive) return true; return false; } }
	public LandingStrut[] Struts { get { return struts; } }
	public Vector3 InputDir { get { return inputDir; } }
	public float LastReset { get { return lastResetTime; } }
	#endregion
}
