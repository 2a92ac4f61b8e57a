/*
 * Icon and count for one building type. UpdateInfo places it in a grid and hides it when its count
 * is zero or less.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBuildingSelection : MonoBehaviour
{
	public Game game;
	public RectTransform rectTransform;
	public int buildingID;
	public Image image;
	public Text count;
	
	public void Setup (Game g, int b)
	{
		game = g;
		buildingID = b;
		
		image.sprite = game.prefabBuildingSprites[b];
		count.text = "0";
	}
	
	public void UpdateInfo (int row, int col, int n)
	{
		gameObject.SetActive(n > 0);
		
		// Row 1, column 2 lands at (232, -106).
		rectTransform.localPosition = new Vector3(col * 116, -10 - row * 96, 0.0f);
		count.text = n.ToString();
	}
	
	public void Click ()
	{
	}
	
	public void SetImageSize (float size)
	{
		image.rectTransform.localScale = Vector3.one * size;
	}
}
