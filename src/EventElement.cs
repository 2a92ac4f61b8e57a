/*
 * Describes one kind of event trigger or action: an id, a display name, a type, help text and the
 * ordered variable types that an Element sized from varType has to fill. The two static methods
 * work on a single variable-type string. GetVariableHelpText builds a rich-text hint for the
 * editor, and ValidateVariable normalizes a typed value by clamping numbers into range and
 * clearing anything unparseable to an empty string. Several ranges come from the current Game
 * (player count, map size, event count and building count), so both results depend on the game
 * state at the moment they are called.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventElement
{
    public int id;
    public string name;
    public string type;
    /// <summary>
    /// Ordered names of the variable slots. Element.SetEventElement sizes its var array from this
    /// length, and each name is the key passed to the two static methods below.
    /// </summary>
    public string[] varType;
    public string helpText;

    public EventElement(int i, string n, string t, List<string> varTypes, string text)
    {
        id = i;
        name = n;
        type = t;
        // ToArray copies the list, so later changes to the caller's varTypes list do not affect
        // this element.
        varType = varTypes.ToArray();
        helpText = text;
    }

    /// <summary>
    /// Where the hint states a range, it matches the clamp that ValidateVariable applies for the
    /// same type. For example, Player reads 0 to 3 when playerCount is 4, and Tile X runs from 0 to
    /// mapX inclusive.
    /// </summary>
    public static string GetVariableHelpText(Game game, string varType)
    {
        switch (varType)
        {
            case "Message":
                return "<color=cyan>" + varType + "</color> - Enter text to be displayed";

            case "Player":
                return "<color=cyan>" + varType + "</color> - Enter a player number <color=white>0</color> to <color=white>" + (game.playerCount - 1) + "</color>";

            case "Active":
            case "Rebuild Only":
            case "Available":
            case "Instant":
                // These four flag types share one Y/N hint, and ValidateVariable groups the same
                // four names.
                return "<color=cyan>" + varType + "</color> - Enter <color=white>Y (yes)</color> or <color=white>N (no)</color>";

            case "Tile X":
                return "<color=cyan>" + varType + "</color> - Enter a tile X coordinate <color=white>0</color> to <color=white>" + game.mapX + "</color>";

            case "Tile Y":
                return "<color=cyan>" + varType + "</color> - Enter a tile Y coordinate <color=white>0</color> to <color=white>" + game.mapZ + "</color>";

            case "EventID":
                return "<color=cyan>" + varType + "</color> - Enter an EventID <color=white>0</color> to <color=white>" + (game.events.events.Count - 1) + "</color>";

            case "Rotation":
                return "<color=cyan>" + varType + "</color> - Enter a rotation angle <color=white>0</color> to <color=white>360</color>";

            case "Rotation Speed":
                return "<color=cyan>" + varType + "</color> - Enter a rotation speed in degrees per second";

            case "Tilt":
                return "<color=cyan>" + varType + "</color> - Enter a tilt angle <color=white>30</color> to <color=white>90</color>";

            case "Zoom":
                return "<color=cyan>" + varType + "</color> - Enter a zoom distance <color=white>5</color> to <color=white>50</color>";

            case "Time":
                return "<color=cyan>" + varType + "</color> - Enter a positive number in seconds";

            case "Building":
                return "<color=cyan>" + varType + "</color> - Enter a building ID <color=white>0</color> to <color=white>" + (game.buildingData.Count - 1) + "</color>";

            case "Upgrade":
                return "<color=cyan>" + varType + "</color> - Enter an upgrade number <color=white>1</color> to <color=white>4</color>";

            case "Comparison":
                return "<color=cyan>" + varType + "</color> - Enter a comparison <color=white>=</color>, <color=white><</color>, <color=white>></color>, <color=white><=</color>, <color=white>=></color>";

            case "Count":
                return "<color=cyan>" + varType + "</color> - Enter a positive number";

            case "Tech":
                return "<color=cyan>" + varType + "</color> - Enter a number 0 to 4";

            case "Timer":
                return "<color=cyan>" + varType + "</color> - Enter a timer number 0 to 9";

            case "Difficulty":
                return "<color=cyan>" + varType + "</color> - Enter a difficulty setting 0 - Easy, 1 - Normal, 2 - Hard, 3 - Insane";

            case "AI Difficulty":
                return "<color=cyan>" + varType + "</color> - Enter a difficulty setting 0 - Easy, 1 - Normal, 2 - Hard, 3 - Insane";

            case "Build Speed":
                return "<color=cyan>" + varType + "</color> - Enter the frequency in seconds the AI will make decisions";

            // An unknown type name yields a red placeholder string rather than an exception.
            default:
                return "<color=red>Undefined Variable Type</color>";
        }
    }

    // put any variables that need validated here
    public static string ValidateVariable(Game game, string type, string value)
    {
        // The value comes back unchanged for Message and for unknown types. Any numeric type that
        // fails to parse comes back as an empty string, and any that parses comes back clamped and
        // re-formatted.
        switch (type)
        {
            case "Message":
                break;

            case "Player":
                if (int.TryParse(value, out int t))
                {
                    // Parsed numbers are clamped, not rejected. With playerCount 4, "7" becomes
                    // "3" and "-2" becomes "0", while "two" becomes empty.
                    value = Mathf.Clamp(t, 0, game.playerCount - 1).ToString();
                }
                else
                {
                    value = string.Empty;
                }
                break;

            case "Active":
            case "Rebuild Only":
            case "Available":
            case "Instant":
                // Case is normalized first, so "y" is stored as "Y". Any other text, "yes"
                // included, is cleared.
                value = value.ToUpper();
                if (value != "Y" && value != "N")
                {
                    value = string.Empty;
                }
                break;

            case "Tile X":
                if (int.TryParse(value, out int tX))
                {
                    // The upper bound is mapX itself, inclusive, as the help text says. Tile Y
                    // below uses mapZ in the same way.
                    value = Mathf.Clamp(tX, 0, game.mapX).ToString();
                }
                else
                {
                    value = string.Empty;
                }
                break;

            case "Tile Y":
                if (int.TryParse(value, out int tY))
                {
                    value = Mathf.Clamp(tY, 0, game.mapZ).ToString();
                }
                else
                {
                    value = string.Empty;
                }
                break;

            case "EventID":
                if (int.TryParse(value, out int eID))
                {
                    // The bound follows the current number of events, so the same input can clamp
                    // differently after events are added or removed.
                    value = Mathf.Clamp(eID, 0, game.events.events.Count - 1).ToString();
                }
                else
                {
                    value = string.Empty;
                }
                break;

            case "Rotation":
                if (int.TryParse(value, out int r))
                {
                    value = Mathf.Clamp(r, 0, 360).ToString();
                }
                else
                {
                    value = string.Empty;
                }
                break;

            case "Rotation Speed":
                if (int.TryParse(value, out int rs))
                {
                    // Rotation Speed is the only type here that allows negative values, from -360
                    // to 360.
                    value = Mathf.Clamp(rs, -360, 360).ToString();
                }
                else
                {
                    value = string.Empty;
                }
                break;

            case "Tilt":
                if (int.TryParse(value, out int ti))
                {
                    value = Mathf.Clamp(ti, 30, 90).ToString();
                }
                else
                {
                    value = string.Empty;
                }
                break;

            case "Zoom":
                if (int.TryParse(value, out int z))
                {
                    value = Mathf.Clamp(z, 5, 50).ToString();
                }
                else
                {
                    value = string.Empty;
                }
                break;

            case "Time":
                if (float.TryParse(value, out float ts))
                {
                    // The float is re-formatted with ToString after clamping, so "2.50" comes back
                    // as "2.5" and "-3" as "0".
                    value = Mathf.Clamp(ts, 0, 1000000000).ToString();
                }
                else
                {
                    value = string.Empty;
                }
                break;

            case "Building":
                if (int.TryParse(value, out int b))
                {
                    value = Mathf.Clamp(b, 0, game.buildingData.Count - 1).ToString();
                }
                else
                {
                    value = string.Empty;
                }
                break;

            case "Upgrade":
                if (int.TryParse(value, out int u))
                {
                    value = Mathf.Clamp(u, 1, 4).ToString();
                }
                else
                {
                    value = string.Empty;
                }
                break;

            case "Comparison":
                // The value is matched exactly as typed against the five strings listed in the
                // help text. Anything else, such as "==" or "!=", is cleared.
                if (value != "=" && value != "<" && value != ">" && value != "<=" && value != "=>")
                {
                    value = string.Empty;
                }
                break;

            case "Count":
                if (int.TryParse(value, out int c))
                {
                    // Negative counts become 0, and values above 999999999 are cut down to that
                    // bound.
                    value = Mathf.Clamp(c, 0, 999999999).ToString();
                }
                else
                {
                    value = string.Empty;
                }
                break;

            case "Tech":
                if (int.TryParse(value, out int tc))
                {
                    value = Mathf.Clamp(tc, 0, 4).ToString();
                }
                else
                {
                    value = string.Empty;
                }
                break;

            case "Timer":
                if (int.TryParse(value, out int tr))
                {
                    value = Mathf.Clamp(tr, 0, 9).ToString();
                }
                else
                {
                    value = string.Empty;
                }
                break;

            case "Difficulty":
                if (int.TryParse(value, out int d))
                {
                    value = Mathf.Clamp(d, 0, 3).ToString();
                }
                else
                {
                    value = string.Empty;
                }
                break;

            case "AI Difficulty":
                if (int.TryParse(value, out int dA))
                {
                    value = Mathf.Clamp(dA, 0, 3).ToString();
                }
                else
                {
                    value = string.Empty;
                }
                break;

            case "Build Speed":
                if (float.TryParse(value, out float bS))
                {
                    // Build Speed has a lower bound of 0.1, so "0" becomes "0.1" and negative
                    // values are raised to it as well.
                    value = Mathf.Clamp(bS, 0.1f, 1000000000.0f).ToString();
                }
                else
                {
                    value = string.Empty;
                }
                break;

            default:
                // Unknown types only produce a debug log, and their value is returned unchanged.
                Debug.Log("Variable type not defined");
                break;
        }

        return value;
    }
}
