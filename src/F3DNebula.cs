using UnityEngine;

public class F3DNebula : MonoBehaviour {

    public Vector2 scaleRange = new Vector2(200, 500);
    public Vector2 posRange = new Vector2(-2000, 2000);

	// Use this for initialization
	void Start () {
        SetScale();
    }
	
	// Update is called once per frame
	void Update () {
        // Drifts toward negative z at 1000 units per second; below posRange.x it wraps to
        // posRange.y with a new rotation and scale.
        transform.position -= Vector3.forward * Time.deltaTime * 1000f;
        if(transform.position.z < posRange.x)
        {
            Vector3 pos = transform.position;
            pos.z = posRange.y;
            transform.position = pos;
            transform.rotation = Random.rotation;

            SetScale();
        }
	}

    void SetScale()
    {
        transform.localScale = Vector3.one * Random.Range(scaleRange.x, scaleRange.y);
    }
}
