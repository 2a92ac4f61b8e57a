using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// Player class stores the information about each player in a game
public class Player
{
	// Player parameters
	public int player;
	public Color color;
	public int difficulty;
	public int aiDensity;
	public float aiBuildDelay;
	public float aiBuildDelayRemaining;
	public float[] aiBuildingBuildWeight;
	public bool[] buildingAvailable;
	public bool rebuildOnly;
	public HashSet<Tile>[] controlGroups;
	public int targetUpgrade;
	public List<int> baseSize;
	public List<int> baseType;
	
	// Game parameters
	public Game game;
	public List<MeshFilter> mapTops;
	public List<Tile> activeTiles;
	public List<Network> networks;

	// Game data
	public List<BuildingData> buildingData;
	public List<Upgrade> upgrades;
	public int technology;
	public int technologySpent;
	public int technologyAvailable;
	public int[] buildingCount;

	// Building (and its search type) to look for again on the next build tick
	public int nextBuilding = -1;
	public int nextBuildingSearchType = -1;

	// Setup adds all building and upgrade data for each player (this is just a copy - the game version is untouched, editor changes the copies)
	public void Setup(Game g, int p, int d)
	{
		game = g;
		player = p;

		activeTiles = new List<Tile>();
		// Twenty control groups are always allocated, indexed 0 to 19.
		controlGroups = new HashSet<Tile>[20];
		for (int i = 0; i < controlGroups.Length; i++)
			controlGroups[i] = new HashSet<Tile>();

		targetUpgrade = -1;
		
		mapTops = new List<MeshFilter>();
		
		// Add Buildings (copy)
		buildingData = new List<BuildingData>();
		// Each player gets its own BuildingData copies so upgrades and difficulty modifiers never
		// alter the shared game data.
		foreach (BuildingData b in game.buildingData)
			buildingData.Add(new BuildingData(b.id, b.name, b.type, b.buildKey, b.requireLand, b.requireMetal, b.requireSteam, b.territoryRange, b.range, b.minRange, b.rangeType, b.constructionTime, b.metalCost, b.energyCost, b.metalProduction, b.metalStorage, b.energyProduction, b.energyStorage, b.technology, b.reload, b.projectileID, b.damage, b.maxHealth, b.maxShield, b.explosionID, b.targetType, b.bonusEnergyProduction, b.bonusMetalCost, b.bonusEnergyCost, b.bonusDamage, b.bonusMetalProduction, b.bonusReload, b.bonusDamageReduction, b.bonusHealthRegen, b.description));

		// Add Upgrades (copy)
		upgrades = new List<Upgrade>();
		foreach (Upgrade u in game.upgrades)
			upgrades.Add(new Upgrade(u));

		// Setup bot/density/build delay
		SetDifficulty(d, true);

		// Buildings that the bot can build
		buildingAvailable = new bool[buildingData.Count];
		for (int i = 0; i < buildingAvailable.Length; i++)
			buildingAvailable[i] = true;
		
		// Total building count
		buildingCount = new int[buildingData.Count];
		
		// Base
		baseSize = new List<int>();
		baseType = new List<int>();
		// Every player starts with one core base of size 3; RemoveBase never drops the last one.
		baseSize.Add(3);
		baseType.Add((int)BaseType.Core);
	}

	// Setup (minimized version for preview games)
	public void SetupPreview(GamePreview g, int p, int d)
	{
		player = p;
		
		mapTops = new List<MeshFilter>();
		
		// Add Buildings (copy)
		buildingData = new List<BuildingData>();
		foreach (BuildingData b in g.buildingData)
			buildingData.Add(new BuildingData(b.id, b.name, b.type, b.buildKey, b.requireLand, b.requireMetal, b.requireSteam, b.territoryRange, b.range, b.minRange, b.rangeType, b.constructionTime, b.metalCost, b.energyCost, b.metalProduction, b.metalStorage, b.energyProduction, b.energyStorage, b.technology, b.reload, b.projectileID, b.damage, b.maxHealth, b.maxShield, b.explosionID, b.targetType, b.bonusEnergyProduction, b.bonusMetalCost, b.bonusEnergyCost, b.bonusDamage, b.bonusMetalProduction, b.bonusReload, b.bonusDamageReduction, b.bonusHealthRegen, b.description));

		// Base
		baseSize = new List<int>();
		baseType = new List<int>();
		baseSize.Add(3);
		baseType.Add((int)BaseType.Core);
	}

