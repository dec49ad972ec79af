/*
 * Pulls the player ship toward this object on each physics step while the game runs. The force
 * falls off linearly from gravity at the centre to zero at wellSize. CalculateGravityFrom applies
 * the same falloff to any point, and the prediction line uses it.
 */
using UnityEngine;

public class GravityObject : MonoBehaviour {

    [HideInInspector]
    public Transform tr;
    public float wellSize = 75f;
    Vector2 gravityDir = Vector2.zero;
    public float gravity = 1f;
    float force;
    public float Gravity
    {
        get { return gravity; }
        set { gravity = value; }
    }

    void Awake()
    {
        tr = transform;
    }

    void FixedUpdate()
    {
        if (!GameManager.Running || GameManager.Player == null)
            return;

        // This points from the player to the object, so the pull is toward the object.
        gravityDir = (tr.position - GameManager.Player.position).Get2D();
        CalculateGravitationalForces();
        if(force > 0f)
        {
            GameManager.PlayerShip.ApplyGravity(gravityDir.normalized, force);
        }
    }

    void OnDrawGizmos()
    {
        if(force > 0f)
        {
            Gizmos.DrawWireSphere(tr.position, wellSize);
        }
    }

    void CalculateGravitationalForces()
    {
        // For a positive gravity this gives gravity × (1 − distance/wellSize). With gravity 1,
        // wellSize 75 and distance 30, the force is 0.6, and it is zero from 75 outward.
        force = Mathf.MoveTowards(gravity, 0f, Mathf.Clamp01(gravityDir.magnitude / wellSize) * gravity);
    }

    public Vector2 CalculateGravityFrom(Vector2 pos)
    {
        Vector2 g = tr.position.Get2D() - pos;
        return g.normalized * Mathf.MoveTowards(gravity, 0f, Mathf.Clamp01(g.magnitude / wellSize) * gravity);
    }
}
