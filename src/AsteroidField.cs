/*
 * Builds asteroid fields as children of the singleton and fills them with asteroids. SetSpawns
 * makes one empty field object per position, each with a warning marker and a trigger circle
 * collider, and stores the positions and field transforms in static arrays. GenerateFields reads
 * those arrays, so it must run after SetSpawns. It scatters randomly rotated prefab copies around
 * each spawn point and parents them to that field. ClearFields destroys the field objects along
 * with their asteroids.
 */
using UnityEngine;

public class AsteroidField : Singleton<AsteroidField> {

    public GameObject[] prefabs;
    static Vector2[] spawns;
    public int maxAsteroids = 75;
    public int asteroidCount = 50;
    public float radius = 40f;
    static Transform[] kids;

    public static void SetSpawns(Vector2[] pos)
    {
        // Fields left over from an earlier call are destroyed first, so calling this again
        // replaces the old fields.
        ClearFields();
        kids = new Transform[pos.Length];
        for(int i = 0; i < pos.Length; i++)
        {
            GameObject go = new GameObject("Asteroid Field " + i.ToString());
            kids[i] = go.transform;
            kids[i].position = pos[i];
            kids[i].SetParent(Instance.transform);
            WarningObject wo = kids[i].gameObject.AddComponent<WarningObject>();
            if(wo != null)
            {
                wo.warningText = "ASTEROID FIELD DETECTED";
            }
            CircleCollider2D cl = kids[i].gameObject.AddComponent<CircleCollider2D>();
            if (cl != null)
            {
                cl.radius = Instance.radius;
                cl.isTrigger = true;
            }
        }

        spawns = pos;
    }

    public static void GenerateFields(float rad = 25f)
    {
        // Walk the array and generate this many asteroids per field
        Vector3 pos;
        Quaternion rot;
        GameObject asteroid;
        int tries = 0;
        float dist = 0f;
        Instance.radius = rad;
        // The asteroid count grows with the radius up to the cap: the default 25 gives 25
        // asteroids per field, and 100 gives maxAsteroids, which is 75.
        Instance.asteroidCount = Mathf.Min((int)rad, Instance.maxAsteroids);
        for (int i = 0; i < spawns.Length; i++)
        {
            for (int a = 0; a < Instance.asteroidCount; a++)
            {
                rot = Quaternion.Euler(new Vector3(Random.value * 360f, Random.value * 360f, Random.value * 360f));
                pos = spawns[i] + (Random.insideUnitCircle * rad);

                // Retries are checked against one existing asteroid at a time, so a later redraw
                // can land close to an asteroid that was checked before.
                for (int j = 0; j < kids[i].childCount; j++)
                {
                    tries = 0;
                    dist = (pos - kids[i].GetChild(j).position).sqrMagnitude;
                    // Squared distances avoid a square root; a draw closer than 5 units is redrawn
                    // at most five times.
                    while(tries < 5 && dist < (5f * 5f))
                    {
                        pos = spawns[i] + (Random.insideUnitCircle * rad);
                        dist = (pos - kids[i].GetChild(j).position).sqrMagnitude;
                        tries++;
                    }
                }

                // Instantiate and add
                asteroid = Instantiate(Instance.prefabs[Random.Range(0, Instance.prefabs.Length)], pos, rot);
                asteroid.transform.SetParent(kids[i], true);
            }

            // GetComponentInChildren checks the field object itself first, which finds its own
            // trigger. Its radius then reaches 5 units past the scatter area, so 25 becomes 30.
            kids[i].GetComponentInChildren<CircleCollider2D>().radius = rad + 5;
        }
    }

    public static void ClearFields()
    {
        if (kids != null)
        {
            for (int i = 0; i < kids.Length; i++)
            {
                if (kids[i] != null)
                    Destroy(kids[i].gameObject);
            }
        }
    }
}