	// UpdateBuildingDataUpgrades goes through upgrades and adjusts the appropriate building's data, and checks to make sure health doesn't exceed max
	public void UpdateBuildingDataUpgrades()
	{
		// Reset buildings to original stats
		foreach (BuildingData b in buildingData)
		{
			BuildingData original = game.buildingData[b.id];
			b.territoryRange = original.territoryRange;
			b.range = original.range;
			b.minRange = original.minRange;
			b.constructionTime = original.constructionTime;
			b.metalCost = original.metalCost;
			b.energyCost = original.energyCost;
			b.metalProduction = original.metalProduction;
			b.metalStorage = original.metalStorage;
			b.energyProduction = original.energyProduction;
			b.energyStorage = original.energyStorage;
			b.technology = original.technology;
			b.reload = original.reload;
			b.damage = original.damage;
			b.maxHealth = original.maxHealth;
			b.maxShield = original.maxShield;
			b.bonusEnergyProduction = original.bonusEnergyProduction;
			b.bonusMetalCost = original.bonusMetalCost;
			b.bonusEnergyCost = original.bonusEnergyCost;
			b.bonusDamage = original.bonusDamage;
			b.bonusMetalProduction = original.bonusMetalProduction;
			b.bonusReload = original.bonusReload;
			b.bonusDamageReduction = original.bonusDamageReduction;
			b.bonusHealthRegen = original.bonusHealthRegen;
		}

		// Process unlocked upgrades
		foreach (Upgrade u in upgrades)
		{
			if (u.available && u.unlocked)
			{
				BuildingData b = buildingData[u.buildingID];
				b.territoryRange += u.territoryRange;
				b.range += u.range;
				b.minRange += u.minRange;
				b.constructionTime += u.constructionTime;
				b.metalCost += u.metalCost;
				b.energyCost += u.energyCost;
				b.metalProduction += u.metalProduction;
				b.metalStorage += u.metalStorage;
				b.energyProduction += u.energyProduction;
				b.energyStorage += u.energyStorage;
				b.technology += u.technology;
				b.reload += u.reload;
				b.damage += u.damage;
				b.maxHealth += u.maxHealth;
				b.maxShield += u.maxShield;
				// Bonus fields take the largest value among unlocked upgrades instead of summing
				// them.
				b.bonusEnergyProduction = Mathf.Max(b.bonusEnergyProduction, u.bonusEnergyProduction);
				b.bonusMetalCost = Mathf.Max(b.bonusMetalCost, u.bonusMetalCost);
				b.bonusEnergyCost = Mathf.Max(b.bonusEnergyCost, u.bonusEnergyCost);
				b.bonusDamage = Mathf.Max(b.bonusDamage, u.bonusDamage);
				b.bonusMetalProduction = Mathf.Max(b.bonusMetalProduction, u.bonusMetalProduction);
				b.bonusReload = Mathf.Max(b.bonusReload, u.bonusReload);
				b.bonusDamageReduction = Mathf.Max(b.bonusDamageReduction, u.bonusDamageReduction);
				b.bonusHealthRegen = Mathf.Max(b.bonusHealthRegen, u.bonusHealthRegen);
			}
		}
		
		// Apply bot difficulty bonuses
		foreach (BuildingData b in buildingData)
		{
			// Multipliers apply after upgrades, so upgrade additions are scaled too; e.g. upgraded
			// damage 12 with a 1.5 modifier becomes 18.
			b.metalProduction *= Game.difficultyMetalModifier[difficulty];
			b.maxHealth *= Game.difficultyHealthModifier[difficulty];
			b.damage *= Game.difficultyDamageModifier[difficulty];
		}

		// Recalculate network bonuses (effects tech/energy/metal values also) and tiles (health/shield changes) after those change
		if (networks != null)
		{
			foreach (Network n in networks)
			{
				n.UpdateBonuses();
				foreach (Tile t in n.activeTiles)
				{
					t.UpdateLOS();
					// Zero damage is applied so each tile re-evaluates health and shield against
					// the new maximums.
					t.DamageBuilding(0);
				}
			}
		}
		game.selectionChanged = true;
	}
	
