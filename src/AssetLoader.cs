/*
 * Shows a loading screen for at least minDelay seconds and then loads the scene that follows the
 * active one in build order. Start runs two coroutines side by side. BeginLoading waits one frame,
 * fills the progress bar and starts NextScene through LoadComplete. BeginTimer adds up frame time
 * and sets delaySatisfied. NextScene checks that flag every frame, so the scene change waits for
 * whichever of the two finishes last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AssetLoader : MonoBehaviour
{
	[SerializeField]
	private Slider progressBar;
	
	[SerializeField]
	private string[] fileLocations;
	
	[SerializeField]
	private float minDelay = 3.6f;
	
	void Start()
	{
		StartCoroutine(BeginLoading());
		StartCoroutine(BeginTimer());
	}
	
	IEnumerator BeginLoading()
	{
		yield return null;
		
		if (progressBar != null)
		{
			progressBar.value = 100;
		}
		LoadComplete();
		yield return null;
	}
	
	void LoadShipBundle()
	{
		string[] names = bundle.GetAllAssetNames();
		
		List<GameObject> assets = new List<GameObject>();
		
		for (int i = 0; i < names.Length; i++)
		{
			assets.Add(bundle.LoadAsset<GameObject>(names[i]));
		}
		
		GameManager.Instance.shipPrefabs = assets.ToArray();
	}
	
	void LoadAudioBundle()
	{
		string[] names = bundle.GetAllAssetNames(); // Load assets using aasset bundle
		
		AudioClip[] gameTracks = new AudioClip[4];
		
		for (int i = 0; i < names.Length; i++)
		{
			if (i < 4)
			{
				gameTracks[i] = bundle.LoadAsset<AudioClip>(names[i]);
			}
			else
			{
				AudioManager.Instance.menuTrack = bundle.LoadAsset<AudioClip>(names[i]);
			}
		}
		
		AudioManager.Instance.gameTracks = gameTracks;
	}
	
	void LoadComplete()
	{
		StartCoroutine(NextScene());
	}
	
	void AssignAssets()
	{
	}
	
	IEnumerator BeginTimer()
	{
		float t = 0f;
		// The loop adds deltaTime once per frame, so with minDelay 3.6 at 60 fps it ends after
		// about 216 frames.
		while (t < minDelay)
		{
			yield return new WaitForEndOfFrame();
			t += Time.deltaTime;
		}
		delaySatisfied = true;
	}
	
	bool delaySatisfied;
	
	IEnumerator NextScene()
	{
		while (!delaySatisfied)
		{
			yield return new WaitForEndOfFrame();
		}
		// LoadingUtil.BeginLoad runs first, then one second passes before the load. The target is
		// the current buildIndex plus one, so scene 0 leads to scene 1.
		LoadingUtil.BeginLoad();
		yield return new WaitForSeconds(1f);
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
	}
	
	AssetBundle bundle;

}
