/*
 * Drives an enemy that, once made visible, accelerates toward the player and shoots where the
 * player is expected to be. FixedUpdate is the only loop. It brakes when the enemy is inactive or
 * dead, the game is not running, or the player ship is dead. Otherwise, unless paused, it advances
 * the fire timer, steers and fires. Visible switches activity on, with a delayed switch-off. Pause
 * events freeze the enemy and its projectiles, and any collision destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UFO : MonoBehaviour {
    [Header("Physics")]
    public float thrust = 50f;
    public float topSpeed = 25f;
    public float deactivateDelay = 5f;

    public float projectileSpeed = 100f;
    public float fireRadius = 5f;
    public float fireRate = 5f;

    public float initialFireDelay = 2.5f;

    [Header("Visual")]
    public GameObject model;
    public GameObject destructionPrefab;

    [Header("Weapon")]
    public Transform projectile;
    public Transform muzzle;
    public Transform impact;

    private float lastFired = 0;
    private WeaponAudio weapAudio;

    [SerializeField]
    private bool active = false;
    private bool deactivating = false;
    private Rigidbody2D rigid;
    private bool _paused = false;
    private bool isAlive = true;
    private Vector3 pauseVelocity = Vector3.zero;
    /// <summary>
    /// Projectiles this enemy spawned, kept so a pause can reach them; destroyed entries are pruned
    /// before each use.
    /// </summary>
    private List<F3DProjectile> projectiles = new List<F3DProjectile>();

    void OnEnable () {
        PauseManager.OnPausedEvent += OnPaused;
    }
    void OnDisable () {
        PauseManager.OnPausedEvent -= OnPaused;
    }

    void Awake () {
        rigid = GetComponent<Rigidbody2D> ();
        weapAudio = GetComponent<WeaponAudio> ();
    }

    void FixedUpdate () {
        if (!active || !isAlive || !GameManager.Running || !GameManager.PlayerShip.Alive) {
            Stop();
        } else if (!_paused) {
            // Count time
            lastFired += Time.fixedDeltaTime;

            // Move toward player
            MoveTowardsPlayer();

            // Fire if possible
            Fire ();
        }
    }

    void OnCollisionEnter2D(Collision2D col) {
        Die();
    }

    public void Visible(bool visible = true) {
        if (visible) {
            active = true;
            // Presetting the timer makes the first shot come initialFireDelay seconds after
            // activation: with the defaults it starts at 2.5 and reaches fireRate 5 after 2.5
            // seconds.
            lastFired = fireRate - initialFireDelay;
            if (deactivating) {
                // Stopping by name works because the coroutine was started by name, and it cancels
                // a pending deactivation when the enemy reappears.
                StopCoroutine ("DelayedDeactivate");
                deactivating = false;
            }
        } else {
            if (!deactivating)
                StartCoroutine ("DelayedDeactivate");
        }
    }

    IEnumerator DelayedDeactivate () {
        deactivating = true;
        yield return new WaitForSeconds (deactivateDelay);
        active = false;
        yield return null;
        deactivating = false;
    }

    public void OnPaused(bool paused) {
        if (paused) {
            // Velocity is stored and zeroed so physics cannot move the enemy while paused, then
            // restored on resume.
            pauseVelocity = rigid.velocity;
            rigid.velocity = Vector3.zero;
        } else {
            rigid.velocity = pauseVelocity;
        }

        PauseProjectiles(paused);
        _paused = paused;
    }

    void MoveTowardsPlayer () {
        Vector3 forceVector = (GameManager.Player.position - transform.position).normalized * thrust * Time.fixedDeltaTime;
        // Force is added only while the speedMultiplier-scaled velocity plus the new force stays
        // below topSpeed. With thrust 50 and a 0.02 s step, the force has magnitude 1.
        if ((rigid.velocity * OptionsManager.speedMultiplier + (Vector2)forceVector).magnitude < topSpeed)
            rigid.AddForce (Toolbox.Get2D (forceVector));
    }

    void Stop () {
        // Brakes with a force opposite the velocity. At speed 10, thrust 50 and a 0.02 s step, the
        // factor is Clamp(10, 0, min(10, 1) * 0.02) = 0.02, giving a force of 0.2.
        rigid.AddForce (-rigid.velocity * Mathf.Clamp (rigid.velocity.magnitude, 0f, Mathf.Min (rigid.velocity.magnitude, thrust * Time.fixedDeltaTime) * Time.fixedDeltaTime));
    }

    void Fire() {
        if (lastFired < fireRate)
            return;

        // Predicted Aim
        Vector2 playerVelocity = GameManager.PlayerShip.rigid.velocity;
        float dist = (transform.position - GameManager.Player.position).magnitude;

        // Leads the target by the projectile's travel time: at distance 50 and projectileSpeed
        // 100, it aims where the player will be after 0.5 seconds.
        Vector2 predictedPos = Toolbox.Get2D(GameManager.Player.position) + playerVelocity * (dist / projectileSpeed);

        // Random Circle Aim
        predictedPos += Random.insideUnitCircle * fireRadius;

        DoFire(Quaternion.LookRotation ((new Vector3(predictedPos.x, predictedPos.y, 0f) - transform.position).normalized));
    }

    void DoFire(Quaternion dir) {
        if (lastFired < fireRate)
            return;
        lastFired = 0;

        Transform obj = Instantiate(projectile, transform.position, dir);
        if (obj != null) {
            AddProjectile(obj.gameObject);
        }

        weapAudio.PlayShot();
    }

    void AddProjectile(GameObject go) {
        ClearOldProjectiles();
        F3DProjectile proj = go.GetComponent<F3DProjectile>();
        if (proj != null) {
            projectiles.Add(proj);
        }
    }

    void ClearOldProjectiles () {
        List<F3DProjectile> tempList = new List<F3DProjectile>();
        for (int i = 0; i < projectiles.Count; ++i) {
            // Unity's overloaded null check is true for destroyed objects, so this drops
            // projectiles that have since been destroyed.
            if (projectiles[i] != null) {
                tempList.Add(projectiles[i]);
            }
        }
        projectiles = tempList;
    }

    void PauseProjectiles (bool paused) {
        ClearOldProjectiles();
        for (int i = 0; i < projectiles.Count; ++i) {
            if (projectiles[i] != null) {
                projectiles[i].Paused = paused;
            }
        }
    }

    public void PlayImpact(Vector3 pos, Quaternion rot) {
        Instantiate(impact, pos, rot);
        weapAudio.PlayHit();
    }

    void Die() {
        // Show Explosion
        if (destructionPrefab != null) {
            Instantiate(destructionPrefab, transform.position, Quaternion.identity);
        }

        model.SetActive(false);
        isAlive = false;
        Destroy(gameObject);
    }

    public bool IsAlive {
        get {
            return isAlive;
        }
    }
}