	// SetDifficulty updates building max health to reflect the difficulty
	public void SetDifficulty(int d, bool updateall = true)
	{
		// Out-of-range difficulty is clamped to a valid index of the difficulty tables.
		difficulty = Mathf.Clamp(d, 0, Game.difficultyName.Count - 1);
		aiDensity = Game.difficultyDensity[difficulty];
		aiBuildDelay = Game.difficultyBuildDelay[difficulty];
		// The first build tick comes after half a delay.
		aiBuildDelayRemaining = aiBuildDelay / 2;

		// ai build weight
		if (updateall)
		{
			aiBuildingBuildWeight = new float[buildingData.Count];
			// Indexes fixed building ids; buildingData must hold at least 17 entries. Unlisted ids
			// keep weight 0 and are never picked by the weighted rolls. Higher difficulty widens
			// the random range, e.g. difficulty 3 adds up to 0.18.
			aiBuildingBuildWeight[3] = 0.1f + Random.Range(0, difficulty * 0.06f);
			aiBuildingBuildWeight[4] = 0.1f + Random.Range(0, difficulty * 0.06f);
			aiBuildingBuildWeight[6] = 0.05f + Random.Range(0, difficulty * 0.06f);
			aiBuildingBuildWeight[15] = 0.02f + Random.Range(0, difficulty * 0.01f);
			aiBuildingBuildWeight[16] = 0.01f + Random.Range(0, difficulty * 0.01f);
			aiBuildingBuildWeight[5] = 0.05f + Random.Range(0, difficulty * 0.06f);
			aiBuildingBuildWeight[10] = 0.03f + Random.Range(0, difficulty * 0.04f);
			aiBuildingBuildWeight[11] = 0.05f + Random.Range(0, difficulty * 0.06f);
			aiBuildingBuildWeight[12] = 0.05f + Random.Range(0, difficulty * 0.06f);
		}

		if (game.mapGenerationComplete)
			game.ui.console.Output("Player " + player + " Difficulty set to " + d, game.ui.console.consoleColor1);

		UpdateBuildingDataUpgrades();

		// set max health
		SetBuildingsMaxHealth();
	}

	// SetBuildingsMaxHealth sets the building max health and shield based on the current difficulty setting and upgrades
	public void SetBuildingsMaxHealth()
	{
		foreach (Tile t in activeTiles)
		{
			t.health = t.buildingData.maxHealth;
			t.shield = t.buildingData.maxShield;
		}
	}
	
	// SetColor adjusts the player's color
	public void SetColor(float r, float g, float b)
	{
		color = new Color(r, g, b);
		foreach (MeshFilter m in mapTops)
			m.gameObject.GetComponent<MeshRenderer>().material.color = color;

		if (game.mapGenerationComplete)
			game.ui.console.Output("Player " + player + " Color set to " + r + "," + g + "," + b, game.ui.console.consoleColor1);

		// Set all building colors to new player color
		foreach (Tile t in activeTiles)
		{
			if (t.buildingID > -1 && t.player == player)
			{
				t.building.SetColor(game.players[t.player].color);
				if (t.buildingData.maxShield > 0 && t.constructing == false)
					t.SetShieldColor(color);
			}
		}
	}

	// SetDensity sets the update build density
	public void SetDensity(int d, bool output = true)
	{
		aiDensity = d;
		if (output)
			game.ui.console.Output("Player " + player + " Density set to " + d, game.ui.console.consoleColor1);
	}

	// SetBuildDelay sets the update build delay
	public void SetBuildDelay(float d, bool output = true)
	{
		aiBuildDelay = d;
		// Shortening the delay also caps the time already remaining, so the next tick is never
		// later than one new delay.
		if (aiBuildDelayRemaining > aiBuildDelay)
			aiBuildDelayRemaining = aiBuildDelay;
		if (output)
			game.ui.console.Output("Player " + player + " Build Delay set to " + d, game.ui.console.consoleColor1);
	}

