/*
 * Runs the in-game text console. Output appends timestamped, colour-tagged lines to a bounded
 * message list and rewrites the whole UI text from that list on every call. ProcessInput
 * lowercases typed input, echoes plain text, and dispatches "/" commands through nested switches
 * on the space-split tokens. Command handlers read or change state on the shared Game (players,
 * profiler, time scale, UI, save and load) and report every result, errors included, back through
 * Output. The logging flag gates all of Output, so SetConsoleLogging briefly forces it on to
 * record its own change, and HandleException routes caught errors to Unity's log, the console and
 * a pause dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Game passed in must already have its ui console fields (consoleOutput, consoleDisplay,
/// consoleOutputScrollView) set up, because the constructor and every recorded Output call write to
/// them directly.
/// </summary>
public class Console
{
    // Game reference
    private Game game;

    // Console output variables
    public List<string> messages;

    /// <summary>
    /// These colour names are inserted straight into rich-text color tags. In ProcessInput, 1 is
    /// mostly used for headings and confirmations, 2 for listed values and sub-command lists, 3 for
    /// errors, and 4 for timestamps and the echoed command.
    /// </summary>
    public readonly string consoleColor1 = "orange";
    public readonly string consoleColor2 = "green";
    public readonly string consoleColor3 = "red";
    public readonly string consoleColor4 = "grey";

    // Console input variables
    public List<string> commands;

    // Console variables
    public bool logging;

    #region Setup

    // Sets up console for first output
    public Console(Game g)
    {
        // Create reference to game
        game = g;

        // Set up list of message strings
        messages = new List<string>();
        Output("Game Started", "white");

        // Set up list of command strings
        commands = new List<string>
        {
            "building",
            "clear",
            "console",
            "game",
            "help",
            "player",
            "profiler",
            "save",
            "version"
        };

        // From here on Output records and displays messages, until SetConsoleLogging(false) turns
        // the flag off again.
        logging = true;

        // Clear console display
        game.ui.consoleOutput.text = string.Empty;
    }

    // Sends a message (string) to the output
    public void Output(string m, string c = "white")
    {
        // Only outputs if logging is turned on
        if (logging)
        {
            // Each entry is stored already wrapped in rich text: a grey bracketed time of day,
            // then the message in colour c. TimeOfDay is a TimeSpan, so it prints as
            // hours:minutes:seconds with a fractional part.
            messages.Add("<color=" + consoleColor4 + ">[" + System.DateTime.Now.TimeOfDay + "]</color> <color=" + c + ">" + m + "</color>");

            // Caps the history at 100 entries. Adding the 101st entry drops the oldest one, so
            // after this step the list never holds more than 100.
            if (messages.Count > 100)
            {
                messages.RemoveAt(0);
            }

            // Sums the characters of every stored entry, markup tags included, to bound the size
            // of the string handed to the UI text.
            int length = 0;
            foreach (string message in messages)
            {
                length += message.Length;
            }

            // At most one further oldest entry is dropped per call, so a history over 10000
            // characters shrinks over several Output calls. Example: 100 entries of 120 characters
            // total 12000, so one is removed, leaving 99 entries and 11880 characters until the
            // next call checks again.
            if (length > 10000)
            {
                messages.RemoveAt(0);
            }

            // Clear output text
            string text = string.Empty;

            // Combine messages into a single output
            foreach (string l in messages)
            {
                // Every entry, the first included, is preceded by a newline, so the displayed text
                // begins with an empty line. The whole string is rebuilt from the list on each
                // call.
                text += "\n" + l;
            }

            // Display messages in console output
            game.ui.consoleOutput.text = text;
        }
    }

    // Clears all console output
    public void Clear()
    {
        // Clear all console messages
        messages.Clear();

        // Display cleared console
        game.ui.consoleOutput.text = string.Empty;
    }

    /// <summary>
    /// Resizes the console around a visible output height h. The display panel gets h plus 40, the
    /// scroll view gets exactly h, and the output's parent moves to y = 3600 - h. Example: h = 200
    /// gives a 240-high panel, a 200-high scroll view and a parent at y 3400. ProcessInput calls
    /// this only after checking that h lies between 50 and 1000.
    /// </summary>
    public void SetConsoleHeight(float h)
    {
        // sizeDelta is a struct property, so a new Vector2 is assigned whole, reusing the current
        // width and changing only the height.
        game.ui.consoleDisplay.GetComponent<RectTransform>().sizeDelta = new Vector2(game.ui.consoleDisplay.GetComponent<RectTransform>().sizeDelta.x, 40 + h);
        game.ui.consoleOutputScrollView.sizeDelta = new Vector2(game.ui.consoleOutputScrollView.sizeDelta.x, h);
        // This sets the world position, not the local one, and forces x and z to 0.
        game.ui.consoleOutput.GetComponent<RectTransform>().parent.position = new Vector3(0, 3600 - h, 0);
        Output("Console height set to " + h, consoleColor1);
    }

    /// <summary>
    /// Whatever the previous state, the flag ends equal to l, and exactly one line announcing the
    /// new state is recorded.
    /// </summary>
    public void SetConsoleLogging(bool l)
    {
        logging = true; // ensures that this setting will be the last thing output when turning on/off
        Output("Console logging " + (l ? "On" : "Off"), consoleColor1);
        logging = l;
    }
    #endregion

    // Processes imput string sent to console
    public void ProcessInput(string i)
    {
        // Before processing the input the length of the command must be larger than 0
        if (i.Length > 0)
        {
            // First make the user input lowercase
            i = i.ToLower();

            // Player value is reset with every new command
            int playerValue = 0;

            // Stores the current player's information
            Player player;

            // Check if the first letter is a "/" which indicates a command
            if (i[0].ToString() != "/")
            {
                // Non-commands are just brought back to console output
                Output(i, "white");
            }
            else
            {
                // Remove the first character "/" for processing
                i = i.Remove(0, 1);

                // Split input string into commands
                string[] commands = i.Split(" ".ToCharArray());

                // Display command entered
                Output(string.Empty, consoleColor4);
                // Tokens come from splitting on single spaces, so doubled spaces produce empty
                // tokens. For example, "/game  set" yields game, an empty token and set, and the
                // empty second token is reported as an unrecognized sub-command. A bare "/" yields
                // one empty token and reaches the default case. The echo shows the lowercased
                // input with its slash restored.
                Output("/" + i, consoleColor4);

                // Commands with/without sub commands without values
                switch (commands[0])
                {
                    // Lists the current player's building data as "[id] name" lines. Most cases in
                    // this switch follow the same pattern: no argument shows information, "help"
                    // explains the command, and any other token is reported as unrecognized.
                    case "building":
                        // Split always returns at least one element, so Length == 1 separates bare
                        // commands from ones with a sub-command, and commands[1] is read only in
                        // the else branches where it exists.
                        if (commands.Length == 1)
                        {
                            Output("The following is a list of building IDs and names:", consoleColor1);

                            // Iterate through all buildings
                            foreach (BuildingData bd in game.players[game.currentPlayer].buildingData)
                            {
                                // Output each entry as [id] name
                                Output("[" + bd.id + "] " + bd.name, consoleColor1);
                            }
                        }
                        else if (commands[1] == "help")
                        {
                            Output("The /building command will display information about global building settings.", consoleColor2);
                        }
                        else
                        {
                            Output("Sub-command not recognized \"" + commands[1] + "\". Type /building help for a list of sub-commands.", consoleColor3);
                        }
                        break;

                    // The height and logging sub-commands need a third token. Without it they
                    // print "Value required" rather than reading past the end of the token array.
                    case "console":
                        if (commands.Length == 1)
                        {
                            Output("The console is currently active.", consoleColor1);
                        }
                        else if (commands[1] == "help")
                        {
                            Output("The /console command will allow you to change settings for the console.", consoleColor1);
                            Output("/console - indicates if the console is active.", consoleColor1);
                            Output("/console off - turns off the console.", consoleColor1);
                            Output("/console logging [on/off] - sets the console logging on or off.", consoleColor1);
                        }
                        else if (commands[1] == "off")
                        {
                            // The confirmation is written after SetConsoleActive(false), so it is
                            // added to the message history after the console has been deactivated.
                            game.ui.SetConsoleActive(false);
                            Output("Console turned off.", consoleColor1);
                        }
                        else if (commands[1] == "height")
                        {
                            if (commands.Length > 2)
                            {
                                // Check for range 50 to 1000
                                if (IsFloatInRange(commands[2], 50, 1000))
                                {
                                    // float.Parse cannot fail here, because IsFloatInRange has
                                    // just parsed the same string with float.TryParse. The bounds
                                    // are inclusive, so "50" and "1000" are both accepted.
                                    SetConsoleHeight(float.Parse(commands[2]));
                                }
                                else
                                {
                                    Output("Invalid value provided: \"" + commands[2] + "\". Must be between 50 and 1000", consoleColor3);
                                }
                            }
                            else
                            {
                                Output("Value required for this subcommand.", consoleColor3);
                            }
                        }
                        else if (commands[1] == "logging")
                        {
                            if (commands.Length > 2)
                            {
                                // Only "on" and "off" match, but because the input was lowercased
                                // earlier, "ON" or "Off" work as well.
                                if (commands[2] == "on")
                                {
                                    SetConsoleLogging(true);
                                }
                                else if (commands[2] == "off")
                                {
                                    SetConsoleLogging(false);
                                }
                                else
                                {
                                    Output("Invalid value provided: \"" + commands[2] + "\". Must be \"on\" or \"off\"", consoleColor3);
                                }
                            }
                            else
                            {
                                Output("Value required for this subcommand.", consoleColor3);
                            }
                        }
                        else
                        {
                            Output("Sub-command not recognized \"" + commands[1] + "\". Type /console help for a list of sub-commands.", consoleColor3);
                        }
                        break;

                    case "clear":
                        if (commands.Length == 1)
                        {
                            // Clear empties both the history and the display, so the "/clear" echo
                            // added a moment earlier is removed too and the console is left blank.
                            Clear();
                        }
                        else if (commands[1] == "help")
                        {
                            Output("The /clear command will clear all output lines from the console.", consoleColor1);
                        }
                        else
                        {
                            Output("Sub-command not recognized \"" + commands[1] + "\". Type /clear help for a list of sub-commands.", consoleColor3);
                        }
                        break;

                    case "game":
                        if (commands.Length == 1)
                        {
                            Output("Game Information", consoleColor1);
                            // Reads Unity's global Time.timeScale directly rather than any value
                            // kept on Game.
                            Output("Time Scale:   " + Time.timeScale, consoleColor2);
                        }
                        else if (commands[1] == "help")
                        {
                            Output("The /game command will provide information about the current game.", consoleColor1);
                            Output("/game set speed # - sets the run speed of the game (0 = paused, 0.5 = half speed, 1 = normal, 2 = 2x, 4 = 4x.", consoleColor1);
                        }
                        else if (commands[1] == "set")
                        {
                            if (commands.Length < 3)
                            {
                                Output("Sub-command required for \"set\". Type /game help for a list of sub-commands.", consoleColor3);
                            }
                            else
                            {
                                // Nested switch on the third token. Only "speed" exists, and it
                                // needs a fourth token holding the value.
                                switch (commands[2])
                                {
                                    case "speed":
                                        if (commands.Length < 4)
                                        {
                                            Output("Value required for this subcommand.", consoleColor3);
                                        }
                                        else if (IsFloatInRange(commands[3], 0, 4))
                                        {
                                            // The bounds are inclusive, so both 0 and 4 pass.
                                            // Values such as "4.5" or "fast" are rejected with the
                                            // message below, and nothing is changed.
                                            game.ui.SetTimeScale(float.Parse(commands[3]));
                                        }
                                        else
                                        {
                                            Output("Invalid value provided: \"" + commands[3] + "\". Must be between 0.0 and 4.0", consoleColor3);
                                        }
                                        break;

                                    default:
                                        Output("Sub-command not recognized \"" + commands[2] + "\" for \"set\". Type /game help for a list of sub-commands.", consoleColor3);
                                        break;
                                }
                            }
                        }
                        else
                        {
                            Output("Sub-command not recognized \"" + commands[1] + "\". Type /game help for a list of sub-commands.", consoleColor3);
                        }
                        break;

                    // Iterates this.commands, the list built in the constructor, because the local
                    // token array shadows that name here. Cases missing from the list, such as
                    // load, still run but are not shown.
                    case "help":
                        Output("The following is a list of available commands.", consoleColor1);
                        Output("For more information about each command type /[command] help.", consoleColor1);
                        foreach (string command in this.commands)
                        {
                            Output("/" + command, consoleColor2);
                        }
                        break;

                    // With no argument, reloads game.fileName in game.gameMode. An empty fileName
                    // is refused before MapLoader is called.
                    case "load":
                        if (commands.Length == 1)
                        {
                            if (game.fileName.Length > 0)
                            {
                                MapLoader.Load(game, game.fileName, game.gameMode);
                            }
                            else
                            {
                                Output("Invalid save name provided \"" + "" + "\"", consoleColor3);
                            }
                        }
                        else if (commands[1] == "help")
                        {
                            Output("The /load command will load a saved game.", consoleColor1);
                            Output("/load - quick load of the current map with the last used name.", consoleColor2);
                            Output("/load [file name] - loads the game with the file name provided (becomes last used name).", consoleColor2);
                        }
                        break;

                    case "player":
                        if (commands.Length == 1)
                        {
                            // Player numbers run from 0 to playerCount - 1. With one player
                            // neither AI line is printed, with two a single AI player is named,
                            // and with more the AI range is given; for example, playerCount 4
                            // prints "Player [1-3]".
                            Output("This map currently allows " + game.playerCount + " players.", consoleColor1);
                            Output("Player [0] represents the current player.", consoleColor1);
                            if (game.playerCount == 2)
                            {
                                Output("Player [1] represents the AI player.", consoleColor1);
                            }
                            if (game.playerCount > 2)
                            {
                                Output("Player [1-" + (game.playerCount - 1) + "] represents the AI players.", consoleColor1);
                            }
                        }
                        else if (commands[1] == "help")
                        {
                            Output("The /player command will provide information about each player.", consoleColor1);
                            Output("/player - shows how many players are set up in this map.", consoleColor1);
                            Output("/player # - shows the AI settings for the player number.", consoleColor1);
                            Output("/player # set difficulty # - sets the difficulty for the player specified.", consoleColor1);
                            Output("/player # set color # # # - sets the color for the player specified.", consoleColor1);
                            Output("/player # set density # - sets the density limit for the player specified.", consoleColor1);
                            Output("/player # set builddelay # - sets the build delay in seconds for the player specified.", consoleColor1);
                            Output("/player # set builddelayremaining # - sets the build delay remaining in seconds for the player specified.", consoleColor1);
                        }
                        else if (IsIntegerInRange(commands[1], 0, game.playerCount - 1))
                        {
                            // Parsing and indexing here rely on the range check just made, which
                            // admits only 0 to playerCount - 1. With playerCount 3, the tokens "0"
                            // to "2" reach this point, while "3" or "-1" fall to the
                            // invalid-player message.
                            playerValue = int.Parse(commands[1]);
                            player = game.players[playerValue];

                            // Exactly two tokens show the player's AI settings. A third token must
                            // be "set", followed by a setting name and its value tokens.
                            if (commands.Length == 2)
                            {
                                Output("Player " + playerValue, consoleColor1);
                                Output("Difficulty:               " + player.difficulty, consoleColor2);
                                Output("Color:                    " + player.color.r + "," + player.color.g + "," + player.color.b, consoleColor2);
                                Output("Density:                  " + player.aiDensity, consoleColor2);
                                Output("Build Delay:              " + player.aiBuildDelay, consoleColor2);
                                Output("Build Delay Remaining:    " + player.aiBuildDelayRemaining, consoleColor2);
                            }
                            else if (commands[2] == "set")
                            {
                                // The setting name is token 3 and values start at token 4, so each
                                // setter checks Length against 5 (or 7 for colour) before reading
                                // them.
                                if (commands.Length < 4)
                                {
                                    Output("Sub-command required for \"set\". Type /player help for a list of sub-commands.", consoleColor3);
                                }
                                else
                                {
                                    switch (commands[3])
                                    {
                                        case "difficulty":
                                            if (commands.Length < 5)
                                            {
                                                Output("Value required for this subcommand.", consoleColor3);
                                            }
                                            else if (IsIntegerInRange(commands[4], 1, 6))
                                            {
                                                // Accepts whole numbers from 1 to 6 inclusive. The
                                                // value is passed to Player.SetDifficulty with true
                                                // as the second argument, as with the density and
                                                // build-delay setters below.
                                                player.SetDifficulty(int.Parse(commands[4]), true);
                                            }
                                            else
                                            {
                                                Output("Invalid value provided: \"" + commands[4] + "\". Must be between 1 and 6", consoleColor3);
                                            }
                                            break;

                                        case "color":
                                            // Colour needs three separate channel tokens. "/player
                                            // 1 set color 1 0.5 0" splits into 7 tokens, so fewer
                                            // than 7 means at least one channel is missing. Each
                                            // channel must parse as a float from 0 to 1.
                                            if (commands.Length < 7)
                                            {
                                                Output("Separate R G B values required for this subcommand.", consoleColor3);
                                            }
                                            else if (IsFloatInRange(commands[4], 0, 1) && IsFloatInRange(commands[5], 0, 1) && IsFloatInRange(commands[6], 0, 1))
                                            {
                                                player.SetColor(float.Parse(commands[4]), float.Parse(commands[5]), float.Parse(commands[6]));
                                            }
                                            else
                                            {
                                                Output("Invalid value provided: \"" + commands[4] + " " + commands[5] + " " + commands[6] + "\". All values must be between 0.0 and 1.0", consoleColor3);
                                            }
                                            break;

                                        case "density":
                                            if (commands.Length < 5)
                                            {
                                                Output("Value required for this subcommand.", consoleColor3);
                                            }
                                            else if (IsIntegerInRange(commands[4], 0, 6))
                                            {
                                                // Density accepts whole numbers from 0 to 6
                                                // inclusive, so "2.5" is rejected even though it is
                                                // within the range.
                                                player.SetDensity(int.Parse(commands[4]), true);
                                            }
                                            else
                                            {
                                                Output("Invalid value provided: \"" + commands[4] + "\". Must be between 0 and 6", consoleColor3);
                                            }
                                            break;

                                        case "builddelay":
                                            if (commands.Length < 5)
                                            {
                                                Output("Value required for this subcommand.", consoleColor3);
                                            }
                                            else if (IsFloatInRange(commands[4], 0, 999.9f))
                                            {
                                                // Build delay accepts 0 to 999.9 and the remaining
                                                // delay accepts 0 to 999999.9, both inclusive and
                                                // both parsed as floats, so "12.5" works.
                                                player.SetBuildDelay(float.Parse(commands[4]), true);
                                            }
                                            else
                                            {
                                                Output("Invalid value provided: \"" + commands[4] + "\". Must be between 0.0 and 999.9", consoleColor3);
                                            }
                                            break;

                                        case "builddelayremaining":
                                            if (commands.Length < 5)
                                            {
                                                Output("Value required for this subcommand.", consoleColor3);
                                            }
                                            else if (IsFloatInRange(commands[4], 0, 999999.9f))
                                            {
                                                player.SetBuildDelayRemaining(float.Parse(commands[4]), true);
                                            }
                                            else
                                            {
                                                Output("Invalid value provided: \"" + commands[4] + "\". Must be between 0.0 and 999999.9", consoleColor3);
                                            }
                                            break;

                                        default:
                                            Output("Sub-command not recognized \"" + commands[3] + "\" for \"set\". Type /player help for a list of sub-commands.", consoleColor3);
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                Output("Sub-command not recognized \"" + commands[2] + "\". Type /player help for a list of sub-commands.", consoleColor3);
                            }
                        }
                        else
                        {
                            // Reached for any second token that is neither "help" nor a whole
                            // number in the player range, including words such as "ai".
                            Output("Invalid player number provided: \"" + commands[1] + "\".", consoleColor3);
                        }

                        break;

                    case "profiler":
                        if (commands.Length == 1)
                        {
                            Output("The profiler shows script execution time metrics to aid with optimization", consoleColor1);
                            Output("Active:  " + game.profilerActive, consoleColor2);
                            Output("Time:    " + game.profiler.time + "ms", consoleColor2);
                        }
                        else if (commands[1] == "help")
                        {
                            Output("The /profiler command will provide information about the profiler.", consoleColor1);
                            Output("/profiler on - turns the profiler on.", consoleColor2);
                            Output("/profiler off - turns the profiler off.", consoleColor2);
                            Output("/profiler set time # - sets the duration of a profiling session in milliseconds.", consoleColor2);
                        }
                        else if (commands[1] == "on")
                        {
                            // Both the on and off branches set the flag first and then call
                            // profiler.Reset.
                            game.profilerActive = true;
                            game.profiler.Reset();
                            Output("Profiler enabled.", consoleColor1);
                        }
                        else if (commands[1] == "off")
                        {
                            game.profilerActive = false;
                            game.profiler.Reset();
                            Output("Profiler disabled.", consoleColor1);
                        }
                        else if (commands[1] == "set")
                        {
                            if (commands.Length < 3)
                            {
                                Output("Sub-command required for \"set\". Type /profiler help for a list of sub-commands.", consoleColor3);
                            }
                            else
                            {
                                switch (commands[2])
                                {
                                    case "time":
                                        if (commands.Length < 4)
                                        {
                                            Output("Value required for this subcommand.", consoleColor3);
                                        }
                                        else if (IsIntegerInRange(commands[3], 500, 30000))
                                        {
                                            // The value is checked as a whole number from 500 to
                                            // 30000 but stored as a float, so "1500" becomes 1500
                                            // while "1500.5" is rejected. The profiler is reset
                                            // after the new time is stored.
                                            game.profiler.time = float.Parse(commands[3]);
                                            game.profiler.Reset();
                                            Output("Profiler time set to " + commands[3], consoleColor1);
                                        }
                                        else
                                        {
                                            Output("Invalid value provided: \"" + commands[3] + "\". Must be between 500 and 30000", consoleColor3);
                                        }
                                        break;

                                    default:
                                        Output("Sub-command not recognized \"" + commands[2] + "\" for \"set\". Type /profiler help for a list of sub-commands.", consoleColor3);
                                        break;
                                }
                            }
                        }
                        else
                        {
                            Output("Sub-command not recognized \"" + commands[1] + "\". Type /profiler help for a list of sub-commands.", consoleColor3);
                        }
                        break;

                    case "save":
                        if (commands.Length == 1)
                        {
                            // Quick save reuses game.fileName and refuses when it is empty,
                            // without calling MapSaver.
                            if (game.fileName.Length > 0)
                            {
                                MapSaver.Save(game, game.fileName, false);
                            }
                            else
                            {
                                Output("Invalid save name provided \"" + "" + "\"", consoleColor3);
                            }
                        }
                        else if (commands[1] == "help")
                        {
                            Output("The /save command will save your current game.", consoleColor1);
                            Output("/save - quick save of the current map with the last used name.", consoleColor2);
                            Output("/save [file name] - saves the game with the file name provided (becomes last used name).", consoleColor2);
                        }
                        break;

                    case "version":
                        if (commands.Length == 1)
                        {
                            // This is the same Settings.version value that HandleException
                            // includes in its error dialog.
                            Output("Current game version: " + Settings.version, consoleColor1);
                        }
                        else if (commands[1] == "help")
                        {
                            Output("The /version command will show your current game version.", consoleColor1);
                        }
                        break;

                    default:
                        // Reports the whole lowercased input without its slash, arguments
                        // included; for example, "/foo bar" is reported as "foo bar".
                        Output("Command not recognized \"" + i + "\". Type /help for a list of commands.", consoleColor3);
                        break;
                }
            }
        }
    }

    // Helper method for determining if string is integer value in provided range
    public bool IsIntegerInRange(string n, int low, int high)
    {
        // Both bounds are inclusive and a failed parse returns false, so callers can use int.Parse
        // on the same string afterwards. Example: ("7", 0, 6) is false, ("6", 0, 6) is true, and
        // ("6.0", 0, 6) is false because int.TryParse rejects a decimal point.
        int i;
        if (int.TryParse(n, out i) && i >= low && i <= high)
        {
            return true;
        }
        return false;
    }

    // Helper method for determining if string is float value in provided range
    public bool IsFloatInRange(string n, float low, float high)
    {
        // Same contract for floats: inclusive bounds and false on a failed parse. With bounds 0
        // and 1, "0", "0.5" and "1" all pass. float.TryParse and the later float.Parse use the
        // same current-culture rules, so they agree on which strings are numbers.
        float i;
        if (float.TryParse(n, out i) && i >= low && i <= high)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reports an exception three ways, in order: Unity's log with the optional context object, a
    /// red console line, and a paused game with a confirmation dialog showing the game version,
    /// message and stack trace. The console line goes through Output, so it is dropped when logging
    /// is off, while Debug.LogException still records the error.
    /// </summary>
    public void HandleException(System.Exception e, Object context = null)
    {
        // First send the actual error to the unity console for debugging
        Debug.LogException(e, context);

        // Next send the error to the client's console custom output
        Output("Error - " + context + ": " + e.Message + " > " + e.StackTrace, "red");

        // Pause the game
        game.ui.SetPause(true);

        // Bring up an error window using our UI's confirm window
        game.ui.ShowConfirmation("Error", "An error occured - Game version: " + Settings.version + "\n" + context + ": " + e.Message + " > " + e.StackTrace, "Close", "Exit to Menu");
    }
}
