/*
 * Tracks one connected group of tiles for a single player: it sorts the tiles into role lists,
 * works out neighbour bonuses, and rolls production into storage tiles while paying energy upkeep.
 * UpdateTileCounts rebuilds every list after tile or building changes, then calls UpdateBonuses
 * and UpdateResources with noProduction set, so rates refresh without touching stored amounts.
 * UpdateResources with no argument is the per-frame step that stores production scaled by
 * Time.deltaTime and pays energy.
 */
using System.Collections.Generic;
using UnityEngine;

public class Network{
  public Game game;
  public int networkID;
  public List<Tile> tiles;
  public int player;
  public int tileCount;
  public List<Tile> activeTiles;
  public List<Tile> emptyTiles;
  public List<Tile> specialTiles;
  public List<Tile> waterTiles;
  public List<Tile> voidTiles;
  public List<Tile> metalProductionTiles;
  public List<Tile> metalStorageTiles;
  public List<Tile> energyProductionTiles;
  public List<Tile> energyStorageTiles;
  public List<Tile> technologyTiles;
  public float metalProduction;
  public float energyProduction;
  public float energyProductionAll;
  public float energyUsage;
  public float energyUsageAll;
  public float metal;
  public float energy;
  public float metalStorage;
  public float energyStorage;
  /// <summary>
  /// Indexed by building ID and sized from the owning player's buildingData count;
  /// buildingRebuildCount counts empty tiles whose last building for this player had that ID.
  /// </summary>
  public int[] buildingCount;
  public int[] buildingRebuildCount;
  public int buildingsCount;
  public bool lowEnergy;
  public UINetwork uiNetwork;
  public int technology;
  /// <summary>
  /// Multiplier between 0.25 and 1, set only at the end of a full UpdateResources pass, so
  /// noProduction calls leave its last value.
  /// </summary>
  public float energyPenalty = 1f;

  public Network(Game g, int id, List<Tile> tList, int p){
    game = g;
    networkID = id;
    tiles = tList;
    player = p;
    activeTiles = new List<Tile>();
    emptyTiles = new List<Tile>();
    specialTiles = new List<Tile>();
    waterTiles = new List<Tile>();
    voidTiles = new List<Tile>();
    metalProductionTiles = new List<Tile>();
    metalStorageTiles = new List<Tile>();
    energyProductionTiles = new List<Tile>();
    energyStorageTiles = new List<Tile>();
    technologyTiles = new List<Tile>();
    buildingCount = new int[game.players[player].buildingData.Count];
    buildingRebuildCount = new int[game.players[player].buildingData.Count];
    UpdateTileCounts();
  }

  public void UpdateTileCounts(){
    activeTiles.Clear();
    emptyTiles.Clear();
    specialTiles.Clear();
    waterTiles.Clear();
    voidTiles.Clear();
    metalProductionTiles.Clear();
    metalStorageTiles.Clear();
    energyProductionTiles.Clear();
    energyStorageTiles.Clear();
    technologyTiles.Clear();
    buildingsCount = 0;
    for(int i=0; i < game.players[player].buildingData.Count; i++){
      buildingCount[i] = 0;
      buildingRebuildCount[i] = 0;
    }
    foreach(Tile t in tiles){
      // Tags every tile in the network, whatever its owner, with this network's ID in this
      // player's slot; UpdateBonuses only accepts neighbours that carry such a tag.
      t.playerNetworkID[player] = networkID;
      // Buildings 2 and 13 produce only when an adjacent tile of the same owner holds a finished
      // building 0; every other tile counts as producing.
      if(t.buildingID == 2 || t.buildingID == 13){
        t.producing = false;
        foreach(Tile aT in t.adjacentTiles){
          if(aT.player == t.player && aT.buildingID == 0 && !aT.constructing){
            t.producing = true;
            break;
          }
        }
      }else{
        t.producing = true;
      }
      if(t.player == player && t.buildingID > -1){
        activeTiles.Add(t);
        buildingsCount++;
        buildingCount[t.buildingID]++;
        // Non-producing buildings stay in activeTiles and still pay energy cost, but join no
        // production, storage or technology list, so their stored amounts drop out of the totals.
        if(t.producing){
          if(t.buildingData.metalProduction > 0f){
            metalProductionTiles.Add(t);
          }
          if(t.buildingData.metalStorage > 0f){
            metalStorageTiles.Add(t);
          }
          if(t.buildingData.energyProduction > 0f){
            energyProductionTiles.Add(t);
          }
          if(t.buildingData.energyStorage > 0f){
            energyStorageTiles.Add(t);
          }
          if(t.buildingData.technology > 0){
            technologyTiles.Add(t);
          }
        }
      }else if(t.buildingID == -1 && t.lastBuildingID[player] > -1){
        buildingRebuildCount[t.lastBuildingID[player]]++;
      }
      if(t.buildingID == -1){
        emptyTiles.Add(t);
      }
      if(t.buildingID == -1){
        if(t.hasMetal || t.hasSteam){
          specialTiles.Add(t);
        }
      }
      if(t.tileData.isWater){
        waterTiles.Add(t);
      }
      if(t.tileData.isVoid){
        voidTiles.Add(t);
      }
    }
    UpdateBonuses();
    UpdateResources(true);
  }