	// SetBuildDelayRemaining sets the update build delay
	public void SetBuildDelayRemaining(float d, bool output = true)
	{
		aiBuildDelayRemaining = d;
		if (output)
			game.ui.console.Output("Player " + player + " Build Delay Remaining set to " + d, game.ui.console.consoleColor1);
	}
	
	// ProcessAI sets targets for buildings, builds buildings, does upgrades
	public void ProcessAI()
	{
		if (networks == null)
			return;
		
		// Count available tech
		technology = 0;
		technologySpent = 0;
		foreach (Network n in networks)
			technology += n.technology;
		
		foreach (Upgrade u in upgrades)
		{
			if (u.available && u.unlocked)
				technologySpent += u.cost;
		}

		// If player is overloaded with upgrades (lost a building that had upgrade), remove some
		if (technologySpent > technology)
		{
			List<Upgrade> rechoose = new List<Upgrade>();
			// Setting i to 0 ends the loop after the first index with unlocked upgrades.
			for (int i = 3; i >= 0; i--)
			{
				foreach (Upgrade u in upgrades)
				{
					if (u.index == i && u.unlocked)
						rechoose.Add(u);
				}
				if (rechoose.Count > 0)
					i = 0;
			}
			if (rechoose.Count > 0)
			{
				// Random.Range with ints excludes the upper bound, so any candidate may be chosen.
				Upgrade u = rechoose[Random.Range(0, rechoose.Count)];
				u.unlocked = false;
				technologySpent -= u.cost;
				UpdateBuildingDataUpgrades();
			}
		}

		// Tech bookkeeping runs for every player; only players other than 0 build, and not while
		// paused.
		if (player == 0 || game.paused)
			return;

		game.profiler.ScriptStart("Player.ProcessAI");
		
		// Process build ticks and building and upgrading
		aiBuildDelayRemaining -= Time.deltaTime;
		if (aiBuildDelayRemaining < 0)
		{
			// Adds to the overshoot instead of resetting, with up to 0.25 s of jitter so bots do
			// not tick in lockstep.
			aiBuildDelayRemaining += aiBuildDelay + Random.Range(-0.25f, 0.25f);
			Build();
			Upgrade();
		}
		
		game.profiler.ScriptEnd("Player.ProcessAI");
	}

