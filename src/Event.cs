using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scripted map event: a named list of triggers and actions that can be switched on or off and
/// logged.
/// </summary>
public class Event
{
    // name of this event
    public string name;

    // is this event currently active
    public bool active;

    // log triggered events and actions to player
    public bool log;

    // list of triggers and actions
    public List<Element> triggers;
    public List<Element> actions;

    // constructor
    public Event()
    {
        name = "New Event";
        active = true;
        log = true;
        triggers = new List<Element>();
        actions = new List<Element>();
    }

    // adds a new trigger or action element (without a valid element type)
    public void AddElement(string type)
    {
        // Any type other than "Trigger" is treated as an action.
        if (type == "Trigger")
        {
            triggers.Add(new Element(type));
        }
        else
        {
            actions.Add(new Element(type));
        }
    }

    // removes triggers or actions at the specfied location from the list
    public void RemoveElement(string type, int e)
    {
        if (type == "Trigger")
        {
            // Removes by value after indexing, so a bad index throws, and an equal element that
            // comes earlier would be removed in its place.
            triggers.Remove(triggers[e]);
        }
        else
        {
            actions.Remove(actions[e]);
        }
    }

    // copies this event and its triggers/actions into a new object
    public Event Copy()
    {
        Event copy = new Event();

        // copy start variables
        copy.name = name;
        copy.active = active;
        copy.log = log;
        foreach (Element e in triggers)
        {
            // The EventElement definition is shared by reference; only the var strings are copied
            // into new arrays.
            copy.triggers.Add(new Element("Trigger", e.eventElement));
            // An element whose type is not chosen yet has no var, and its copy none either.
            for (int i = 0; e.var != null && i < e.var.Length; i++)
            {
                copy.triggers[copy.triggers.Count - 1].var[i] = e.var[i];
            }
            
        }
        foreach (Element e in actions)
        {
            copy.actions.Add(new Element("Action", e.eventElement));
            for (int i = 0; e.var != null && i < e.var.Length; i++)
            {
                copy.actions[copy.actions.Count - 1].var[i] = e.var[i];
            }
        }

        return copy;
    }
}
