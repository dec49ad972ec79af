/*
 * Fills a ship card from a ShipContent with an outline, a name, a description and three rating
 * sliders. Each bar's color blends from barLowColor to barHighColor by its value. Ownership
 * decides which of Select and Buy can be used, and whether a price is written. Both buttons pass
 * the stored ship index to the first MainMenu found, and they do nothing if there is none.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipSelectPanel : MonoBehaviour
{
	public Image outlineImage;
	public Text shipName;
	public Text shipDesc;
	public Slider accelRating;
	public Image accelBarImage;
	public Slider turnRating;
	public Image turnBarImage;
	public Slider fuelRating;
	public Image fuelBarImage;
	public Color barLowColor;
	public Color barHighColor;
	public ConditionalContent conditionalContent;
	public Button selectButton;
	public Button buyButton;
	
	/// <summary>
	/// Stays -1 until Set runs, so Select or Buy before that passes -1.
	/// </summary>
	private int shipIndex = -1;
	
	public void Set(ShipContent content)
	{
		outlineImage.sprite = content.outline;
		shipName.text = content.name;
		shipDesc.text = content.desc;
		
		accelRating.value = content.accel;
		accelBarImage.color = GetColor(accelRating.value);
		
		turnRating.value = content.turn;
		turnBarImage.color = GetColor(turnRating.value);
		
		fuelRating.value = content.fuel;
		fuelBarImage.color = GetColor(fuelRating.value);
		
		shipIndex = content.index;
		
		conditionalContent.SetSatisfied(content.owned);
		selectButton.interactable = content.owned;
		buyButton.interactable = !content.owned;
		
		Text costText = buyButton.GetComponentInChildren<Text>();
		// Writes the price only for unowned ships. An owned ship keeps whatever text the button
		// already had.
		if (!content.owned)
		{
			costText.text = FormatCurrency(content.cost) + " cR";
		}
	}
	
	Color GetColor(float v)
	{
		// Clamps the value to 0–1, so 0.5 gives the midpoint color and anything above 1 gives the
		// full high color.
		return Color.Lerp(barLowColor, barHighColor, Mathf.Clamp01(v));
	}
	
	public void Select()
	{
		MainMenu menu = FindObjectOfType<MainMenu>();
		if (menu != null)
		{
			menu.ShipSelected(shipIndex);
		}
	}
	
	public void Buy()
	{
		MainMenu menu = FindObjectOfType<MainMenu>();
		if (menu != null)
		{
			menu.PurchaseShip(shipIndex);
		}
	}
	
	string FormatCurrency(int cost)
	{
		string suffix = string.Empty;
		
		float amt = cost;
		float amtmillions = amt / 1000000;
		float amtthousands = amt / 1000;
		
		if (amtmillions >= 1)
		{
			amt = amtmillions;
			suffix = "M";
		}
		else if (amtthousands >= 1)
		{
			amt = amtthousands;
			suffix = "k";
		}
		
		// 2500000 becomes 2.5 and prints "2.5M", 1500 prints "1.5k" and 750 prints "750". At most
		// three decimals are shown, and trailing zeros are dropped.
		return amt.ToString("##.###") + suffix;
	}
	
	public int ShipIndex
	{
		get
		{
			return shipIndex;
		}
	}
}
