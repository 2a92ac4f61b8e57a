using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button in the event UI that opens the trigger or action at elementID when clicked.
/// </summary>
public class ElementButton : MonoBehaviour
{
    // state variables
    public Game game;
    public string type;
    public int elementID;

    // UI components
    public Text text;
    public Button button;

    // sets up this element button
    public void Setup(Game g, string t, int i, string dt)
    {
        // set state variables
        game = g;
        type = t;
        elementID = i;

        // label button with string
        text.text = dt;
    }

    // displays element if element exists
    public void Click()
    {
        game.ui.ShowElement(type, elementID);
    }
}