  public void UpdateBonuses(){
    foreach(Tile t in activeTiles){
      t.bonusEnergyProduction = 0f;
      t.bonusEnergyCost = 0f;
      t.bonusDamage = 0f;
      t.bonusMetalProduction = 0f;
      t.bonusReload = 0f;
      t.bonusDamageReduction = 0f;
      t.bonusHealthRegen = 0f;
      // Takes the largest bonus from any qualifying neighbour's buildingData rather than summing
      // them.
      foreach(Tile aT in t.adjacentTiles){
        if(aT.buildingID > -1 && aT.player == t.player && !aT.constructing && aT.playerNetworkID[player] > -1){
          if(aT.bonusEnergyProduction > 0f){
            t.bonusEnergyProduction = Mathf.Max(t.bonusEnergyProduction, aT.buildingData.bonusEnergyProduction);
          }
          if(aT.bonusEnergyCost > 0f){
            t.bonusEnergyCost = Mathf.Max(t.bonusEnergyCost, aT.buildingData.bonusEnergyCost);
          }
          if(aT.bonusDamage > 0f){
            t.bonusDamage = Mathf.Max(t.bonusDamage, aT.buildingData.bonusDamage);
          }
          if(aT.bonusMetalProduction > 0f){
            t.bonusMetalProduction = Mathf.Max(t.bonusMetalProduction, aT.buildingData.bonusMetalProduction);
          }
          if(aT.bonusReload > 0f){
            t.bonusReload = Mathf.Max(t.bonusReload, aT.buildingData.bonusReload);
          }
          if(aT.bonusDamageReduction > 0f){
            t.bonusDamageReduction = Mathf.Max(t.bonusDamageReduction, aT.buildingData.bonusDamageReduction);
          }
          if(aT.bonusHealthRegen > 0f){
            t.bonusHealthRegen = Mathf.Max(t.bonusHealthRegen, aT.buildingData.bonusHealthRegen);
          }
        }
      }
      // Turns raw bonuses into multipliers: production, damage and metal become 1 plus the bonus,
      // while energy cost, reload and damage reduction become 1 minus it, so a best neighbour cost
      // bonus of 0.3 gives a cost multiplier of 0.7. Health regen stays the raw maximum.
      t.bonusEnergyProduction += 1f;
      t.bonusEnergyCost = 1f - t.bonusEnergyCost;
      t.bonusDamage += 1f;
      t.bonusMetalProduction += 1f;
      t.bonusReload = 1f - t.bonusReload;
      t.bonusDamageReduction = 1f - t.bonusDamageReduction;
    }
  }

