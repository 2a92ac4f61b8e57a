/*
 * Keeps a catalogue of scripted event elements, each an action or a trigger with named parameters,
 * plus a list of events that pair triggers with actions, and runs those events against the live
 * game state. The constructor builds the catalogue and seeds three events. ProcessEvents then
 * walks every active event and ANDs all of its triggers through IsTriggered; when they all pass,
 * it switches the event off and runs its actions in order through PerformAction. IsTriggered and
 * PerformAction both check each stored variable with EventElement.ValidateVariable first and
 * disable the event when the result is empty. Both then dispatch on the element id in a switch, so
 * catalogue ids and case labels must stay in step, and the count triggers compare their values
 * through CheckComparison.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Events {
    /// <summary>
    /// Shared game state that every trigger reads and every action changes; it is set once in the
    /// constructor.
    /// </summary>
    public Game game;
    /// <summary>
    /// Catalogue of every event element. Each entry sits at the list index equal to its id (0
    /// through 48), and the seeding code below relies on that when it picks eventElements[32],
    /// [21], [38] and [9].
    /// </summary>
    public List<EventElement> eventElements;
    /// <summary>
    /// Scripted events, processed in list order. Action 5 and trigger 17 address an event by its
    /// index in this list, so removing or reordering entries shifts what they point at.
    /// </summary>
    public List<Event> events;
    public Events (Game g) {
        game = g;

        events = new List<Event>();
        // The third argument picks the kind: "Action" ids are handled in PerformAction and
        // "Trigger" ids in IsTriggered. The string list names the parameters in the same order as
        // the var slots that the per-case comments below read.
        eventElements = new List<EventElement> {
            new EventElement(0, "Game - Win", "Action", new List<string> { }, "Ends the game in victory"),
            new EventElement(1, "Game - Lose", "Action", new List<string> { }, "Ends the game in defeat"),

            new EventElement(2, "Dialogue - Show Message", "Action", new List<string> { "Message" }, "Displays a dialogue message"),
            new EventElement(3, "Dialogue - Show Menu", "Action", new List<string> { }, "Displays a dialogue menu"),
            new EventElement(4, "Dialogue - Add Menu Option", "Action", new List<string> { "Message", "EventID" }, "Adds a dialogue menu option"),

            new EventElement(5, "Event - Set Active", "Action", new List<string> { "EventID", "Active" }, "Set an event active or inactive"),
            new EventElement(6, "Dialogue - Clear", "Action", new List<string> { }, "Clear all dialogue"),

            new EventElement(7, "Camera - Set Location", "Action", new List<string> { "Tile X", "Tile Y", "Time" }, "Set the location of the camera and time to move"),
            new EventElement(8, "Camera - Set Rotation", "Action", new List<string> { "Rotation", "Tilt", "Time" }, "Set the angle of the camera and time to rotate"),
            new EventElement(9, "Camera - Set Zoom", "Action", new List<string> { "Zoom", "Time" }, "Set the zoom of the camera and time to zoom"),
            new EventElement(10, "Camera - Set All", "Action", new List<string> { "Tile X", "Tile Y", "Rotation", "Tilt", "Zoom", "Time"}, "Set the location, angle, zoom of the camera and time to transition"),

            new EventElement(11, "Camera - Start Rotation", "Action", new List<string> { "Rotation Speed", "Tilt" }, "Start rotating the camera"),
            new EventElement(12, "Camera - Stop Rotation", "Action", new List<string> { }, "Stop rotating the camera"),

            new EventElement(13, "Campaign - Load Upgrades", "Action", new List<string> { }, "Load campaign upgrade data"),
            new EventElement(14, "Campaign - Set Difficulty", "Action", new List<string> { }, "Sets the difficulty for all AI players based on the current campaign difficulty setting"),

            new EventElement(15, "Game - Pause", "Action", new List<string> { }, "Pause the game"),
            new EventElement(16, "Game - Unpause", "Action", new List<string> { }, "Unpause the game"),

            new EventElement(17, "Event - Active", "Trigger", new List<string> { "EventID", "Active" }, "Triggers when an event has the active status indicated"),
            new EventElement(18, "Dialogue - Showing", "Trigger", new List<string> { }, "Triggers when the dialogue box is showing"),
            new EventElement(19, "Game - Time Elapsed", "Trigger", new List<string> { "Time" }, "Triggers when the time indicated has elapsed"),

            new EventElement(20, "Player - Upgrade Unlocked", "Trigger", new List<string> { "Player", "Building", "Upgrade" }, "Triggers when the indicated player completes an upgrade"),
            new EventElement(21, "Player - All Building Count", "Trigger", new List<string> { "Player", "Comparison", "Count" }, "Triggers when all buildings for the player meets the count conditions"),
            new EventElement(22, "Player - Territory Size", "Trigger", new List<string> { "Player", "Comparison", "Count" }, "Triggers when the territory size for the player meets the count conditions"),
            new EventElement(23, "Player - Networks", "Trigger", new List<string> { "Player", "Comparison", "Count" }, "Triggers when all networks for the player meets the count conditions"),
            new EventElement(24, "Player - Building Count", "Trigger", new List<string> { "Player", "Building", "Comparison", "Count" }, "Triggers when a specific building for the player meets the count conditions"),
            new EventElement(25, "Player - Total Metal", "Trigger", new List<string> { "Player", "Comparison", "Count" }, "Triggers when all metal for the player meets the count conditions"),
            new EventElement(26, "Player - Total Energy", "Trigger", new List<string> { "Player", "Comparison", "Count" }, "Triggers when all energy for the player meets the count conditions"),
            new EventElement(27, "Player - Tech Available", "Trigger", new List<string> { "Player", "Comparison", "Count" }, "Triggers when available tech for the player meets the count conditions"),
            new EventElement(28, "Player - Tech Used", "Trigger", new List<string> { "Player", "Comparison", "Count" }, "Triggers when used tech for the player meets the count conditions"),
            new EventElement(29, "Player - Tech Total", "Trigger", new List<string> { "Player", "Comparison", "Count" }, "Triggers when total tech for the player meets the count conditions"),

            new EventElement(30, "Player - Reset Upgrades", "Action", new List<string> { "Player" }, "Resets all upgrades for the player"),
            new EventElement(31, "Console - Log", "Action", new List<string> { "Message" }, "Logs a message in the console"),

            new EventElement(32, "Player - Destroy All Enemies", "Trigger", new List<string> { }, "Triggers when all enemy buildings are destroyed"),
            new EventElement(33, "Timer - Set Time", "Action", new List<string> { "Timer", "Time" }, "Sets the time for a timer"),
            new EventElement(34, "Timer - At Time", "Trigger", new List<string> { "Timer", "Time" }, "Triggers when the time is equal to or less than the time indicated for a timer"),

            new EventElement(35, "Dialogue - Show Tech Info", "Action", new List<string> { "Building", "Tech" }, "Displays information about a building or a tech upgrade"),

            new EventElement(36, "Game - Paused", "Trigger", new List<string> { }, "Triggers when the game is paused"),
            new EventElement(37, "Game - Unpaused", "Trigger", new List<string> { }, "Triggers when the game is unpaused"),

            new EventElement(38, "Camera - Move to Player", "Action", new List<string> { "Player", "Time" }, "Set the location of the camera to a player and time to move"),

            new EventElement(39, "Campaign - Check Difficulty", "Trigger", new List<string> { "Difficulty" }, "Checks the current difficulty rating from the campaign"),

            new EventElement(40, "Player - Set Rebuild Only", "Action", new List<string> { "Player", "Rebuild Only" }, "Sets the rebuild only option on or off for an AI player"),
            new EventElement(41, "Player - Set Difficulty", "Action", new List<string> { "Player", "AI Difficulty" }, "Sets the difficulty setting for an AI player"),
            new EventElement(42, "Player - Set Build Speed", "Action", new List<string> { "Player", "Build Speed" }, "Sets the build speed for an AI player"),
            new EventElement(43, "Player - Set Building Available", "Action", new List<string> { "Player", "Building", "Available" }, "Sets if a building is available for an AI player"),
            new EventElement(44, "Player - Add Building", "Action", new List<string> { "Tile X", "Tile Y", "Player", "Building", "Instant" }, "Adds a building on a tile for a player"),
            new EventElement(45, "Player - Set Upgrade Level Available", "Action", new List<string> { "Player", "Building", "Upgrade" }, "Sets the max upgrade level for a building"),
            new EventElement(46, "Player - Rebuild All", "Action", new List<string> { "Player", "Instant" }, "Rebuilds all buildings destroyed on all times for a player"),

            new EventElement(47, "Dialogue - Not Showing", "Trigger", new List<string> { }, "Triggers when the dialogue box is not showing"),

            new EventElement(48, "Player - Destroy Random Building", "Action", new List<string> { "Player" }, "Destroys a random building for the player"),
        };

        // Seed event 0: its single trigger (id 32, all enemies destroyed) fires the win action (id
        // 0). Each var slot is written only after SetEventElement has assigned the element.
        AddEvent();
        events[0].name = "Win Conditions";
        events[0].AddElement("Trigger");
        events[0].triggers[0].SetEventElement(eventElements[32]);
        events[0].AddElement("Action");
        events[0].actions[0].SetEventElement(eventElements[0]);

        AddEvent();
        events[1].name = "Lose Conditions";
        events[1].AddElement("Trigger");
        events[1].triggers[0].SetEventElement(eventElements[21]);
        // The lose trigger reads as player 0, comparison "=", count 0, so CheckComparison(0,
        // total, "=") becomes true once player 0's summed building count reaches 0.
        events[1].triggers[0].var[0] = "0";
        events[1].triggers[0].var[1] = "=";
        events[1].triggers[0].var[2] = "0";
        events[1].AddElement("Action");
        events[1].actions[0].SetEventElement(eventElements[1]);

        // Seed event 2 has no triggers, so the AND in ProcessEvents stays true and it fires on the
        // first ProcessEvents call outside edit mode. The camera moves to player 0's first network
        // over time 2, then zooms to 10 over the same time 2.
        AddEvent();
        events[2].name = "Zoom to player";
        events[2].AddElement("Action");
        events[2].actions[0].SetEventElement(eventElements[38]);
        events[2].actions[0].var[0] = "0";
        events[2].actions[0].var[1] = "2";
        events[2].AddElement("Action");
        events[2].actions[1].SetEventElement(eventElements[9]);
        // PerformAction negates the zoom value, so the camera call receives -10 with time 2.
        events[2].actions[1].var[0] = "10";
        events[2].actions[1].var[1] = "2";

    }

    /// <summary>
    /// Appends an empty event; the constructor then fills it in through its known index.
    /// </summary>
    public void AddEvent () {
        events.Add(new Event());
    }
    
    public void ProcessEvents() {
        // Returns at once in edit mode, so no trigger is evaluated and no action runs while
        // editing.
        if (game.modeEdit)
            return;

        // An event fires at most once while it stays active. A firing event is switched off before
        // its actions run, and it stays off until something sets active again, such as action 5.
        foreach (Event e in events) {
            if (e.active) {
                bool triggered = true;
                // The &= operator does not short-circuit, so every trigger is still evaluated and
                // validated after one has failed. With zero triggers the result stays true and the
                // event fires at once.
                foreach (Element trigger in e.triggers)
                    triggered &= IsTriggered(e, trigger);
                if (triggered) {
                    if (e.log) game.ui.console.Output("Event '" + e.name + "' triggered", "green");
                    // Cleared before the actions run, so an action that re-activates this same
                    // event through id 5 leaves it active, and the event can fire again on a later
                    // pass.
                    e.active = false;
                    // If one action fails validation, PerformAction returns early, but this loop
                    // still runs the remaining actions.
                    foreach (Element action in e.actions)
                        PerformAction(e, action);
                }
            }
        }
    }
    /// <summary>
    /// Runs one action of event e. The switch keys on the element id and reads the parameters from
    /// a.var as strings, parsing them with int.Parse or float.Parse; for yes/no parameters only the
    /// exact string "Y" counts as yes.
    /// </summary>
    public void PerformAction (Event e, Element a) {
        //verify variables and their values - if not proper, disable the event
        for (int i=0; i < a.var.Length; i++) {
            // An empty string from ValidateVariable marks the value as invalid for its declared
            // type. The event is switched off and this action is skipped before any parse below
            // sees the bad value.
            if (EventElement.ValidateVariable (game, a.eventElement.varType[i], a.var[i]) == string.Empty) {
                game.ui.console.Output("Event '" + e.name + "' disabled - invalid variable value detected: " + a.eventElement.varType[i] + " - " + a.var[i], "red");
                e.active = false;
                return;
            }
        }

        // When the event logs, the action's display text is echoed with its line breaks flattened
        // to " - ". This is also the only output action 31 produces, since its case does nothing.
        if (e.log)
            game.ui.console.Output(a.GetElementDisplayText().Replace("\n"," - "), "grey");

        switch (a.eventElement.id) {
            case 0: game.ui.EndGame(true); break; //win game
            case 1: game.ui.EndGame(false); break; //lose game

            case 2: game.ui.AddDialogue("message", a.var[0], 0, 0); break; //message
            case 3: game.ui.AddDialogue("menu", string.Empty, 0, 0); break; //menu    

            //menu item
            //var[0] = message
            //var[1] = event ID
            case 4: game.ui.AddDialogue("menu item", a.var[0], int.Parse(a.var[1]), 0); break;
            // Targets an event by its index in events; "Y" activates it and any other value
            // deactivates it, which can re-arm an event that has already fired.
            case 5: game.events.events[int.Parse(a.var[0])].active = (a.var[1] == "Y"); break; //event active / inactive
            case 6: game.ui.ClearDialogue(); break; //clear dialogue

            //campaign event - set camera
            case 7: game.SetCameraMovement("Move", float.Parse(a.var[2]), float.Parse(a.var[0]), float.Parse(a.var[1]), true); break;
            // SetCameraMovement receives the movement kind, the transition time, then two values
            // and true. For Move in case 7 those two values are tile X and Y; here they are
            // rotation and tilt.
            case 8: game.SetCameraMovement("Rotate", float.Parse(a.var[2]), float.Parse(a.var[0]), float.Parse(a.var[1]), true); break;
            // Zoom is passed negated, with 0 as the second value; a zoom of 10 over time 2 becomes
            // ("Zoom", 2, -10, 0, true).
            case 9: game.SetCameraMovement("Zoom", float.Parse(a.var[1]), -float.Parse(a.var[0]), 0, true); break;
            // Starts all three movements with the same transition time, taken from var[5].
            case 10:
                game.SetCameraMovement("Move", float.Parse(a.var[5]), float.Parse(a.var[0]), float.Parse(a.var[1]), true);
                game.SetCameraMovement("Rotate", float.Parse(a.var[5]), float.Parse(a.var[2]), float.Parse(a.var[3]), true);
                game.SetCameraMovement("Zoom", float.Parse(a.var[5]), -float.Parse(a.var[4]), 0, true);
               break;
            //campaign event - camera rotate
            case 11: game.SetCameraMovement("Revolve", 0, float.Parse(a.var[0]), float.Parse(a.var[1]), true); break;
            // Revolve with time 0 and false as the last flag stops the rotation that case 11
            // starts with true.
            case 12: game.SetCameraMovement("Revolve", 0, 0, 0, false); break;

            //load campaign upgrades / depracated
            case 13:

                //load the campaign designed upgrades
                List<Mission> campaignMissions = Planet.GetCampaignMissions();
                // Marks mission i as completed when the difficulty recorded for it is at least the
                // current campaign difficulty; recorded 2 against current 1 counts, recorded 1
                // against current 2 does not. The recorded list and campaignMissions share the
                // index i.
                for (int i=0; i < game.settings.campaignCompletedDifficulty.Count; i++) {
                    if (game.settings.campaignCompletedDifficulty[i] >= game.settings.campaignDifficulty)
                        campaignMissions[i].completed = true;
                }

                //disable previously built buildings
                for (int b=0; b < game.players[0].buildingAvailable.Length; b++) {
                    // All of player 0's buildings and upgrades are cleared first, so only what
                    // completed missions grant below ends up available.
                    game.players[0].buildingAvailable[b] = false;
                }
                foreach (Upgrade u in game.players[0].upgrades) {
                    u.available = false;
                    u.unlocked = false;
                }

                //set the available upgrades not the built upgrades - that comes later
                foreach (Mission m in campaignMissions) {
                    if (m.completed) {
                        foreach (string t in m.tech) {
                            // Each tech string holds a two-digit building id in characters 0-1,
                            // then single digits at positions 3, 5, 7 and so on. In a string like
                            // 05,0,2 the id is 5 and the digits read are 0 and 2.
                            int bID = int.Parse(t.Substring(0, 2));
                            // The bound is the string length, so for a 6-character string j takes
                            // 3 and 5 and stops at 7.
                            for (int j = 3; j <= t.Length; j += 2) {
                                int index = int.Parse(t.Substring(j, 1));
                                // Digit 0 makes the building itself available. Any other digit n
                                // makes every upgrade of that building with index below n
                                // available, so 2 opens indexes 0 and 1.
                                if (index == 0) {
                                    game.players[0].buildingAvailable[bID] = true;
                                } else {
                                    foreach (Upgrade up in game.players[0].upgrades) {
                                        if (up.buildingID == bID && up.index < index)
                                            up.available = true;
                                    }
                                }
                            }
                        }
                    }
                }
                // Refreshes the building UI once, after all availability flags are set.
                game.ui.UpdateUIBuildings(true); break; //setup earned upgrades (campaign only)

            //campaign event - set campaign difficulty
            case 14:
                // Applies the campaign difficulty to every player numbered above 0, leaving player
                // 0 untouched.
                foreach (Player p in game.players) {
                    if (p.player > 0) p.SetDifficulty(game.campaignDifficulty, false);
                }
               break;

            case 15: game.ui.SetPause(true); break;

            case 16: game.ui.SetPause(false); break;

            case 30: game.ui.ResetUpgrades(int.Parse(a.var[0])); break;

            // Does nothing itself; the message reaches the console through the logging line above
            // when the event logs, and this empty case keeps the id out of the default branch.
            case 31: break;

            //sets the time for a timer - used by timer trigger
            /*
             * var[0] = timer ID
             * var[1] = time */
            case 33: game.SetTimer(int.Parse(a.var[0]), float.Parse(a.var[1])); break;

            //adds a new dialogue box to show a tech or building description
            /*
             * var[0] = building (0..^)
             * var[1] = tech (0..4)
             */ 
            case 35: game.ui.AddDialogue("technology", string.Empty, int.Parse(a.var[0]), int.Parse(a.var[1])); break;

            //moves the camera to the given player
            /*
             * var[0] = player index 
             * var[1] = time */
            case 38:
                //can't do this if they don't have a network or their network is eliminated
                if (game.players[int.Parse(a.var[0])].networks != null && game.players[int.Parse(a.var[0])].networks.Count > 0) {
                    //locate the center of the first player network - approximation
                    float avgX = 0;
                    float avgZ = 0;
                    // Reached only when the player has at least one network. The target is the
                    // mean tile position of the first network only; tiles at x,z (0,0) and (2,4)
                    // average to (1,2).
                    foreach (Tile t in game.players[int.Parse(a.var[0])].networks[0].tiles) {
                        avgX += t.p.x;
                        avgZ += t.p.z;
                    }
                    avgX /= game.players[int.Parse(a.var[0])].networks[0].tiles.Count;
                    avgZ /= game.players[int.Parse(a.var[0])].networks[0].tiles.Count;
                    // The averaged point goes through Game.PtoC, and its x and z become the camera
                    // Move values, with var[1] as the time.
                    Vector3 c = Game.PtoC(new Vector3(avgX, 0, avgZ));
                    game.SetCameraMovement("Move", float.Parse(a.var[1]), c.x, c.z, true);
                }
                break;

            //set the rebuild only option on or off for an AI player
            /*
             * var[0] - player index
             * var[1] - rebuild only = Y / N */
            case 40: game.players[int.Parse(a.var[0])].rebuildOnly = (a.var[1] == "Y"); break;

            case 41: game.players[int.Parse(a.var[0])].SetDifficulty(int.Parse(a.var[1]), true); break;

            case 42: game.players[int.Parse(a.var[0])].SetBuildDelay(float.Parse(a.var[1]), true); break;

            //sets the availability of a building for an AI player
            /*
             * var[0] - player index
             * var[1] - building index
             * var[2] - available = Y / N */
            case 43:
                // Only the literal "Y" makes the building available, and the building UI is
                // refreshed right after.
                game.players[int.Parse(a.var[0])].buildingAvailable[int.Parse(a.var[1])] = a.var[2] == "Y";
                game.ui.UpdateUIBuildings(true);
                break;

            //adds a building on a tile for a player
            /*
             * var[0] - X index of tile
             * var[1] - Z index of tile
             * var[2] - player index
             * var[3] - building index
             * var[4] - Instant - Y if yes */
            case 44:
                // Tiles are indexed [x, z]. Owner and building index come straight from the
                // parameters, and "Y" requests an instant build.
                game.tiles[int.Parse(a.var[0]), int.Parse(a.var[1])].AddBuilding(int.Parse(a.var[2]), int.Parse(a.var[3]), (a.var[4] == "Y")); break;

            //sets the availability of an upgrade index for a building for a player
            /*
             * var[0] - player index
             * var[1] - building index
             * var[2] - upgrade index */
            case 45:
                // Sets availability for every upgrade of the chosen building. Indexes below var[2]
                // become available and the rest unavailable, so var[2] = 2 opens 0 and 1 and
                // closes 2 and above, while 0 closes all of them.
                foreach (Upgrade u in game.players[int.Parse(a.var[0])].upgrades) {
                    if (u.buildingID == int.Parse(a.var[1]))
                        u.available = u.index < int.Parse(a.var[2]);
                }
                break;

            //rebuilds lost buildings for the player
            /*
             * var[0] - player index
             * var[1] - instant? */
            case 46:
                Tile rebuildTile;
                Tile[,] tileA = game.tiles;
                int lX = tileA.GetLength(0);
                int lZ = tileA.GetLength(1);
                // Scans the whole grid. lastBuildingID holds one entry per player, and any value
                // above -1 is rebuilt on that tile with that building id.
                for (int x = 0; x < lX; x++) {
                    for (int z = 0; z < lZ; z++) {
                        rebuildTile = tileA[x, z];
                        if (rebuildTile.lastBuildingID[int.Parse(a.var[0])] > -1) rebuildTile.AddBuilding(int.Parse(a.var[0]), rebuildTile.lastBuildingID[int.Parse(a.var[0])], (a.var[1] == "Y"));
                    }
                }
                break;

            //blows up a random building for the player
            /*
             * var[0] - player index */
            case 48:
                List<Tile> possibleTiles = new List<Tile>();
                Tile tile;
                Tile[,] tileGrid = game.tiles;
                int maxX = tileGrid.GetLength(0);
                int maxZ = tileGrid.GetLength(1);
                // Collects every tile whose player matches the index in var[0]; if none is found,
                // nothing is destroyed.
                for (int x = 0; x < maxX; x++) {
                    for (int z = 0; z < maxZ; z++) {
                        tile = tileGrid[x, z];
                        if (tile.player == int.Parse(a.var[0])) possibleTiles.Add(tile);
                    }
                }
                if (possibleTiles.Count > 0) {
                    // Reseeds the shared UnityEngine.Random state from the clock before picking;
                    // 500 ms at second 30 gives 500 * 30 * 1000 = 15,000,000. Random.Range with
                    // int bounds excludes the upper one, so the index lies in 0 to Count - 1.
                    Random.InitState((int)(System.DateTime.Now.Millisecond * System.DateTime.Now.Second * 1000f));
                    possibleTiles[Random.Range(0, possibleTiles.Count)].Destroy(true);
                }
                break;

            // Any id without a case here, including every trigger id, only reports the missing
            // handler, and only when the event logs.
            default:
                if (e.log) game.ui.console.Output("Action conditions not set: " + a.eventElement.name, "red");
                break;
        }
    }
    /// <summary>
    /// Evaluates one trigger of event e against the current game state. Variables are validated
    /// first, as in PerformAction; the switch then reads the strings in t.var, and the count cases
    /// total their value in intValue before calling CheckComparison.
    /// </summary>
    public bool IsTriggered(Event e, Element t) {
        //verify variables and their values - if not proper, disable the event
        for (int i = 0; i < t.var.Length; i++) {
            if (EventElement.ValidateVariable(game, t.eventElement.varType[i], t.var[i]) == string.Empty) {
                game.ui.console.Output("Event '" + e.name + "' disabled - invalid variable value detected: " + t.eventElement.varType[i] + " - " + t.var[i], "red");
                e.active = false;
                return false;
            }
        }

        // Accumulator for the summing cases. It starts at 0 on each call, so an empty network list
        // or count array sums to 0.
        int intValue = 0;
        // Id 17 compares another event's active flag with var[1] == "Y". Id 19 passes once
        // elapsedTime reaches var[0], id 34 once the timer at var[0] is at or below var[1], and id
        // 39 only on an exact campaign difficulty match.
        switch (t.eventElement.id) {
            //event active = t.var[0] = event id; t.var[1] = Y|N
            case 17: return events[int.Parse(t.var[0])].active == (t.var[1] == "Y");

            //dialogue showing
            case 18: return game.ui.dialogueShowing;

            //time elapsed
            case 19: return game.elapsedTime >= float.Parse(t.var[0]);

            //upgrade unlocked
            //t.var[0] = player
            //t.var[1] = building
            //t.var[2] = upgrade
            case 20:
                // True as soon as any upgrade of player var[0] matches both the building id and
                // the upgrade index and is unlocked; no match gives false.
                foreach (Upgrade u in game.players[int.Parse(t.var[0])].upgrades) {
                    if (u.buildingID == int.Parse(t.var[1]) && u.index == int.Parse(t.var[2]) && u.unlocked) return true;
                }
                return false;

            //total building count for player
            //t.var[0] = player index
            //t.var[1] = comparison
            //t.var[2] = count
            case 21:
                // Sums every entry of the player's buildingCount array; counts 3, 0 and 2 give 5.
                foreach (int c in game.players[int.Parse(t.var[0])].buildingCount) {
                    intValue += c;
                }
                return CheckComparison(int.Parse(t.var[2]), intValue, t.var[1]);

            //territory size
            //t.var[0] = player index
            //t.var[1] = comparison
            //t.var[2] = count
            case 22:
                // Territory is the sum of tileCount over all of the player's networks.
                foreach (Network n in game.players[int.Parse(t.var[0])].networks) {
                    intValue += n.tileCount;
                }
                return CheckComparison(int.Parse(t.var[2]), intValue, t.var[1]);
                
            //network count for player
            //t.var[0] = player index
            //t.var[1] = comparison
            //t.var[2] = count
            case 23:
                // The number of separate networks the player has right now.
                intValue = game.players[int.Parse(t.var[0])].networks.Count;
                return CheckComparison(int.Parse(t.var[2]), intValue, t.var[1]);

            //building count for player
            //t.var[0] = player index
            //t.var[1] = building index
            //t.var[2] = comparison
            //t.var[3] = count
            case 24:
                // Count for one building type, indexed by the building id in var[1]; comparison
                // and count shift to var[2] and var[3].
                intValue = game.players[int.Parse(t.var[0])].buildingCount[int.Parse(t.var[1])];
                return CheckComparison(int.Parse(t.var[3]), intValue, t.var[2]);

            //total metal for player
            //t.var[0] = player index
            //t.var[1] = comparison
            //t.var[2] = count
            case 25:
                foreach (Network n in game.players[int.Parse(t.var[0])].networks) {
                    // Each network's metal is cut to an int before it is added, so two networks
                    // holding 2.7 each give 4, not 5.
                    intValue += (int)n.metal;
                }
                return CheckComparison(int.Parse(t.var[2]), intValue, t.var[1]);

            //total energy for player
            //t.var[0] = player index
            //t.var[1] = comparison
            //t.var[2] = count
            case 26:
                foreach (Network n in game.players[int.Parse(t.var[0])].networks) {
                    // Same per-network truncation as metal above.
                    intValue += (int)n.energy;
                }
                return CheckComparison(int.Parse(t.var[2]), intValue, t.var[1]);

            //total tech avaialable for player
            //t.var[0] = player index
            //t.var[1] = comparison
            //t.var[2] = count
            case 27:
                // Available tech is total minus spent; 10 earned and 7 spent give 3.
                intValue = game.players[int.Parse(t.var[0])].technology - game.players[int.Parse(t.var[0])].technologySpent;
                return CheckComparison(int.Parse(t.var[2]), intValue, t.var[1]);

            //used tech for player
            //t.var[0] = player index
            //t.var[1] = comparison
            //t.var[2] = count
            case 28:
                intValue = game.players[int.Parse(t.var[0])].technologySpent;
                return CheckComparison(int.Parse(t.var[2]), intValue, t.var[1]);

            //total tech for player
            //t.var[0] = player index
            //t.var[1] = comparison
            //t.var[2] = count
            case 29:
                intValue = game.players[int.Parse(t.var[0])].technology;
                return CheckComparison(int.Parse(t.var[2]), intValue, t.var[1]);

            //returns true if all enemies are eliminated
            case 32:
                // Any player numbered above 0 whose network list is non-empty still counts, so the
                // trigger fails at once.
                foreach (Player p in game.players) {
                    //if there are still enemy networks, no win
                    if (p.player > 0 && p.networks != null && p.networks.Count > 0) return false;
                }
                //check if there are any buildings (other than collector - refinery, mine)
                for (int x = 0; x <= game.mapX; x++) {
                    // Both loops run up to mapX and mapZ inclusive, treating them as the last tile
                    // indexes. A tile owned by any player above 0 holding a building id other than
                    // 10 also blocks the result.
                    for (int z = 0; z <= game.mapZ; z++) {
                        if (game.tiles[x, z].player > 0 && game.tiles[x, z].buildingID != 10) return false;
                    }
                }
                // Reached only when no player above 0 has a network and no such player owns a tile
                // with a building other than id 10.
                return true;

            //timer has reached set time
            /*
             * var[0] - timer index
             * var[1] - time */
            case 34: return (game.timer[int.Parse(t.var[0])] <= float.Parse(t.var[1]));

            //game is paused
            case 36: return game.paused;

            //game is unpaused
            case 37: return !game.paused;

            //campaign difficulty
            case 39: return game.campaignDifficulty == int.Parse(t.var[0]);

            //dialogue is not showing
            case 47: return !game.ui.dialogueShowing;
            
            // An unknown id counts as a broken trigger: it is reported and the event disabled,
            // whether or not the event logs.
            default:
                game.ui.console.Output ("Event '" + e.name + "' disabled - trigger conditions not set: " + t.eventElement.name, "red");
                e.active = false;
                return false;
        }
    }
    /// <summary>
    /// Tests var1 op var2, with the configured count as var1 and the live value as var2. So "&lt;"
    /// with count 5 is true once the live value is 6 or more, and "=" with 0 against 0 is true.
    /// Only the five spellings below are recognised; "&gt;=" or any other text returns false.
    /// </summary>
    public bool CheckComparison (int var1, int var2, string comparison) {
        switch (comparison) {
            case "<": return var1 < var2;
            case ">": return var1 > var2;
            case "<=": return var1 <= var2;
            // "=>" is the spelling that tests var1 >= var2.
            case "=>": return var1 >= var2;
            case "=": return var1 == var2;
            default: return false;
        }
    }
}
