/*
 * Destroys its own GameObject delay seconds after Start. Changing delay after Start has no effect,
 * because the value is read once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AutoDestroy : MonoBehaviour
{
	public float delay = 1.1f;

    void Start()
    {
		StartCoroutine(DestroyTime(delay));
    }

	IEnumerator DestroyTime(float d)
	{
		yield return new WaitForSeconds(d);
		Destroy(gameObject);
	}
}
