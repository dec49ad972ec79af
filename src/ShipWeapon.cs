/*
 * Fires the ship's weapon while other code keeps isFiring set. Each shot spawns a muzzle effect
 * and a projectile at the ship's position and rotation, then plays the shot sound. Firing is
 * cleared whenever the game stops running.
 */
using UnityEngine;

public class ShipWeapon : MonoBehaviour {
    public Transform projectile;
    public Transform muzzle;
    public Transform impact;

    public bool isFiring = false;

    private float fireRate = 0.5f;
    private float lastFired = 0f;
    private WeaponAudio weapAudio;
	
	void Start () {
        weapAudio = GetComponent<WeaponAudio>();
	}
	
	void Update () {
        if (!GameManager.Running && isFiring) {
            isFiring = false;
        }

        if (isFiring) {
            DoFire();
        }
	}

    void DoFire() {
        // Limits fire to one shot per fireRate seconds: after a shot at 10.0, calls before 10.5 do
        // nothing.
        if (Time.time - lastFired < fireRate)
            return;
        lastFired = Time.time;

        Instantiate(muzzle, transform.position, transform.rotation);
        Instantiate(projectile, transform.position, transform.rotation);

        weapAudio.PlayShot();
    }

    public void PlayImpact(Vector3 pos, Quaternion rot) {
        Instantiate(impact, pos, rot);
        weapAudio.PlayHit();
    }
}