  public void UpdateResources(bool noProduction = false){
    game.profiler.ScriptStart("Network.UpdateResources");
    // Determine production
    energyProductionAll = 0f;
    float newEnergyProduction = 0f;
    // Rates are per second; energyProductionAll also counts tiles still under construction, and
    // metal production also skips shocked tiles.
    foreach(Tile t in energyProductionTiles){
      if(!t.constructing){
        newEnergyProduction += t.buildingData.energyProduction * t.bonusEnergyProduction;
      }
      energyProductionAll += t.buildingData.energyProduction * t.bonusEnergyProduction;
    }
    float newMetalProduction = 0f;
    foreach(Tile t in metalProductionTiles){
      if(!t.constructing && !t.shocked){
        newMetalProduction += t.buildingData.metalProduction * t.bonusMetalProduction;
      }
    }
    metalProduction = newMetalProduction;
    energyProduction = newEnergyProduction;
    // With noProduction only the rates are refreshed; stored amounts, usage, lowEnergy and
    // energyPenalty keep their previous values.
    if(noProduction){ game.profiler.ScriptEnd("Network.UpdateResources"); return; }
    newEnergyProduction *= Time.deltaTime;
    newMetalProduction *= Time.deltaTime;
    // Add production amounts to storage
    metal = 0f;
    energy = 0f;
    metalStorage = 0f;
    energyStorage = 0f;
    technology = 0;
    // Production fills storage tiles in list order, each up to its capacity, and anything left
    // once all are full is dropped; 5 units over tiles with 3 and 10 free gives 3 then 2.
    foreach(Tile t in metalStorageTiles){
      if(!t.constructing){
        if(t.buildingData.metalStorage - t.metal > 0f && newMetalProduction > 0f){
          float diff = t.buildingData.metalStorage - t.metal;
          float add = (newMetalProduction > diff) ? diff : newMetalProduction;
          t.metal += add;
          newMetalProduction -= add;
        }
        metal += t.metal;
        metalStorage += t.buildingData.metalStorage;
      }
    }
    foreach(Tile t in energyStorageTiles){
      if(!t.constructing){
        if(t.buildingData.energyStorage - t.energy > 0f && newEnergyProduction > 0f){
          float diff = t.buildingData.energyStorage - t.energy;
          float add = (newEnergyProduction > diff) ? diff : newEnergyProduction;
          t.energy += add;
          newEnergyProduction -= add;
        }
        energy += t.energy;
        energyStorage += t.buildingData.energyStorage;
      }
    }
    foreach(Tile t in technologyTiles){
      if(!t.constructing){
        technology += t.buildingData.technology;
      }
    }
    // Determine usages
    energyUsage = 0f;
    energyUsageAll = 0f;
    // energyUsage is what this frame pays; energyUsageAll also counts buildings still under
    // construction.
    foreach(Tile t in activeTiles){
      if(!t.constructing){
        energyUsage += t.buildingData.energyCost * t.bonusEnergyCost;
      }
      energyUsageAll += t.buildingData.energyCost * t.bonusEnergyCost;
    }
    // Pay usages
    lowEnergy = (energyUsage*Time.deltaTime > energy);
    if(!lowEnergy && !game.paused){
      SpendEnergy(energyUsage*Time.deltaTime);
    }
    game.profiler.ScriptEnd("Network.UpdateResources");
    // Calculate blackout
    if(energy > energyStorage*0.05f || energyUsage <= 0f){
      energyPenalty = 1f;
    }else{
      energyPenalty = Mathf.Clamp(energyProduction/energyUsage, 0f, 1f);
      energyPenalty *= energyPenalty;
    }
    if(energyPenalty < 0.25f){
      energyPenalty = 0.25f;
    }
  }

  /// <summary>
  /// Takes metal from storage tiles in list order until the request is met; any amount beyond what
  /// is stored is ignored, and the metal total is not updated until the next UpdateResources.
  /// </summary>
  public void SpendMetal(float m){
    foreach(Tile t in metalStorageTiles){
      float used = (m > t.metal) ? t.metal : m;
      t.metal -= used;
      m -= used;
    }

    if(game.paused){
      game.ui.UpdateNetworks();
    }
  }

  /// <summary>
  /// Drains energy the same way as SpendMetal, from every tile in energyStorageTiles including ones
  /// still constructing, with no UI refresh.
  /// </summary>
  public void SpendEnergy(float e){
    foreach(Tile t in energyStorageTiles){
      float used = (e > t.energy) ? t.energy : e;
      t.energy -= used;
      e -= used;
    }
  }
}
