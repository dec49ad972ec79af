/*
 * Plays weapon sounds through AudioManager: the single shot clip, or a hit clip picked at random
 * from hits.
 */
using UnityEngine;

public class WeaponAudio : MonoBehaviour {
    public AudioClip[] hits;
    public AudioClip shot;
    public float delay = 0.1f;
    public float hitDelay = 0.1f;

    public void PlayShot() {
        AudioManager.PlayClip(shot, false);
    }

    public void PlayHit() {
        AudioManager.PlayClip(hits[Random.Range(0,hits.Length)], false);
    }
}
