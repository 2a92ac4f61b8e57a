/*
 * Upgrade panel for one building of one player. Setup gathers that building's upgrades into four
 * slots by index, Update colors each button by state, and Click buys an upgrade when it is
 * affordable and the slot before it is unlocked. Because Update is a MonoBehaviour Update, the
 * coloring also runs every frame while the panel is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBuildingUpgrade : MonoBehaviour
{
	public Game game;
	public Player player;
	public int buildingID;
	
	public RectTransform rectTransform;
	public Image buildingImage;
	public Button[] buttons;
	
	public Upgrade[] upgrades;
	
	public void Setup (Game g, int p, int b)
	{
		game = g;
		player = game.players[p];
		buildingID = b;
		
		buildingImage.sprite = game.prefabBuildingSprites[buildingID];
		
		// Slots with no matching upgrade stay null and are skipped in Update.
		upgrades = new Upgrade[4];
		
		foreach (Upgrade upgrade in player.upgrades)
		{
			if (upgrade.buildingID == buildingID)
			{
				upgrades[upgrade.index] = upgrade;
			}
		}
		
		Update();
	}
	
	public void Update ()
	{
		try
		{
			foreach (Upgrade upgrade in upgrades)
			{
				if (upgrade != null)
				{
					buttons[upgrade.index].gameObject.SetActive(upgrade.available);
					
					Color color = Color.white;
					bool previousUnlocked = true;
					if (upgrade.index > 0 && !upgrades[upgrade.index - 1].unlocked)
					{
						previousUnlocked = false;
					}
					
					if (upgrade.unlocked)
					{
						color = new Color(0.0f, 1.0f, 1.0f);
					}
					else if (upgrade.cost > player.technology - player.technologySpent || !previousUnlocked)
					{
						color = new Color(0.0f, 0.25f, 0.25f);
					}
					else
					{
						color = new Color(0.0f, 0.5f, 0.5f);
					}
					
					ColorBlock colorBlock = buttons[upgrade.index].colors;
					colorBlock.normalColor = color;
					colorBlock.pressedColor = color;
					
					// Highlight brightens green and blue by 0.2, e.g. 0.5 becomes 0.7.
					colorBlock.highlightedColor = new Color(0.0f, color.g + 0.2f, color.b + 0.2f);
					
					buttons[upgrade.index].colors = colorBlock;
				}
			}
		}
		catch (System.Exception e)
		{
			game.ui.console.HandleException(e, this);
		}
	}
	
	public void Click (int button)
	{
		if (button > 0 && !upgrades[button - 1].unlocked)
			return;
		
		if (upgrades[button].available && !upgrades[button].unlocked && upgrades[button].cost <= player.technology - player.technologySpent)
		{
			// After unlocking, building data and AI are refreshed before the UI; building 0 also
			// recomputes tile territory.
			upgrades[button].unlocked = true;
			player.UpdateBuildingDataUpgrades();
			player.ProcessAI();
			
			game.ui.UpdateUpgrades();
			
			if (upgrades[button].buildingID == 0)
			{
				game.UpdateTileTerritory();
			}
			
			game.ui.UpdateUIBuildings(true);
		}
	}
	
	public void ShowPopup (int button)
	{
		game.ui.SetUpgradeHover(upgrades[button], true, buttons[button].transform.position);
	}
	
	public void HidePopup (int button)
	{
		game.ui.SetUpgradeHover(upgrades[button], false, buttons[button].transform.position);
	}
}
