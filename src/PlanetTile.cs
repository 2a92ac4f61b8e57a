using UnityEngine;
using System;
using System.Collections.Generic;

// PlanetTile class represents an individual tile on a planet which can be selected by the user (used in Menu)
public class PlanetTile : MonoBehaviour
{
	// References to other objects in the game
	public Menu menu;
	public Planet planet;
	
	// Tile parameters
	public int id;
	public MeshFilter meshFilter;
	public MeshCollider meshCollider;
	public int color;

	// List of tiles which are adjacent to this one
	public HashSet<int> adjacentTiles;

	// Setup is called when the tile is created
	public void Setup(Menu m, Planet p, int i, int c)
	{
		menu = m;
		planet = p;
		id = i;
		color = c;
		meshFilter = gameObject.GetComponent<MeshFilter>();
		meshCollider = gameObject.GetComponent<MeshCollider>();

		adjacentTiles = new HashSet<int>();

		// Populates list of adjacent tiles
		int faceid = 0;
		// Two faces are adjacent when they share any vertex index; the face's own index is
		// excluded, so a tile is never its own neighbour.
		foreach (List<int> face in planet.faces)
		{
			foreach (int corner in planet.faces[id])
			{
				if (face.Contains(corner) && faceid != id)
				{
					adjacentTiles.Add(faceid);

					// Used for campaign when all land neighbors are conquered (change to special land color)
					if (menu.missionType == "Campaign" && planet.tileType[id] == (int)TileType.Land && planet.tileType[faceid] == (int)TileType.Debris)
					{
						planet.tileType[id] = (int)TileType.Special;
						color = (int)TileType.Special;
						foreach (Mission mission in planet.missions)
						{
							if (mission.tileID == id)
								mission.available = true;
						}
					}
				}
			}
			faceid++;
		}

		// Setup can change color to Special above, so the mesh is built only after the neighbour
		// scan.
		ResetMesh();
	}

	// OnMouseOver highlights the tile when the player is mousing over it
	public void OnMouseOver()
	{
		if (planet.selectedTile != id)
			UpdateMesh (color, color == (int)TileType.Void ? 6 : 2, 0.95f);
		planet.hoverTile = id;
	}

	// OnMouseExit resets the highlight when the player is no longer mousing over it
	public void OnMouseExit()
	{
		if (planet.hoverTile == id)
		{
			planet.hoverTile = -1;
		}
		if (planet.selectedTile != id)
			UpdateMesh(color, 1, 0.95f);
	}

	// OnMouseDown shows the mission brief when the player clicks a land tile
	// Clicking void will return the player from the mission brief to the campaign map
	public void OnMouseDown()
	{
		// Skip touch event if clicked on the planet menu
		if (menu.clickBlocked)
			return;

		// Select when copying map in editor
		if (menu.editorMapCopy)
		{
			// Editor copy and move modes consume the click before selection, so the previously
			// selected tile keeps its highlight.
			menu.CopyMap(id);
			return;
		}

		// Select when moving map in editor
		if (menu.editorMapMove)
		{
			menu.MoveMap(id);
			return;
		}

		// Unhighlight previous selected tile
		if (planet.selectedTile > -1)
			planet.planetTiles[planet.selectedTile].ResetMesh();

		menu.selectedMission = null;
		// If several missions share this tile, the last one in the list wins.
		foreach (Mission mission in planet.missions)
		{
			if (mission.tileID == id)
				menu.selectedMission = mission;
		}

		// Move back to campaign
		if (color == (int)TileType.Void && menu.missionType == "Campaign")
		{
			menu.ShowCampaignMap(-1);
		}
		else
		{
			UpdateMesh(color, 5, 0.9f);
			planet.selectedTile = id;

			if (menu.missionType == "Campaign")
			{
				// Assumes every non-void campaign tile has a mission; selectedMission is null
				// otherwise.
				menu.ShowCampaignMap(menu.selectedMission.missionID);
			}
			else if (menu.missionType == "Editor")
			{
				if (menu.selectedMission == null)
					menu.ShowEditorMenu(0);
				else
					menu.ShowEditorMenu(1);
			}
		}
	}

	// Updates the color of the mesh - used to highlight when the players mouses over the tile
	public void UpdateMesh(int c1, int c2, float edge = 0.95f)
	{
		// A void tile keeps its void edge color unless c2 is 5 (selected) or 6 (void hover).
		meshFilter.mesh = planet.GetMesh(planet.faces[id], planet.colors[c1], planet.colors[c1 == (int)TileType.Void && c2 != 5 && c2 != 6 ? (int)TileType.Void : c2], edge);
		// The collider shares the new mesh so mouse hits follow the redrawn shape.
		meshCollider.sharedMesh = meshFilter.mesh;
	}

	// Resets the mesh to the original colors
	public void ResetMesh()
	{
		UpdateMesh(color, 1, 0.95f);
	}
}
