/*
 * Stores only the latest contact reported to this strut, replacing any earlier one, and passes its
 * touching flag to GameManager tagged by side; IsTouching and LandingPad read that stored contact
 * back.
 */
using UnityEngine;

public class LandingStrut : MonoBehaviour
{
    public bool rightStrut = true;
    private LandingEvent landEvent;
    public Transform touchPoint;

    public void Touching(GameObject go, float t, bool b = true)
    {
        landEvent = default(LandingEvent);
        landEvent.touching = b;
        landEvent.touchedObject = go;
        landEvent.time = t;

        GameManager.SetLanding(rightStrut, b);
    }

    public bool IsTouching { get { return landEvent.touching; } }
    public LandingPad LandingPad { get { return landEvent.touchedObject == null ? null : landEvent.touchedObject.GetComponentInParent<LandingPad>(); } }
}
