using UnityEngine;

/// <summary>
/// One trigger or action slot of an event; var holds one player-entered string per variable type of
/// its EventElement.
/// </summary>
public class Element
{
    // reference to the element which trigger/action this element uses
    public EventElement eventElement;

    // variables to store what is put here by the player
    public string[] var;

    // trigger or action
    public string type;

    // constructor
    public Element(string t, EventElement e = null)
    {
        type = t;
        SetEventElement(e);
    }

    // sets the element to the trigger or action provided
    public void SetEventElement(EventElement e)
    {
        eventElement = e;
        if (eventElement != null)
        {
            // Reassigning the element replaces var with new empty slots, so any earlier values are
            // lost; with null, var stays unchanged.
            var = new string[e.varType.Length];
        }
    }

    // get the text to display for this element in the editor/player
    public string GetElementDisplayText()
    {
        string s = string.Empty;
        if (eventElement != null)
        {
            s += eventElement.name + "\n";
            // var and varType have matching lengths because var was sized from varType.
            for (int i = 0; i < var.Length; i++)
            {
                if (i > 0)
                {
                    s += ", ";
                }
                s += "<color=cyan>" + eventElement.varType[i] + "</color>: <color=white>" + var[i] + "</color>";
            }
        }
        else
        {
            // An unset element shows a placeholder such as "New Trigger".
            s += "New " + type;
        }
        return s;
    }
}
