using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class UIFileName : MonoBehaviour
{
	public Game game;
	public Menu menu;
	public string fileName;
	public Text text;
	
	public void Setup (Game g, string name)
	{
		game = g;
		fileName = Path.GetFileNameWithoutExtension(name);
		text.text = fileName;
	}
	
	public void SetupMenu (Menu m, string name)
	{
		menu = m;
		fileName = Path.GetFileNameWithoutExtension(name);
		text.text = fileName;
	}
	
	public void Click ()
	{
		// A picker set up with a game fills the in-game save/load field; otherwise the menu
		// handles it.
		if (game != null)
		{
			game.ui.saveloadInput.text = fileName;
		}
		else
		{
			// A row of the editor's new-map list gives the new map's save file; a save/load row fills its field.
			if (transform.parent == menu.editorNewFileList)
			{
				menu.editorNewFileName = fileName;
			}
			else
			{
				menu.saveloadInput.text = fileName;
			}
		}
	}
}
