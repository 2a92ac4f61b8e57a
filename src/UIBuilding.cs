/*
 * Build-bar button for one building. Setup caches the current player's build key, sprite, hotkey
 * label and metal cost. Click enters build mode using that cached key, and scaling the image
 * reports hover state to game.ui.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBuilding : MonoBehaviour
{
	public Game game;
	public int buildingID;
	public int buildKey;
	public Image image;
	public Text hotkey;
	public Text cost;
	
	public void Setup (Game g, int b)
	{
		game = g;
		buildingID = b;
		buildKey = game.players[game.currentPlayer].buildingData[b].buildKey;
		
		image.sprite = game.prefabBuildingSprites[b];
		hotkey.text = "[" + game.players[game.currentPlayer].buildingData[b].buildKey.ToString() + "]";
		cost.text = game.players[game.currentPlayer].buildingData[b].metalCost.ToString();
	}
	
	public void Click ()
	{
		game.SetBuildMode(buildKey);
	}
	
	public void SetImageSize (float size)
	{
		image.rectTransform.localScale = Vector3.one * size;
		// Any scale above 1 counts as hovered and passes the image's x position; scale 1 or below
		// clears the hover.
		if (size > 1.0f)
		{
			game.ui.SetBuildingHover(buildingID, true, image.rectTransform.position.x);
		}
		else
		{
			game.ui.SetBuildingHover(buildingID, false, 0.0f);
		}
	}
}
