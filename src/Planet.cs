/*
 * Places one landing pad at a randomly chosen child of lpSpawnParent when the planet starts, and
 * reports the planet complete once that pad has been landed on.
 */
using UnityEngine;

public class Planet : MonoBehaviour {

	#region Public Variables
	public GameObject lpObject;
	public Transform lpSpawnParent;
	[HideInInspector]
	public PlanetGenerator.PlanetType planetType = PlanetGenerator.PlanetType.Asteroid;
	[HideInInspector]
	public LandingPad landingPad;
	public AudioClip[] ambientAudio;
	#endregion

	#region Private Variables

	private AudioSource aSource;
	private AudioClip selectedClip;
	private float audioDistance = 30.0f;
	private float checkTime = 1.0f;
	private float lastCheck = 0.0f;
	private bool ambientEnabled = false;

	#endregion

	#region Built in methods

	void Start()
	{
		// spawn the landing pad
		int landingNdx = Random.Range(0, lpSpawnParent.childCount);
		// Random.Range with int bounds excludes the maximum, so the index covers children
		// 0..childCount-1; parenting keeps the pad attached to that spawn point.
		GameObject newLP = Instantiate(lpObject, lpSpawnParent.GetChild(landingNdx).position, lpSpawnParent.GetChild(landingNdx).rotation);
		landingPad = newLP.GetComponent<LandingPad>();
		newLP.transform.SetParent(lpSpawnParent.GetChild(landingNdx));
	}

	public bool Complete
	{
		get
		{
			// Reads the pad's landedOn flag, which Refuel sets, so Start must have created the pad
			// first.
			return landingPad.landedOn;
		}
	}

	#endregion
}
