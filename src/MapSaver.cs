/*
 * Serializes the state of a running game or editor map into one XML document and writes it to a
 * file. Save builds the tree top-down under a Data root, in this order: Map settings, then the
 * Players, Projectiles, Timers, Tiles and Events sections. It then picks the editor or saves
 * folder and writes the file. AddElement is the helper for the simple Map children that hold a
 * text value. Every number is written with ToString under an en-US culture set at the start of
 * Save.
 */
using System.Xml;
using UnityEngine;
using System.Globalization;
using System.Threading;
using System;

public static class MapSaver {

	public static void Save(Game game, string fileName, bool editorMap = false) {
		string localName = string.Empty;
		// Every later ToString call on a float or double formats with the current culture. Fixing
		// it to en-US gives a period as decimal separator whatever the machine locale. Both
		// cultures stay changed on this thread after Save returns.
		Thread.CurrentThread.CurrentCulture = new CultureInfo ("en-US");
		Thread.CurrentThread.CurrentUICulture = new CultureInfo ("en-US");
		XmlDocument doc = new XmlDocument ();
		XmlDeclaration dec = doc.CreateXmlDeclaration ("1.0", "UTF-8", null);
		// The document is still empty here, so DocumentElement is null. InsertBefore with a null
		// reference node appends, which makes the declaration the first node.
		XmlElement root = doc.DocumentElement;
		doc.InsertBefore(dec, root);
		// This overload takes prefix, local name and namespace URI. Empty prefix and namespace
		// give a plain element with no namespace, the same as the single-argument overload used
		// further down.
		XmlElement data = doc.CreateElement (localName, "Data", localName);
		doc.AppendChild (data);
		XmlElement map = doc.CreateElement (localName, "Map", localName);
		data.AppendChild (map);
		AddElement (map, "version", Settings.version);
		AddElement (map, "mapX", game.mapX.ToString ());
		AddElement (map, "mapZ", game.mapZ.ToString ());
		AddElement (map, "playerCount", game.playerCount.ToString ());
		AddElement (map, "gameMode", game.gameMode);
		AddElement (map, "missionID", game.missionID.ToString ());
		AddElement (map, "mapGenerationWater", game.mapGenerationWater.ToString ());
		AddElement (map, "elapsedTime", game.elapsedTime.ToString ());
		// Maps saved from the editor carry no campaignDifficulty element, so a file may or may not
		// contain it.
		if (game.gameMode != "Editor") {
			AddElement (map, "campaignDifficulty", game.campaignDifficulty.ToString ());
		}
		AddElement (map, "mapGenerationSeed", game.mapGenerationSeed.ToString ());
		AddElement (map, "mapX", game.mapX.ToString ());
		AddElement (map, "mapZ", game.mapZ.ToString ());
		AddElement (map, "tileMaxHeight", game.tileMaxHeight.ToString ());
		AddElement (map, "mapGenerationWater", game.mapGenerationWater.ToString ());
		AddElement (map, "mapGenerationScale", game.mapGenerationScale.ToString ());
		AddElement (map, "mapGenerationHexagon", game.mapGenerationHexagon.ToString ());
		AddElement (map, "mapGenerationIsland", game.mapGenerationIsland.ToString ());
		AddElement (map, "mapGenerationEnvironmentObjects", game.mapGenerationEnvironmentObjects.ToString ());
		AddElement (map, "mapGenerationMetalFrequency", game.mapGenerationMetalFrequency.ToString ());
		AddElement (map, "mapGenerationSteamFrequency", game.mapGenerationSteamFrequency.ToString ());
		AddElement (map, "mapGenerationRockFrequency", game.mapGenerationRockFrequency.ToString ());
		AddElement (map, "mapGenerationRivers", game.mapGenerationRivers.ToString ());
		AddElement (map, "mapGenerationRiverSize", game.mapGenerationRiverSize.ToString ());
		AddElement (map, "mapGenerationMountains", game.mapGenerationMountains.ToString ());
		AddElement (map, "mapPlacementSeed", game.mapPlacementSeed.ToString ());
		AddElement (map, "mapPlacementRandom", game.mapPlacementRandom.ToString ());
		AddElement (map, "playerCount", game.playerCount.ToString ());
		AddElement (map, "difficulty", game.difficulty.ToString ());
		XmlElement players = doc.CreateElement (localName, "Players", localName);
		data.AppendChild (players);
		// Each player becomes one Player element. Scalar values go into attributes; groups, bases,
		// upgrades, buildings and AI weights go into child lists.
		foreach (Player player in game.players) {					
			XmlElement xplayer = doc.CreateElement ("Player");
			xplayer.SetAttribute ("player", player.player.ToString ());
			xplayer.SetAttribute ("colorR", player.color.r.ToString ());
			xplayer.SetAttribute ("colorG", player.color.g.ToString ());
			xplayer.SetAttribute ("colorB", player.color.b.ToString ());
			xplayer.SetAttribute ("targetUpgrade", player.targetUpgrade.ToString ());

			XmlElement controlgroups = doc.CreateElement (localName, "groups", localName);
			for (int i = 0; i < player.controlGroups.Length; i++) {
				// Empty control groups are left out, but the attribute n keeps the slot index. For
				// example, groups 0 and 2 filled and group 1 empty give n="0" and n="2".
				if (player.controlGroups[i].Count > 0) {
					XmlElement group = doc.CreateElement ("group");
					group.SetAttribute ("n", i.ToString ());
					foreach (Tile tile in player.controlGroups[i]) {
						XmlElement t = doc.CreateElement ("t");
						t.SetAttribute ("x", tile.x.ToString ());
						t.SetAttribute ("z", tile.z.ToString ());
						group.AppendChild (t);
					}
					controlgroups.AppendChild (group);
				}
			}
			xplayer.AppendChild (controlgroups);

			XmlElement bases = doc.CreateElement (localName, "bases", localName);
			// baseSize and baseType are read as parallel lists with the same index. baseType needs
			// at least as many entries as baseSize or the indexer throws.
			for (int i = 0; i < player.baseSize.Count; i++) {	
				XmlElement b = doc.CreateElement ("base");
				b.SetAttribute ("id", i.ToString ());
				b.SetAttribute ("size", player.baseSize[i].ToString ());
				b.SetAttribute ("type", player.baseType[i].ToString ());
				bases.AppendChild (b);
			}
			xplayer.AppendChild (bases);

			XmlElement upgrades = doc.CreateElement (localName, "upgrades", localName);
			foreach (Upgrade upgrade in player.upgrades) {	
				XmlElement u = doc.CreateElement ("u");
				u.SetAttribute ("id", upgrade.id.ToString ());
				u.SetAttribute ("a", upgrade.available.ToString ());
				u.SetAttribute ("u", upgrade.unlocked.ToString ());
				upgrades.AppendChild (u);
			}
			xplayer.AppendChild (upgrades);

			XmlElement buildings = doc.CreateElement (localName, "buildings", localName);
			// The count comes from game.buildingData, not from the player.
			// player.buildingAvailable must be at least that long.
			for (int i = 0; i < game.buildingData.Count; i++) {	
				XmlElement b = doc.CreateElement ("b");
				b.SetAttribute ("id", i.ToString ());
				b.SetAttribute ("a", player.buildingAvailable[i].ToString ());
				buildings.AppendChild (b);
			}
			xplayer.AppendChild (buildings);

			//ai
			xplayer.SetAttribute ("difficulty", player.difficulty.ToString ());
			xplayer.SetAttribute ("aiDensity", player.aiDensity.ToString ());
			xplayer.SetAttribute ("aiBuildDelay", player.aiBuildDelay.ToString ());
			xplayer.SetAttribute ("aiBuildDelayRemaining", player.aiBuildDelayRemaining.ToString ());
			xplayer.SetAttribute ("rebuildOnly", player.rebuildOnly.ToString ());

			XmlElement aiBuildingWeights = doc.CreateElement (localName, "aiBuildingBuildWeights", localName);
			for (int i = 0; i < player.aiBuildingBuildWeight.Length; i++) {			
				XmlElement r = doc.CreateElement ("aiBuildingBuildWeight");
				r.SetAttribute ("id", i.ToString ());
				r.SetAttribute ("aiBuildingBuildWeight", player.aiBuildingBuildWeight[i].ToString ());
				aiBuildingWeights.AppendChild (r);
			}
			xplayer.AppendChild (aiBuildingWeights);

			players.AppendChild (xplayer);
		}
					
		XmlElement projectiles = doc.CreateElement (localName, "Projectiles", localName);
		data.AppendChild (projectiles);
		// Unity's GetComponentsInChildren without arguments skips inactive objects, so only active
		// projectiles under the folder are saved. Projectiles of type 3 and 4 are never written.
		foreach (Projectile projectile in game.folderProjectiles.GetComponentsInChildren<Projectile>()) {
			if (projectile.type != 3 && projectile.type != 4) {
				XmlElement pNode = doc.CreateElement ("P");
				pNode.SetAttribute ("x", projectile.transform.position.x.ToString ());
				pNode.SetAttribute ("y", projectile.transform.position.y.ToString ());
				pNode.SetAttribute ("z", projectile.transform.position.z.ToString ());
				// The rotation is stored as the four raw quaternion components rather than Euler
				// angles.
				pNode.SetAttribute ("rx", projectile.transform.rotation.x.ToString ());
				pNode.SetAttribute ("ry", projectile.transform.rotation.y.ToString ());
				pNode.SetAttribute ("rz", projectile.transform.rotation.z.ToString ());
				pNode.SetAttribute ("rw", projectile.transform.rotation.w.ToString ());
				pNode.SetAttribute ("type", projectile.type.ToString ());
				pNode.SetAttribute ("style", projectile.style.ToString ());
				pNode.SetAttribute ("speed", projectile.speed.ToString ());
				pNode.SetAttribute ("player", projectile.player.ToString ());
				pNode.SetAttribute ("tileX", projectile.tile.x.ToString ());
				pNode.SetAttribute ("tileZ", projectile.tile.z.ToString ());
				pNode.SetAttribute ("tileTargetX", projectile.tileTarget.x.ToString ());
				pNode.SetAttribute ("tileTargetZ", projectile.tileTarget.z.ToString ());
				pNode.SetAttribute ("targetX", projectile.target.x.ToString ());
				pNode.SetAttribute ("targetY", projectile.target.y.ToString ());
				pNode.SetAttribute ("targetZ", projectile.target.z.ToString ());
				pNode.SetAttribute ("damage", projectile.damage.ToString ());
				pNode.SetAttribute ("range", projectile.range.ToString ());
				pNode.SetAttribute ("distance", projectile.distance.ToString ());
				pNode.SetAttribute ("health", projectile.health.ToString ());
				// missleAngle is only present for type 2 projectiles.
				if (projectile.type == 2) {
					pNode.SetAttribute ("missleAngle", projectile.missleAngle.ToString ());
				}
				projectiles.AppendChild (pNode);
			}
		}

		//Timer
		XmlElement timers = doc.CreateElement (localName, "Timers", localName);
		data.AppendChild (timers);
		// Exactly ten timer slots are scanned, so game.timer must have at least ten entries. A
		// slot is written only when its value is above zero, with its index in i.
		for (int i = 0; i < 10; i++) {			
			if (game.timer [i] > 0) {
				XmlElement tNode = doc.CreateElement ("Timer");
				tNode.SetAttribute ("i", i.ToString ());
				tNode.SetAttribute ("t", game.timer [i].ToString ());
				timers.AppendChild (tNode);
			}
		}

		//Tiles
		XmlElement tiles = doc.CreateElement (localName, "Tiles", localName);
		data.AppendChild (tiles);
		// The loops are 1-based and inclusive, so tiles must be sized at least mapX+1 by mapZ+1,
		// and row and column 0 are not saved. For example, mapX = 3 and mapZ = 2 visit (1,1)
		// through (3,2), six tiles. Tiles with t equal to 0 produce no element at all.
		for (int x = 1; x <= game.mapX; x++) {
			for (int z = 1; z <= game.mapZ; z++) {
				Tile tile = game.tiles [x, z];
				if (tile.t != 0) {
					XmlElement xtile = doc.CreateElement ("T");
					xtile.SetAttribute ("x", tile.x.ToString ());
					xtile.SetAttribute ("y", tile.y.ToString ());
					xtile.SetAttribute ("z", tile.z.ToString ());
					xtile.SetAttribute ("t", tile.t.ToString ());
					// Metal and steam are written only when the flag is set and the scene object
					// exists. Only the object's yaw, the y Euler angle, is kept.
					if (tile.hasMetal && tile.metalObject != null) {
						xtile.SetAttribute ("m", tile.hasMetal.ToString ());
						xtile.SetAttribute ("mr", tile.metalObject.transform.rotation.eulerAngles.y.ToString ());
					}
					if (tile.hasSteam && tile.steamObject != null) {
						xtile.SetAttribute ("s", tile.hasSteam.ToString ());
						xtile.SetAttribute ("sr", tile.steamObject.transform.rotation.eulerAngles.y.ToString ());
					}
					// Environment objects are saved only on tiles without a building (buildingID
					// of -1). Each object keeps its world position and yaw.
					if (tile.environmentObjects.Count > 0 && tile.buildingID == -1) {							
						foreach (GameObject environmentObject in tile.environmentObjects) {
							XmlElement env = doc.CreateElement ("E");
							env.SetAttribute ("x", environmentObject.transform.position.x.ToString ());
							env.SetAttribute ("y", environmentObject.transform.position.y.ToString ());
							env.SetAttribute ("z", environmentObject.transform.position.z.ToString ());
							env.SetAttribute ("r", environmentObject.transform.rotation.eulerAngles.y.ToString ());
							xtile.AppendChild (env);
						}
					}
					// lastBuildingID holds one slot per player index. A value of -1 means no
					// entry, and any other value is written with p as the player index.
					for (int i = 0; i < tile.lastBuildingID.Length; i++) {
						if (tile.lastBuildingID [i] != -1) {
							XmlElement lastBuilding = doc.CreateElement ("L");
							lastBuilding.SetAttribute ("p", i.ToString ());
							lastBuilding.SetAttribute ("b", tile.lastBuildingID[i].ToString ());
							xtile.AppendChild (lastBuilding);
						}
					}
					// Building state is written only when buildingID is above -1. Most optional
					// values appear only when positive, so a missing attribute stands for zero or
					// less.
					if (tile.buildingID > -1) {
						xtile.SetAttribute ("player", tile.player.ToString ());
						xtile.SetAttribute ("buildingID", tile.buildingID.ToString ());
						if (tile.constructing) {
							xtile.SetAttribute ("constructionTimeRemaining", tile.constructionTimeRemaining.ToString ());
						}
						if (tile.metal > 0) {
							xtile.SetAttribute ("metal", tile.metal.ToString ());
						}
						if (tile.energy > 0) {
							xtile.SetAttribute ("energy", tile.energy.ToString ());
						}
						xtile.SetAttribute ("health", tile.health.ToString ());
						if (tile.shield > 0) {
							xtile.SetAttribute ("shield", tile.shield.ToString ());
						}
						if (tile.shield > 0) {
							xtile.SetAttribute ("shieldSize", tile.shieldSize.ToString ());
						}
						if (tile.healCooldown > 0) {
							xtile.SetAttribute ("healCooldown", tile.healCooldown.ToString ());
						}
						if (tile.shockedTimeRemaining > 0) {
							xtile.SetAttribute ("shockedTimeRemaining", tile.shockedTimeRemaining.ToString ());
						}
						// The tile.player > -1 test runs first. Because && short-circuits,
						// playerTerritory is never indexed with -1.
						if (tile.player > -1 && tile.playerTerritory [tile.player]) {
							xtile.SetAttribute ("territory", true.ToString ());
						}
						// For turrets, tile.building and both turretRotate objects must exist,
						// since they are dereferenced without checks. rotation1 keeps the y Euler
						// angle and rotation2 the z Euler angle.
						if (tile.isTurret) {								
							if (tile.reloadRemaining > 0) {
								xtile.SetAttribute ("reloadRemaining", tile.reloadRemaining.ToString ());
							}
							if (tile.roamTime > 0) {
								xtile.SetAttribute ("roamTime", tile.roamTime.ToString ());
							}
							if (tile.roamTarget != null) {
								xtile.SetAttribute ("roamTargetX", tile.roamTarget.x.ToString ());
								xtile.SetAttribute ("roamTargetZ", tile.roamTarget.z.ToString ());
							}
							if (tile.weaponTarget != null) {
								xtile.SetAttribute ("weaponTargetX", tile.weaponTarget.x.ToString ());
								xtile.SetAttribute ("weaponTargetZ", tile.weaponTarget.z.ToString ());
							}
							if (tile.roamTime > 0) {
								xtile.SetAttribute ("nextCannon", tile.nextCannon.ToString ());
							}
							xtile.SetAttribute ("rotation1", tile.building.turretRotate1.transform.rotation.eulerAngles.y.ToString ());
							xtile.SetAttribute ("rotation2", tile.building.turretRotate2.transform.rotation.eulerAngles.z.ToString ());
						}
						xtile.SetAttribute ("modeTarget", tile.modeTarget.ToString ());
						xtile.SetAttribute ("modePriority", tile.modePriority.ToString ());						
					}
					tiles.AppendChild (xtile);
				}
			}
		}
			
		//Events
		XmlElement events = doc.CreateElement (localName, "Events", localName);
		data.AppendChild (events);
		// Triggers and actions share one layout: an element id plus a Variables list. In that list
		// each var's id is its position in element.var, which keeps the order of the values.
		foreach (Event evnt in game.events.events) {
			XmlElement e = doc.CreateElement ("Event");
			e.SetAttribute ("name", evnt.name);
			e.SetAttribute ("active", evnt.active.ToString ());
			e.SetAttribute ("log", evnt.log.ToString ());
			XmlElement triggers = doc.CreateElement (localName, "Triggers", localName);
			foreach (Element element in evnt.triggers) {
				// An element whose type is not chosen yet holds nothing to save
				if (element.eventElement == null) continue;
				XmlElement t = doc.CreateElement ("Trigger");
				t.SetAttribute ("id", element.eventElement.id.ToString ());
				XmlElement vars = doc.CreateElement ("Variables");
				int i = 0;
				foreach (string value in element.var) {
					XmlElement v = doc.CreateElement ("var");
					v.SetAttribute ("id", i.ToString ());
					v.SetAttribute ("v", value);
					vars.AppendChild (v);
					i++;
				}
				t.AppendChild (vars);
				triggers.AppendChild (t);
			}
			e.AppendChild (triggers);
			XmlElement actions = doc.CreateElement (localName, "Actions", localName);
			foreach (Element element in evnt.actions) {
				// Skipped actions leave no gap in the output. Trigger and Action elements carry no
				// index of their own, so only document order records their sequence.
				if (element.eventElement == null) continue;
				XmlElement t = doc.CreateElement ("Action");
				t.SetAttribute ("id", element.eventElement.id.ToString ());
				XmlElement vars = doc.CreateElement ("Variables");
				int i = 0;
				foreach (string value in element.var) {
					XmlElement v = doc.CreateElement ("var");
					v.SetAttribute ("id", i.ToString ());
					v.SetAttribute ("v", value);
					vars.AppendChild (v);
					i++;
				}
				t.AppendChild (vars);
				actions.AppendChild (t);
			}
			e.AppendChild (actions);
			events.AppendChild (e);
		}

		string path = string.Empty;
		// editorMap only selects the target folder. The XML content is the same either way.
		if (editorMap) {
			path = FileManager.BuildLevelFilePath (FileManager.GetFolderEditor (), fileName);
		} else {
			path = FileManager.BuildLevelFilePath (FileManager.GetFolderSaves (), fileName);
		}
		// XmlDocument.Save overwrites an existing file at the path. If writing throws, the
		// exception leaves Save and the console message below is not shown.
		doc.Save(path);
		game.ui.console.Output("Game saved to " + path, game.ui.console.consoleColor1);
	}
		
	/// <summary>
	/// Nodes are created through currentNode.OwnerDocument so they belong to the same document; a
	/// node from another document cannot be appended. The value goes into a text node, so
	/// characters such as &lt; or &amp; are escaped when the document is written.
	/// </summary>
	public static void AddElement(XmlElement currentNode, string elementName, string elementValue) {
		XmlElement newNode = currentNode.OwnerDocument.CreateElement (elementName);
		XmlText textNode = currentNode.OwnerDocument.CreateTextNode (elementValue);
		newNode.AppendChild (textNode);
		currentNode.AppendChild (newNode);
	}

}
