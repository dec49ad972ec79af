/*
 * Draws the ship's predicted path as a line of samples points spread over predictionTime seconds.
 * Each point steps from the previous one by its velocity plus the summed pull of the
 * GravityObjects found by UpdateObjects. The line turns red when a segment hits a collider outside
 * the Ship layer. The component starts disabled, so it stays idle until it is enabled and shown.
 */
using UnityEngine;

public class PredictionLine : MonoBehaviour {

    LineRenderer line;
    GravityObject[] gravs;
    Ship ship;
    public int samples = 20;
    public float predictionTime = 5f;
    Vector2[] v;
    Vector2[] g;
    Vector2[] p;
    float sampleRate;
    int ndx;
    Vector2[] history;

	// Use this for initialization
	void Start () {
        line = GetComponent<LineRenderer>();
        ship = GetComponentInParent<Ship>();
        line.SetVertexCount(samples);
        line.useWorldSpace = true;
        v = new Vector2[samples];
        g = new Vector2[samples];
        p = new Vector2[samples];
        // The defaults give 5 / 20 = 0.25 seconds per sample.
        sampleRate = predictionTime / samples;

        UpdateObjects();

        // Turning itself off here keeps FixedUpdate from running until another script enables the
        // component.
        enabled = false;
        line.enabled = false;
	}

    void FixedUpdate()
    {
        // Use this to word our magic
        UpdateSamples();
        CollisionChecks();
    }

    /// <summary>
    /// Samples the positions by historical weighting
    /// Not currently used
    /// </summary>
    void SampleByHistory()
    {
        if (history == null)
        {
            history = new Vector2[samples];

            for (int i = 0; i < samples; i++)
            {
                history[i] = Vector2.zero;
            }
        }

        // This fills a ring buffer of per-step displacements, and ndx wraps back to zero after
        // samples entries.
        history[ndx] = ship.rigid.velocity * sampleRate;

        ndx++;
        if (ndx >= samples)
        {
            ndx = 0;
        }
    }

    void UpdateSamples()
    {
        p[0] = ship.transform.position.Get2D();
        g[0] = Vector2.zero;
        for (int i = 0; i < gravs.Length; i++)
        {
            g[0] += gravs[i].CalculateGravityFrom(p[0]);
        }

        v[0] = ship.rigid.velocity;
        for (int i = 1; i < samples; i++)
        {
            p[i] = p[i - 1] + ((v[i - 1] + g[i - 1]) * sampleRate);
            g[i] = Vector2.zero;
            for (int j = 0; j < gravs.Length; j++)
            {
                g[i] += gravs[j].CalculateGravityFrom(p[i]);
            }

            // The derived velocity equals the previous velocity plus the previous gravity term, so
            // the pull builds up along the path.
            v[i] = (p[i] - p[i - 1]) / sampleRate;
        }

        for (int i = 0; i < samples; i++)
        {
            line.SetPosition(i, p[i]);
        }
    }

    void CollisionChecks()
    {
        Color c = Color.cyan;
        RaycastHit2D hit;
        // The loop starts at 2, so the first segment next to the ship is never tested.
        for(int i = 2; i < samples; i++)
        {
            hit = Physics2D.Raycast(p[i - 1], p[i] - p[i-1], (p[i] - p[i-1]).magnitude, ~(1 << LayerMask.NameToLayer("Ship")));
            if (hit.collider != null)
            {
                c = Color.red;
                break;
            }
        }

        line.SetColors(c, Color.white);
    }

    public void Show(bool enable = true) { line.enabled = enable; }

    public void UpdateObjects()
    {
        // The set of gravity sources is fixed until this is called again.
        gravs = FindObjectsOfType<GravityObject>();
    }
}
