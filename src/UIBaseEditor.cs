/*
 * Editor row for one base of one player. Setup binds player p and base index b, then fills in the
 * name, size and type. Each edit writes into that player's base arrays, refreshes the editor and
 * regenerates the starting buildings. While CheckEditorLock reports true, edits are dropped and
 * the editor only redraws.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBaseEditor : MonoBehaviour
{
	public int p;
	public int b;
	public Game game;
	
	public Text baseNameText;
	public InputField sizeInput;
	public Dropdown typeDropdown;
	
	public void Setup (int player, int i, Game g)
	{
		b = i;
		p = player;
		game = g;
		
		baseNameText.text = "Base " + (b + 1);
		
		sizeInput.text = game.players[p].baseSize[b].ToString();
		UI.SetDropdownValue(typeDropdown, game.players[p].baseType[b]);
	}
	
	public void SetSize ()
	{
		if (game.ui.CheckEditorLock())
		{
			game.ui.UpdateEditor();
			return;
		}
		
		int newValue;
		if (int.TryParse(sizeInput.text, out newValue))
		{
			// Out-of-range sizes are clamped, e.g. "250" becomes 100 and "0" becomes 1.
			game.players[p].baseSize[b] = Mathf.Clamp(newValue, 1, 100);
			game.ui.UpdateEditor();
			game.GenerateStartingBuildings();
		}
		else
		{
			game.ui.UpdateEditor();
		}
	}
	
	public void SetType ()
	{
		if (game.ui.CheckEditorLock())
		{
			game.ui.UpdateEditor();
			return;
		}
		
		game.players[p].baseType[b] = typeDropdown.value;
		
		game.ui.UpdateEditor();
		game.GenerateStartingBuildings();
	}
	
	public void RemoveBase ()
	{
		if (game.ui.CheckEditorLock())
			return;
		
		game.players[p].RemoveBase(b);
		
		game.ui.basesRegenerateList = true;
		game.ui.UpdateEditor();
		
		game.GenerateStartingBuildings();
	}
}
