/*
 * Editor header for one player: index 0 is labelled "Player" and others "AI n". AddBase adds a
 * base, flags the base list for rebuilding and regenerates starting buildings.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerEditor : MonoBehaviour
{
	public int p;
	public Game game;
	
	public Text playerNameText;
	
	public void Setup (int player, Game g)
	{
		p = player;
		game = g;
		
		playerNameText.text = (p == 0 ? "Player" : "AI " + p);
	}
	
	public void AddBase ()
	{
		if (game.ui.CheckEditorLock()) return;
		
		game.players[p].AddBase();
		
		game.ui.basesRegenerateList = true;
		game.ui.UpdateEditor();
		
		game.GenerateStartingBuildings();
	}
}
