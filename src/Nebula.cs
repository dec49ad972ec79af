/*
 * On Start, scales each child of nebulaParent randomly and scatters it inside a sphere around this
 * object. The sphere's radius is half the GravityObject well size.
 */
using UnityEngine;

public class Nebula : MonoBehaviour
{
    public Transform nebulaParent;
    public Vector2 scaleRange = new Vector2(1.5f, 1.75f);
    GravityObject go;
    float radius = 50f;

	// Use this for initialization
	void Start ()
    {
        go = GetComponent<GravityObject>();
        // A GravityObject must be on the same object; a well size of 75 gives a radius of 37.5.
        radius = go.wellSize * 0.5f;
        SetScale();
        PositionKids();
	}

    void SetScale()
    {
        foreach(Transform child in nebulaParent)
        {
            child.localScale = Vector3.one * Random.Range(scaleRange.x, scaleRange.y);
        }
    }

    void PositionKids()
    {
        foreach(Transform child in nebulaParent)
        {
            child.position = transform.position + (Random.insideUnitSphere * radius);
        }
    }
}
