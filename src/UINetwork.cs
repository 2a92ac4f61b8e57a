/*
 * Panel fields for one network's metal and energy readouts; the constructor stores the game and
 * network it is given, and Hover shows or hides every object in hoverObjects together.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINetwork : MonoBehaviour
{
	public Game game;
	public Network network;
	
	public Text displayName;
	public Text metal;
	public Text metalMax;
	public Text metalProduction;
	public Text energy;
	public Text energyMax;
	public Text energyProduction;
	public Text energyUsage;
	public RectTransform metalMask;
	public RectTransform energyMask;
	public GameObject[] hoverObjects;
	
	
	public UINetwork (Game g, Network n)
	{
		game = g;
		network = n;
	}
	
	public void Click ()
	{
	}
	
	public void Hover (bool on)
	{
		foreach (GameObject go in hoverObjects)
		{
			go.SetActive(on);
		}
	}
}
