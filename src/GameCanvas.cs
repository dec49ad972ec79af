/*
 * Drives the in-game HUD: other code pushes gravity, fuel, lives, credits, level and warning
 * values through the setters, which update the linked UI elements. Timed texts go through
 * FlashRoutine, which stores a per-object end time in flashEnds so that overlapping flashes on one
 * text don't hide it early. Coin awards go through AwardPopup and the doPopup coroutine. These
 * share popupValue, popupTime and showingPopup, so awards that arrive while the popup is held add
 * to the shown total and lengthen the hold.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GameCanvas : MonoBehaviour {
	public Transform cam;
	public Text speedText;
	public Image speedImage;
	public Image speedBar;
	public Text gravText;
	public Image gravImage;
	public Text fuelText;
	public Image fuelBar;
	public Text levelText;
	public Text levelInfoText;
	public Text warningText;
	public Image[] livesImage;
	public Image hullImage;
	public Image leftStrutImage;
	public Image rightStrutImage;
	public Text coinLabel;
	public Text coinPopup;

	private int popupValue;
	private float popupTime;
	private bool showingPopup;

	public float speedIndicatorDistance = 90f;
	public float gravityIndicatorDistance = 74f;
	public float infoTextTime = 10f;
	public float warningTextTime = 3f;
	private float basePopupTime = 1f;
	private Dictionary<GameObject, float> flashEnds = new Dictionary<GameObject, float>();

	void Start() {
		if(cam == null){
			// With no camera assigned, the first Camera found is used for orienting the gravity
			// indicator.
			cam = GameObject.FindObjectOfType<Camera>().transform;
		}
		coinPopup.gameObject.SetActive(false);
		warningText.gameObject.SetActive(false);
	}

	public void Pause() {
		PauseManager.Pause(true);
	}

	public void SetGravity(Vector2 v2) {
		if(gravImage == null) return;

		if(v2.magnitude == 0){
			gravImage.gameObject.SetActive(false);
		} else {
			gravImage.gameObject.SetActive(true);
		}

		// The gravity vector is expressed in camera space, so the arrow turns with the camera. A
		// zero vector hides it, and its normalized form is zero, which puts it at the centre.
		gravImage.rectTransform.rotation = Quaternion.LookRotation(Vector3.forward, cam.InverseTransformDirection(new Vector3(v2.x, v2.y, 0f)));
		gravImage.rectTransform.anchoredPosition = cam.InverseTransformDirection(v2.normalized) * gravityIndicatorDistance;
	}

	public void SetFuel(float v){
		// Bar height is the fraction of max fuel, clamped to 0..1; 25 of 100 gives a scale of
		// 0.25.
		fuelBar.rectTransform.localScale = new Vector3(1, Mathf.Clamp01(v / GameManager.PlayerShip.maxFuel), 1);
	}

	public void SetLives(int lives) {
		for(int i = 0; i < livesImage.Length; i++){
			// With 3 images and 2 lives, the first two are shown and the third is hidden.
			livesImage[i].gameObject.SetActive(i < lives);
		}
	}

	public void SetLivesIcon(Sprite sprite) {
		for(int i = 0; i < livesImage.Length; i++){
			livesImage[i].sprite = sprite;
		}
	}

	public void FlashLevel(int i){
		levelText.text = "Level " + i;
		StartCoroutine(FlashRoutine(levelText.gameObject, infoTextTime));
	}

	IEnumerator FlashRoutine(GameObject go, float flashTime = 3f){
		go.SetActive(true);
		// Shown again before this flash ends, the text stays up for the later flash's time.
		float end = flashEnds[go] = Time.time + flashTime;
		yield return new WaitForSeconds(flashTime);
		if(flashEnds[go] == end) go.SetActive(false);
		yield return null;
	}

	public void CloseLevelText(){
		levelText.gameObject.SetActive(false);
	}

	public void SetLevelInfo(string txt){
		levelInfoText.text = txt;
		StartCoroutine(FlashRoutine(levelInfoText.gameObject, infoTextTime));
	}

	public void SetWarningText(string txt) {
		warningText.text = txt;
		StartCoroutine(FlashRoutine(warningText.gameObject, warningTextTime));
	}

	public void SetCredits(int amt){
		if(coinLabel != null){
			coinLabel.text = GameManager.CurrencyAbbreviation + ": " + amt.ToString("N0");
		}
	}

	public void AwardPopup(int amt) {	
		if(coinPopup != null){
			// showingPopup is cleared once fade-out begins, so an award during fade-out restarts
			// the popup with only the new amount.
			if(!showingPopup){
				StopCoroutine("doPopup");
				StartCoroutine("doPopup", amt);
			} else {
				popupValue += amt;
				coinPopup.text = "+" + popupValue.ToString("N0");
				// Each extra award adds one basePopupTime to the remaining hold.
				popupTime += basePopupTime;
			}
		}
	}

	IEnumerator doPopup(int amt) {
		showingPopup = true;
		popupValue = amt;
		popupTime = basePopupTime;
		Color c = Color.white;
		c.a = 0f;
		coinPopup.color = c;
		coinPopup.gameObject.SetActive(true);
		coinPopup.text = "+" + popupValue.ToString("N0");
		// Alpha rises by deltaTime per frame, so fade-in and fade-out each take about one second.
		while(c.a < 1f){
			c.a = Mathf.Clamp01(c.a + Time.deltaTime);
			coinPopup.color = c;
			yield return new WaitForEndOfFrame();
		}
		// Counted down, so that awards arriving during the hold extend it.
		while(popupTime > 0f){ popupTime -= Time.deltaTime; yield return null; }
		showingPopup = false;
		while(c.a > 0f){
			c.a = Mathf.Clamp01(c.a - Time.deltaTime);
			coinPopup.color = c;
			yield return new WaitForEndOfFrame();
		}
		coinPopup.gameObject.SetActive(false);
		popupValue = 0;
		popupTime = basePopupTime;
		yield return null;
	}
}
