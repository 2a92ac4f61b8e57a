/*
 * Labeled input for one event-element variable. Setup sizes the field by type and filters typed
 * characters. UpdateValue normalizes the text with EventElement.ValidateVariable before sending it
 * to game.ui under varID.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIElementVariable : MonoBehaviour
{
	public Game game;
	public int varID;
	public string type;
	public Text text;
	public InputField input;
	public RectTransform rectTransform;
	public RectTransform rectTransformInput;
	
	public void Setup (Game g, int id, string t, string v)
	{
		game = g;
		varID = id;
		type = t;
		
		// Message variables get a large field; all other types get a small one.
		if (type == "Message")
		{
			rectTransformInput.sizeDelta = new Vector2(360, 200);
		}
		else
		{
			rectTransformInput.sizeDelta = new Vector2(50, 30);
		}
		
		input.onValidateInput = delegate(string input, int charIndex, char addedChar) { return UI.ValidateElementVariableCharacter(addedChar); };
		
		text.text = type + ":";
		input.text = v;
	}
	
	public void UpdateValue ()
	{
		input.text = EventElement.ValidateVariable(game, type, input.text);
		game.ui.UpdateElementVariable(varID, input.text);
	}
}
