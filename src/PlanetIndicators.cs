/*
 * Points a HUD arrow from the player toward the nearest planet whose landing pad has not been
 * landed on, and labels it with the distance. UpdateIndicators fills the static planets array from
 * the scene. Start creates the six arrows, and each arrow is tied to a planet by sharing its
 * index. While the game runs, LateUpdate first picks the one arrow to show in UpdateActive and
 * then places, turns and labels it in UpdatePositions. Clear hides every arrow and resets its
 * color.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlanetIndicators : Singleton<PlanetIndicators>
{
	public Transform cam;
	public GameObject indicatorPrefab;
	public float indicatorDistance = 100f;
	public float textDistance = 20f;
	
	/// <summary>
	/// These arrays are static so that the static UpdateIndicators, Clear and CreateIndicators can
	/// reach them. Start fills indicators, and UpdateIndicators replaces planets.
	/// </summary>
	private static Transform[] planets;
	private static RectTransform[] indicators;
	
	private SortedDictionary<float, RectTransform> sortedIndicators = new SortedDictionary<float, RectTransform>();
	
	void Start()
	{
		// One arrow per planet a level can have (six from level 11); indicator i pairs with planet i.
		indicators = new RectTransform[6];
		for (int i = 0; i < indicators.Length; i++)
		{
			GameObject go = Instantiate(indicatorPrefab);
			indicators[i] = go.GetComponent<RectTransform>();
			indicators[i].SetParent(transform, false);
			indicators[i].gameObject.SetActive(false);
			indicators[i].SetAsFirstSibling(); // keep on bottom
		}
		if (cam == null)
		{
			// If no camera transform is assigned, the first Camera found is used.
			cam = FindObjectOfType<Camera>().transform;
		}
	}
	
	void LateUpdate()
	{
		if (GameManager.Running)
		{
			UpdateActive();
			UpdatePositions();
		}
	}
	
	void UpdateActive()
	{
		float dist = 0f;
		// Acts as the starting best distance. Without a player, Distance returns 999 for every
		// planet, so the strict comparison keeps the first pending planet.
		float highest = 99999f;
		
		RectTransform active = null;
		
		Planet planet = null;
		
		if (planets != null)
		{
			for (int i = 0; i < planets.Length; i++)
			{
				if (planets[i] == null) continue;
				
				planet = planets[i].GetComponent<Planet>();
				
				// Skips planets already landed on, so the arrow moves on to the nearest planet not
				// yet visited.
				if (planet == null || planet.landingPad == null || planet.landingPad.landedOn)
				{
					continue;
				}
				 
				dist = Distance(planets[i]);
				if (dist < highest)
				{
					highest = dist;
					// Uses the planet's own index into the indicator array.
					active = indicators[i];
				}
			}
		}
		
		if (active == null) // when there are no more planets to go to, disable indicators.
		{
			for (int i = 0; i < indicators.Length; i++)
			{
				indicators[i].gameObject.SetActive(false);
			}
		}
		else
		{
			for (int i = 0; i < indicators.Length; i++)
			{
				// Shows only the chosen arrow and hides all the others.
				indicators[i].gameObject.SetActive(indicators[i] == active);
			}
		}
	}
	
	void UpdatePositions()
	{
		for (int i = 0; i < indicators.Length; i++)
		{
			// The active check runs first, so planets[i] is read only for arrows that were
			// switched on for an index below planets.Length.
			if (!indicators[i].gameObject.activeInHierarchy || planets[i] == null) continue;
			
			// position
			indicators[i].anchoredPosition = cam.InverseTransformDirection(DirectionTo(planets[i])) * indicatorDistance;
			
			// rotation
			indicators[i].rotation = Quaternion.LookRotation(Vector3.forward, cam.InverseTransformDirection(DirectionTo(planets[i])));
			
			// color
			if (planets[i].GetComponent<Planet>().landingPad.landedOn)
			{
				indicators[i].GetComponent<PlanetIndicator>().SetImageColor(Color.cyan);
			}
			
			// text
			indicators[i].GetComponent<PlanetIndicator>().SetDistanceText(Distance(planets[i]).ToString("F0"));
			// The label sits textDistance along the arrow's rotated up axis, and its world
			// rotation is reset so the text stays upright while the arrow turns.
			indicators[i].GetComponentInChildren<Text>().rectTransform.anchoredPosition = Vector2.up * textDistance;
			indicators[i].GetComponentInChildren<Text>().rectTransform.rotation = Quaternion.identity;
		}
	}
	
	Vector3 DirectionTo(Transform tr)
	{
		// With no player, the direction is zero and the distance is 999.
		if (GameManager.Player == null) return Vector3.zero;
		return (tr.position - GameManager.Player.position).normalized;
	}
	
	float Distance(Transform tr)
	{
		if (GameManager.Player == null) return 999f;
		return (tr.position - GameManager.Player.position).magnitude;
	}
	
	public static void UpdateIndicators()
	{
		// The pairing follows the order FindObjectsOfType returns, so planet i keeps arrow i until
		// the next call.
		Planet[] planetObjects = FindObjectsOfType<Planet>();
		
		planets = new Transform[planetObjects.Length];
		for (int i = 0; i < planetObjects.Length; i++)
		{
			planets[i] = planetObjects[i].transform;
		}
		
		CreateIndicators();
	}
	
	public static void Clear()
	{
		// Also returns the color to white, which undoes the cyan used for landed planets.
		for (int i = 0; i < indicators.Length; i++)
		{
			indicators[i].gameObject.SetActive(false);
			indicators[i].GetComponent<PlanetIndicator>().SetImageColor(Color.white);
		}
	}
	
	static void CreateIndicators()
	{
		// Does nothing if Start has not created the arrows yet.
		if (indicators != null && indicators.Length > 0)
		{
			for (int i = 0; i < indicators.Length; i++)
			{
				// Turns on one arrow per planet; the next UpdateActive narrows this to one.
				indicators[i].gameObject.SetActive(i < planets.Length);
			}
		}
	}
}
