/*
 * Cycles a UI Image through its sprites on each NextImageButton call, wrapping after the last, and
 * shows a one-based page count. It restarts on enable and disables itself without sprites or an
 * Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiImageButton : MonoBehaviour {
	[SerializeField]
	private Sprite[] images;
	[SerializeField]
	private Text pageText;

	private uint index;
	private Image imageComponent;

	void OnEnable(){
		imageComponent = GetComponent<Image>();

		if(images == null || images.Length == 0 || imageComponent == null){
			enabled = false;
			return;
		}

		index = 0;
		imageComponent.sprite = images[index];
		SetPageText();
    }


    public void NextImageButton(){
		if(enabled){
			if(index < images.Length - 1){
				index++;
			} else {
				index = 0;
			}
			imageComponent.sprite = images[index];
			SetPageText();
        }
    }

    private void SetPageText() {
        if(pageText != null){
			// Example: index 0 of 3 images reads 1/3.
			pageText.text = "Tap image to change screen: " + (index+1) + "/" + images.Length;
        }
    }
}
