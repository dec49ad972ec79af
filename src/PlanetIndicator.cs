/*
 * Holds one arrow's text and image. Each setter changes its target only when that reference is
 * assigned and otherwise does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlanetIndicator : MonoBehaviour
{
	public Text distanceText;
	public Image indicatorImage;
	
	public void SetDistanceText(string txt) // set text
	{
		if (distanceText != null)
		{
			distanceText.text = txt;
		}
	}
	
	public void SetImageColor(Color c)
	{
		if (indicatorImage != null)
		{
			indicatorImage.color = c;
		}
	}
}