	// Build runs once every "build delay" and depending on the current weight of each building's chance
	public bool Build(int baseType = 0)
	{
		// Some builds increase chance depending on the base type
		float distantWeight = baseType == (int)BaseType.Colony ? 0.2f : 0f;
		float defensiveWeight = baseType == (int)BaseType.Defensive ? 0.1f : 0f;
		float offensiveWeight = baseType == (int)BaseType.Offensive ? 0.2f : 0f;
		
		// If this player has no more buildings, rebuild ones that spawned with the map
		if (rebuildOnly && game.mapGenerationComplete)
		{
			FindBuildLocation(-1);
		}
		else
		{
			// Remove a building that is no longer needed
			if (difficulty > 0)
				FindDestroyLocation(2, 0);
			
			// Look again for the building that could not be placed last time
			if (nextBuilding != -1 && FindBuildLocation(nextBuilding, nextBuildingSearchType, true))
				return true;
			// While a deferred building is pending, nothing else is tried this tick, so metal
			// accumulates for it.
			if (nextBuilding != -1)
				return true;
			
			// Try the first building type
			if (buildingAvailable[0])
			{
				if (FindBuildLocation(0, Random.value < 0.5f ? 0 : 3))
					return true;
			}

			// Try building type 2
			if (buildingAvailable[2])
			{
				if (FindBuildLocation(2, 2))
					return true;
			}
			
			// Build a lab if there are tech available research
			technologyAvailable = 0;
			foreach (Upgrade u in upgrades)
			{
				if (u.available && !u.unlocked)
					technologyAvailable += u.cost;
			}
			// Lab chance drops with difficulty: 0.2 at difficulty 0, 0.05 at 3, none from 4 up.
			if (technologyAvailable > 0 && Random.value < 0.2f - 0.05f * difficulty && buildingAvailable[13])
			{
				if (FindBuildLocation(13, 2))
					return true;
			}
			
			// Run weighted chance to build a structures after power and lab
			float rand = Random.value;
			// A lone network with fewer than 6 buildings always takes the expansion branch.
			if (rand <= 0.5f - difficulty * 0.05f + distantWeight - defensiveWeight || (networks.Count == 1 && networks[0].activeTiles.Count < 6))
			{
				if (Random.value < 0.1f + 0.1f * difficulty && buildingAvailable[1])
				{
					if (FindBuildLocation(1, 2))
						return true;
				}
				if (Random.value < 0.05f + 0.02f * difficulty && buildingAvailable[9])
				{
					if (FindBuildLocation(9, 2))
						return true;
				}
				if (Random.value < 0.1f + 0.05f * difficulty && buildingAvailable[7])
				{
					if (FindBuildLocation(7, 2))
						return true;
				}
				if (Random.value < 0.01f + 0.01f * difficulty && buildingAvailable[8])
				{
					if (FindBuildLocation(8, 2))
						return true;
				}
				if (Random.value < 0.2f + 0.05f * difficulty && buildingAvailable[0])
				{
					if (FindBuildLocation(0, 2, true))
						return true;
				}
			}
			// Run weighted chance to build support buildings
			else if (1 - rand <= 0.3f - difficulty * 0.05f + offensiveWeight - defensiveWeight)
			{
				float total = 0;
				foreach (BuildingData b in buildingData)
				{
					if (b.type == (int)BuildingType.Defensive)
						total += aiBuildingBuildWeight[b.id];
				}
				// The roll covers weights of all Defensive buildings, but unavailable ones are
				// skipped without advancing check, so a roll landing past the available total
				// builds nothing.
				rand = Random.value * total;
				float check = 0f;
				foreach (BuildingData b in buildingData)
				{
					if (b.type == (int)BuildingType.Defensive && buildingAvailable[b.id])
					{
						if (rand <= check + aiBuildingBuildWeight[b.id])
						{
							if (FindBuildLocation(b.id, b.id == 10 ? 0 : 1))
								return true;
						}
						check += aiBuildingBuildWeight[b.id];
					}
				}
			}
			// Run weighted chance to build defensive buildings
			else
			{
				float total = 0;
				foreach (BuildingData b in buildingData)
				{
					if (b.type == (int)BuildingType.Offensive)
						total += aiBuildingBuildWeight[b.id];
				}
				rand = Random.value * total;
				float check = 0f;
				foreach (BuildingData b in buildingData)
				{
					if (b.type == (int)BuildingType.Offensive && buildingAvailable[b.id])
					{
						if (rand <= check + aiBuildingBuildWeight[b.id])
						{
							if (FindBuildLocation(b.id, b.id == 16 ? 4 : 0))
								return true;
						}
						check += aiBuildingBuildWeight[b.id];
					}
				}
			}
		}

		return false;
	}

