/*
 * Measures wall-clock time spent in named code sections and prints a summary table to the game
 * console. Callers bracket a section with ScriptStart and ScriptEnd using the same name, and each
 * name maps to one index shared by five parallel lists. EndFrame must run once per frame: it
 * counts frames and, once the session passes the time limit, prints the table and calls Reset.
 * ScriptStart, ScriptEnd and EndFrame do nothing while game.profilerActive is false.
 */
using UnityEngine;
using System.Collections.Generic;

// Profiler class tracks time in each script
public class Profiler
{
	public Game game;

	// Framerate tracking
	public int frames;
	public float time;
	public System.DateTime sessionStart;

	// Script tracking
	public List<string> script = new List<string>();
	public List<int> scriptCalls = new List<int>();
	public List<float> scriptTime = new List<float>();
	public List<System.DateTime> scriptStart = new List<System.DateTime>();
	public List<bool> scriptActive = new List<bool>();

	// Constructor
	public Profiler(Game g)
	{
		game = g;
		// Report interval in milliseconds; EndFrame compares elapsed session time against it.
		time = 1000;
		Reset();
	}

	// ScriptStart marks time at start
	public void ScriptStart(string name)
	{
		if (game.profilerActive == false)
			return;

		int i = script.IndexOf(name);
		if (i < 0)
		{
			AddScript(name);
			i = script.IndexOf(name);
		}

		// A second start before an end overwrites the earlier start time, so that unfinished
		// measurement is discarded.
		if (scriptActive[i])
			Debug.Log("Profiler - Script \"" + name + "\" was started but not ended - skipping previous");
		scriptActive[i] = true;
		scriptStart[i] = System.DateTime.Now;
	}

	// ScriptEnd marks time at end
	public void ScriptEnd(string name)
	{
		if (game.profilerActive == false)
			return;

		int i = script.IndexOf(name);
		if (i < 0)
		{
			Debug.Log("Profiler - Script \"" + name + "\" not available");
			return;
		}

		if (!scriptActive[i])
		{
			Debug.Log("Profiler - Script \"" + name + "\" was ended but not started - skipping current");
			return;
		}
		// Time is added in milliseconds, and the call is counted, only for a matched start/end
		// pair.
		var diff = System.DateTime.Now - scriptStart[i];
		scriptActive[i] = false;
		scriptTime[i] += (float)diff.TotalMilliseconds;
		scriptCalls[i]++;
	}

	// EndFrame resets counters if its reached the max time
	public void EndFrame()
	{
		if (game.profilerActive == false)
			return;

		frames++;
		float diff = (float)(System.DateTime.Now - sessionStart).TotalMilliseconds;
		if (diff > time)
		{
			game.ui.console.Output("", "white");
			game.ui.console.Output("Profiler Results:", game.ui.console.consoleColor1);
			// Frame figures divide by the session length; e.g. 60 frames over a diff of 1000 ms
			// gives 60 FPS and about 16.67 ms per frame.
			game.ui.console.Output("Frames: " + frames + " FPS: " + frames/diff*1000f + " Avg Frame: " + diff / frames + "ms", game.ui.console.consoleColor1);
			game.ui.console.Output("Script                         Calls/Frame  Tot Time  Avg Time  Percent", game.ui.console.consoleColor1);
			float total = 0;

			for (int i = 0; i < script.Count; i++)
			{
				// PadRight then Substring cuts each number to a fixed column width; e.g. 120 calls
				// over 60 frames prints as "2   ", and 50 ms of a 1000 ms session prints as "5
				// %".
				game.ui.console.Output(script[i].PadRight(30) + "    " + (scriptCalls[i] / (frames * 1.0)).ToString().PadRight(4).Substring(0, 4) + "      " + (scriptTime[i] / (frames * 1.0)).ToString().PadRight(6).Substring(0, 6) + "ms  " + (scriptTime[i] / (scriptCalls[i] * 1.0)).ToString().PadRight(6).Substring(0, 6) + "ms  " + (scriptTime[i] / diff * 100f).ToString().PadRight(6).Substring(0, 6) + "%", game.ui.console.consoleColor1);
				total += scriptTime[i];
			}
			game.ui.console.Output("Total".PadRight(30) + "              " + (total / frames).ToString().PadRight(6).Substring(0, 6) + "ms  " + (total / frames).ToString().PadRight(6).Substring(0, 6) + "ms  " + (total / diff * 100f).ToString().PadRight(6).Substring(0, 6) + "%", game.ui.console.consoleColor1);
			Reset();
		}
	}
	
	// Reset restarts performance tracking
	public void Reset()
	{
		// Names stay registered and only the counters clear, so indices found with IndexOf stay
		// valid across reports.
		for (int i = 0; i < script.Count; i++)
		{
			scriptCalls[i] = 0;
			scriptTime[i] = 0;
			scriptActive[i] = false;
		}
		frames = 0;
		sessionStart = System.DateTime.Now;
	}

	// AddScript adds a script to profile
	public void AddScript(string name)
	{
		// All five lists grow together so one index addresses the same script in each.
		script.Add(name);
		scriptCalls.Add(0);
		scriptTime.Add(0);
		scriptStart.Add(System.DateTime.Now);
		scriptActive.Add(false);
	}
}
