/*
 * Builds a display-only planet for a 3D menu. Awake calls Init, which creates a planet at
 * planetParent with an empty Planet array, then parents and scales it. StripPlanet then removes
 * its RotateObject, GravityObject, rigidbodies, colliders and Planet components, so it no longer
 * moves or interacts.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu3D : MonoBehaviour {
	[SerializeField]
	private Transform planetParent;
	[SerializeField]
	private Transform shipParent;

	private GameObject planetGO;
	private List<GameObject> flames;

	[SerializeField]
	private float planetScale = 1f;
	[SerializeField]
	private float shipScale = 25f;

	void Awake(){
		Init();
	}

	void Init(){
		var transform = PlanetGenerator.Create(planetParent.position, new Planet[0]);
		transform.SetParent(planetParent);
		planetGO = transform.gameObject;
		// Scale is set after parenting, so planetScale is relative to planetParent.
		transform.localScale = Vector3.one * planetScale;

		StripPlanet();
	}

	void StripPlanet(){
		// GetComponentInChildren removes only the first match of each of these types, while every
		// 3D and 2D collider is removed. Destroy takes effect at the end of the frame.
		Destroy(planetGO.GetComponentInChildren<RotateObject>());
		Destroy(planetGO.GetComponentInChildren<GravityObject>());
		Destroy(planetGO.GetComponentInChildren<Rigidbody>());
		Destroy(planetGO.GetComponentInChildren<Rigidbody2D>());
		Collider[] cols = planetGO.GetComponentsInChildren<Collider>();
		foreach(var c in cols){
			Destroy(c);
		}

		Collider2D[] cols2d = planetGO.GetComponentsInChildren<Collider2D>();
		foreach(var c in cols2d){
			Destroy(c);
		}

		Destroy(planetGO.GetComponentInChildren<Planet>());
	}

	void StripShip(Ship ship){
		ship.SetAsGhost();

		flames = new List<GameObject>();
		FindChildren(ship.transform, "flame2");
		for(int i = 0; i < flames.Count; i++){
			if(flames[i] != null){
				Destroy(flames[i]);
			}
		}
		Destroy(ship);
	}

	void FindChildren(Transform tr, string childName){
		childName = childName.ToLower();
		if(tr.name.ToLower().Contains(childName)){
			flames.Add(tr.gameObject);
		}

		for(int i = 0; i < tr.childCount; i++){
			if(tr.GetChild(i).name.ToLower().Contains(childName)){
				flames.Add(tr.GetChild(i).gameObject);
			}

			if(tr.GetChild(i).childCount > 0){
				FindChildren(tr.GetChild(i), childName);
			}
		}

	}
}
