/*
 * Spawns one planet at a given position, choosing its kind at random from PlanetType while
 * excluding kinds already held by the passed planets. Create draws the kind and hands off to the
 * matching per-kind helper, which clones a random prefab from that kind's array on the singleton
 * instance. Create then positions the result and stamps the kind onto its Planet component so that
 * later calls can exclude it.
 */
using UnityEngine;

public class PlanetGenerator : Singleton<PlanetGenerator>
{
    public GameObject[] prefabs;

    [Header("Terran")]
    public GameObject[] terranPrefab;
    public Vector2 terranScaleRange = new Vector2(0.8f, 1.1f);
    public Vector2 terranGravityRange = new Vector2(5,10);
    public Color iceMin = Color.white;
    public Color iceMax = Color.white;
    public Color grassMin = Color.white;
    public Color grassMax = Color.white;
    public Color rockMin = Color.white;
    public Color rockMax = Color.white;
    public Color waterMin = Color.white;
    public Color waterMax = Color.white;
    [Header("Moon")]
    public GameObject[] moonPrefab;
    public Vector2 moonScaleRange = new Vector2(0.8f, 1.1f);
    public Vector2 moonGravityRange = new Vector2(2, 6);
    public Color moonMin = Color.white;
    public Color moonMax = Color.white;

    [Header("Lava")]
    public GameObject[] lavaPrefab;
    public Vector2 lavaScaleRange = new Vector2(0.8f, 1.1f);
    public Vector2 lavaGravityRange = new Vector2(4, 12);
    public Color lavaMin = Color.white;
    public Color lavaMax = Color.white;
    public Color lavaRockMin = Color.white;
    public Color lavaRockMax = Color.white;
    [Header("Desert")]
    public GameObject[] desertPrefab;
    public Vector2 desertScaleRange = new Vector2(0.8f, 1.1f);
    public Vector2 desertGravityRange = new Vector2(4, 9);
    public Color sandMin = Color.white;
    public Color sandMax = Color.white;
    [Header("Gas")]
    public GameObject[] gasPrefab;
    public Vector2 gasScaleRange = new Vector2(0.8f, 1.1f);
    public Vector2 gasGravityRange = new Vector2(7, 15);
    [Header("Asteroid")]
    public GameObject[] asteroidPrefab;
    public Vector2 asteroidScaleRange = new Vector2(0.8f, 1.1f);
    public Color asteroidMin = Color.white;
    public Color asteroidMax = Color.white;

    public static Transform Create(Vector3 pos, Planet[] existing)
    {
        PlanetType type = PlanetType.Asteroid;
        Transform planet = null;
        bool invalid = true;

        while(invalid)
        {
            // The name count sets the draw range: with six members, Random.Range(0, 6) yields 0 to
            // 5 because the integer overload excludes its maximum, and the cast below relies on
            // values running contiguously from 0.
            int typeCount = System.Enum.GetNames(typeof(PlanetType)).Length;
            int typeIndex = Random.Range(0, typeCount);
            type = (PlanetType)typeIndex;

            // Redraws until the kind matches no existing planet, skipping null entries; for
            // example, with Terran and Gas present, draws of 0 or 4 loop again.
            invalid = false;
            foreach (Planet p in existing)
                if (p != null && p.planetType == type) invalid = true;
        }
        
        if (type == PlanetType.Asteroid) planet = CreateAsteroid();
        if (type == PlanetType.Desert) planet = CreateDesert();
        if (type == PlanetType.Gas) planet = CreateGas();
        if (type == PlanetType.Lava) planet = CreateLava();
        if (type == PlanetType.Moon) planet = CreateMoon();
        if (type == PlanetType.Terran) planet = CreateTerran();
        
        // A helper returns null when its prefab array is null or empty, in which case nothing is
        // positioned and the caller receives null.
        if (planet != null)
        {
            planet.position = pos;
            // Writing the chosen kind back means this planet, once it is in the array passed to a
            // later Create, blocks its kind from being drawn again.
            Planet p = planet.GetComponent<Planet>();
            if (p != null)
                p.planetType = type;
        }

        return planet;
    }

    /// <summary>
    /// Each helper follows the same pattern: bail out on a missing or empty array, otherwise clone
    /// one element picked uniformly at random and return its transform.
    /// </summary>
    static Transform CreateAsteroid()
    {
        if (Instance.asteroidPrefab == null)
            return null;

        if (Instance.asteroidPrefab.Length == 0)
            return null;

        // Arrays are read through Instance because these methods are static and have no object of
        // their own.
        GameObject g = GameObject.Instantiate(Instance.asteroidPrefab[Random.Range(0, Instance.asteroidPrefab.Length)]);
        return g.transform;
    }
    static Transform CreateDesert()
    {
        if (Instance.desertPrefab == null)
            return null;

        if (Instance.desertPrefab.Length == 0)
            return null;

        GameObject g = GameObject.Instantiate(Instance.desertPrefab[Random.Range(0, Instance.desertPrefab.Length)]);
        return g.transform;
    }
    static Transform CreateGas()
    {
        if (Instance.gasPrefab == null)
            return null;

        if (Instance.gasPrefab.Length == 0)
            return null;

        GameObject g = GameObject.Instantiate(Instance.gasPrefab[Random.Range(0, Instance.gasPrefab.Length)]);
        return g.transform;
    }
    static Transform CreateLava()
    {
        if (Instance.lavaPrefab == null)
            return null;

        if (Instance.lavaPrefab.Length == 0)
            return null;

        GameObject g = GameObject.Instantiate(Instance.lavaPrefab[Random.Range(0, Instance.lavaPrefab.Length)]);

        return g.transform;
    }
    static Transform CreateMoon()
    {
        if (Instance.moonPrefab == null)
            return null;

        if (Instance.moonPrefab.Length == 0)
            return null;

        GameObject g = GameObject.Instantiate(Instance.moonPrefab[Random.Range(0, Instance.moonPrefab.Length)]);

        return g.transform;
    }
    static Transform CreateTerran()
    {
        if (Instance.terranPrefab == null)
            return null;

        if (Instance.terranPrefab.Length == 0)
            return null;

        GameObject g = GameObject.Instantiate(Instance.terranPrefab[Random.Range(0, Instance.terranPrefab.Length)]);

        return g.transform;
    }

    /// <summary>
    /// The explicit values 0 to 5 match the indices drawn in Create; a new kind also needs its own
    /// helper and a dispatch line there, or Create returns null for it.
    /// </summary>
    public enum PlanetType
    {
        Terran=0,
        Moon=1,
        Lava=2,
        Desert=3,
        Gas=4,
        Asteroid=5
    }
}
