/*
 * Editor row for one building type, addressed by bid; the handlers parse its text fields and hand
 * changes to game.ui for that building.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBuildingEditor : MonoBehaviour
{
	public int id;
	public int bid;
	public Game game;
	
	public Text buildingNameText;
	public Toggle activeToggle;
	public InputField upgradesInput;
	public InputField densityInput;
	
	public void Setup (int i, int b, Game g, string n)
	{
		id = i;
		bid = b;
		game = g;
		
		buildingNameText.text = n;
		// Density is only editable for buildings whose type is above Economy.
		densityInput.gameObject.SetActive(game.buildingData[bid].type > (int)BuildingType.Economy);
	}
	
	public void ToggleActive ()
	{
		game.ui.TogglePlayerBuildingAvailable(bid);
	}
	
	public void SetUpgradeUI (string value)
	{
		int newValue;
		if (!int.TryParse(upgradesInput.text, out newValue))
		{
			game.ui.UpdateEditor();
			return;
		}
		
		// "UI" takes the field as typed; any other value is a step added to it, e.g. value "1"
		// with field "3" gives 4, stored as 3.
		newValue = (value == "UI") ? int.Parse(upgradesInput.text) : int.Parse(value) + int.Parse(upgradesInput.text);
		game.ui.SetPlayerMaxUpgrade(bid, newValue - 1);
	}
	
	public void SetDensityUI ()
	{
		int newValue;
		if (int.TryParse(densityInput.text, out newValue))
		{
			// The field is a percent of the weight: "75" sends 0.75, and nothing is sent when it
			// equals the rounded current weight.
			if (Mathf.RoundToInt(game.player.aiBuildingBuildWeight[bid] * 100) != newValue)
			{
				game.ui.SetPlayerBuildingDensity(bid, newValue / 100.0f);
			}
		}
		else
		{
			game.ui.UpdateEditor();
		}
	}
}