	// FindBuildLocation - if b = -1 it finds a suitable place (rebuild). If b > -1 (new building) it finds a suitable scored place. Scores are specified in Tile.GetBuildScore
	public bool FindBuildLocation(int b, int scoring = 0, bool ignore = false)
	{
		Tile bt = null;
		int buildScore = -9999;

		int score;
		bool cannotAffordHere;
		bool cannotAfford = false;
		
		// Rebuild 
		if (b == -1)
		{
			foreach (Network n in networks)
			{
				foreach (Tile t in n.emptyTiles)
				{
					if (t.lastBuildingID[player] > -1 && t.hasDebris == false && CanPlaceBuilding(t, n, t.lastBuildingID[player], out cannotAffordHere, 6))
					{
						// Rebuild sites are chosen at random among eligible ones in the first
						// network that has any.
						score = Mathf.CeilToInt(Random.value * 10000);
						if (score > buildScore)
						{
							buildScore = score;
							bt = t;
						}
					}
				}
				if (bt != null)
				{
					// Build the seed
					bt.AddBuilding(player, bt.lastBuildingID[player]);

					// Subtract from total metal
					game.networks[bt.playerNetworkID[player]].SpendMetal(buildingData[bt.lastBuildingID[player]].metalCost * bt.GetMetalCostBonus(player));
					
					nextBuilding = -1;
					nextBuildingSearchType = -1;

					return true;
				}
			}
		}
		
		// Search through networks looking for suitable location for new buildings
		else if (game.mapGenerationComplete)
		{
			foreach (Network n in networks)
			{
				bool skipNetwork = false;
				// Don't build a new building 0 if at max density and not specified to ignore
				skipNetwork |= (!ignore && b == 0 && (float)n.activeTiles.Count / (n.activeTiles.Count + n.emptyTiles.Count - n.specialTiles.Count - n.waterTiles.Count - n.voidTiles.Count) <= 0.45f + aiDensity * 0.05f);
				// Don't build a new power if energy is over 90% maxed
				skipNetwork |= (!ignore && b == 2 && n.energyProductionAll / n.energyUsageAll >= 0.95f + difficulty * 0.05f && n.energyProductionTiles.Count != 0);

				// Search this network for new building
				if (!skipNetwork)
				{
					foreach (Tile t in n.emptyTiles)
					{
						if (CanPlaceBuilding(t, n, b, out cannotAffordHere, b <= 2 ? 2 : 0))
						{
							score = t.GetBuildScore(player, scoring, difficulty);
							if (score > buildScore)
							{
								buildScore = score;
								bt = t;
							}
						}
						// The out value is true only when metal alone blocked a valid placement,
						// which marks the building to retry.
						cannotAfford |= cannotAffordHere;
					}
				}

				// If location was found, build it and return
				if (bt != null)
				{
					bt.AddBuilding(player, b, !game.mapGenerationComplete);
					game.networks[bt.playerNetworkID[player]].SpendMetal(buildingData[b].metalCost * bt.GetMetalCostBonus(player));
					nextBuilding = -1;
					nextBuildingSearchType = -1;
					return true;
				}
			}

			// If location was not found (but metal was available) store building/type and we will look again next time
			if (cannotAfford)
			{
				// The building and scoring are remembered so Build retries it next tick before
				// anything else.
				nextBuilding = b;
				nextBuildingSearchType = scoring;
			}
			// A deferred building that can no longer be placed at all is dropped
			else if (b == nextBuilding)
				nextBuilding = -1;
		}
		
		// Map Generation Mode - only build on first network - faster operations & some filters removed
		else
		{
			// During map generation only the placement network is searched and metal is not
			// required.
			Network n = game.mapPlacementNetwork;
			bool skipNetwork = false;
			// Don't build a new building 0 if at max density and not specified to ignore
			skipNetwork |= (!ignore && b == 0 && (float)n.activeTiles.Count / (n.activeTiles.Count + n.emptyTiles.Count - n.specialTiles.Count - n.waterTiles.Count - n.voidTiles.Count) <= 0.45f + aiDensity * 0.05f);
			// Don't build a new power if energy is over 90% maxed
			skipNetwork |= (!ignore && b == 2 && n.energyProductionAll / n.energyUsageAll >= 0.95f + difficulty * 0.05f && n.energyProductionTiles.Count != 0);

			// Search this network for new building
			if (!skipNetwork)
			{
				foreach (Tile t in n.emptyTiles)
				{
					if (CanPlaceBuilding(t, n, b, out cannotAffordHere, b <= 2 ? 2 : 0))
					{
						score = t.GetBuildScore(player, scoring, difficulty);
						if (score > buildScore)
						{
							buildScore = score;
							bt = t;
						}
					}
					cannotAfford |= cannotAffordHere;
				}
			}

			// If location was found, build it and return
			if (bt != null)
			{
				bt.AddBuilding(player, b, !game.mapGenerationComplete);
				game.networks[bt.playerNetworkID[player]].SpendMetal(buildingData[b].metalCost * bt.GetMetalCostBonus(player));
				nextBuilding = -1;
				nextBuildingSearchType = -1;
				return true;
			}
		}
		
		return false;
	}

