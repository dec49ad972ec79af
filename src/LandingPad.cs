/*
 * Refuels a ship landed on it from a limited supply, plays refuel and done sounds, awards a
 * landing credit on first use and parents the ship to itself. Update drains fuel while refueling
 * and stops otherwise; Departure unparents the ship and Reset restores the pad.
 */
using UnityEngine;

public class LandingPad : MonoBehaviour {

	public Transform spawnPos;
	public AudioClip refuelAudio;
	public AudioClip fuelDone;
	public float fuelAvailable = 100.0f;
	public float fuelRate = 10.0f;

	private float fuelRemaining;
	private float fuelAudioDelay = 0.1f;
	private bool refueling = false;
	private bool hasBeenUsed = false;

	private Ship ship;
	private float lastFuelStop, lastFuelStart;

 	private void Start()
 	{
 		fuelRemaining = fuelAvailable;
 	}

	private void Update()
	{
		if (refueling && !GameManager.Paused && ship != null && HasFuel)
 		{
 			// Fuel flows at fuelRate per second, e.g. 10 per second empties a 100 supply in 10
 			// seconds; a false return from Ship.Refuel ends the session.
 			if (ship.Refuel(fuelRate * Time.deltaTime))
			{
				fuelRemaining -= fuelRate * Time.deltaTime;
			}
			else
			{
				StopFueling();
			}
 		}
 		else
 		{
 			// Called every frame while not refueling; StopFueling then returns at once.
 			StopFueling();
 		}
	}

 	public void Refuel(Ship s)
 	{
 		if (HasFuel)
 		{
 			StartFueling();
 		}
 		ship = s;
 		// Credit is given only on the first landing, until Reset or landedOn clears the flag.
 		if (!hasBeenUsed)
 		{
			GameManager.LandingCredit();
		}
		hasBeenUsed = true;
 		if (ship.transform.parent != transform)
 		{
 			ship.transform.SetParent(transform);
 		}
 	}

 	// unparent the ship
 	public void Departure()
 	{
 		StopFueling();
 		if (ship != null)
 		{
 			ship.transform.SetParent(null);
 		}
 	}

 	// resets is hasBeenUsed
 	public void Reset()
 	{
 		AudioManager.StopClip(refuelAudio);
 		refueling = false;
 		hasBeenUsed = false;
 		fuelRemaining = fuelAvailable;
 	}

 	private void StartFueling()
 	{
 		if (refueling)
 		{
 			return;
 		}
 		refueling = true;
 		AudioManager.PlayClip(refuelAudio);
 		lastFuelStart = Time.time;
 	}

 	private void StopFueling()
 	{
 		if (!refueling)
 		{
 			return;
 		}
 		refueling = false;
 		AudioManager.StopClip(refuelAudio);
 		// The done sound is skipped if the last stop or start was under fuelAudioDelay (0.1 s)
 		// ago, so quick start-stop touches stay quiet.
 		if (Time.time - lastFuelStop >= fuelAudioDelay && Time.time - lastFuelStart >= fuelAudioDelay)
 		{
 			AudioManager.PlayClip(fuelDone);
 		}
 		lastFuelStop = Time.time;
 	}

 	private bool HasFuel
 	{
 		get
 		{
 			return fuelRemaining > 0.0f;
 		}
 	}

 	public bool landedOn
	{
		get
		{
			return hasBeenUsed;
		}
		set
		{
			hasBeenUsed = value;
		}
	}
}