	// FindDestroyLocation - used to destroy buildings that aren't going to be used anymore (the type is specified) at a score
	public bool FindDestroyLocation(int b, int scoring, bool ignore = false)
	{
		// Don't destroy anything if map isn't done generation yet
		if (!game.mapGenerationComplete)
			return false;

		Tile bt = null;
		int buildScore = -9999;
		int score;
		
		foreach (Network n in networks)
		{
			bool skipNetwork = false;
			
			// Don't destroy anything if power is about to drop too low (500 is slight buffer for overspending)
			skipNetwork |= (!ignore && b == 2 && (n.energyProductionAll + 500) / n.energyUsageAll <= 1.05f + difficulty * 0.05f);

			// Search this network for this building
			if (!skipNetwork)
			{
				// Searches the network's emptyTiles list for this player's buildings of the given
				// id.
				foreach (Tile t in n.emptyTiles)
				{
					if (t.player == player && t.buildingID == b)
					{
						score = t.GetBuildScore(player, scoring, difficulty);
						if (score > buildScore)
						{
							buildScore = score;
							bt = t;
						}
					}
				}
			}

			// If location was found, destroy it and return
			if (bt != null)
			{
				bt.Destroy(true);
				return true;
			}
		}
		
		return false;
	}

	// Upgrade will look for another upgrade and unlock it
	public void Upgrade()
	{
		// A pending target unlocks with a one-in-three chance per tick once affordable.
		if (targetUpgrade != -1 && targetUpgrade >= 0 && targetUpgrade < upgrades.Count && upgrades[targetUpgrade].available && !upgrades[targetUpgrade].unlocked && upgrades[targetUpgrade].cost <= technology - technologySpent && Random.Range(0, 3) == 0)
		{
			upgrades[targetUpgrade].unlocked = true;
			UpdateBuildingDataUpgrades();
			targetUpgrade = -1;
		}

		if (targetUpgrade == -1)
		{
			List<Upgrade> potential = new List<Upgrade>();
			foreach (Upgrade u in upgrades)
			{
				if (u.available && !u.unlocked)
				{
					if (u.index > 0)
					{
						// Upgrades with index above 0 form chains; the previous id must be
						// unlocked first, so chains must be stored in consecutive ids.
						if (upgrades[u.id - 1].unlocked && upgrades[u.id - 1].available)
							potential.Add(u);
					}
					else
						potential.Add(u);
				}
			}
			if (potential.Count > 0)
				targetUpgrade = potential[Random.Range(0, potential.Count)].id;
		}
	}

	// CanPlaceBuilding checks a number of the common checks
	public bool CanPlaceBuilding(Tile t, Network n, int b, out bool cannotAfford, int extraDensity = 0)
	{
		// Check to make sure building is available
		if (buildingAvailable[b] == false)
		{
			cannotAfford = false;
			return false;
		}

		// Check environment
		bool placement = game.CanPlaceBuilding(t.x, t.z, player, b, false);

		// Check metal
		bool metal = n.metal >= buildingData[b].metalCost || game.mapGenerationComplete == false;

		// Check adjacent building counts
		bool density = (b == 1 || b == 9) || (t.GetAllAdjacentBuildingCount(player) < aiDensity + extraDensity);

		// Check for overlap with other players' networks
		bool overlap = true;
		for (int i = 0; i < t.playerNetworkID.Length; i++)
			overlap &= (i == player || t.playerNetworkID[i] == -1);

		// Check to see if storage can hold the metal cost
		bool storage = buildingData[b].metalCost <= n.metalStorage;

		// Storage only matters for the retry flag; placement succeeds without it.
		cannotAfford = placement && !metal && density && overlap && storage;
		return placement && metal && density && overlap;
	}

	// AddBase adds another base to the player (bases area where habitats cannot be placed)
	public void AddBase()
	{
		baseSize.Add(3);
		baseType.Add((int)BaseType.Core);
	}
	
	// RemoveBase removes a base to the player
	public void RemoveBase(int b)
	{
		if (baseSize.Count > b && baseSize.Count > 1)
		{
			baseSize.RemoveAt(b);
			baseType.RemoveAt(b);
		}
	}
}
