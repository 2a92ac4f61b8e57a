/*
 * Holds one hex map cell: its height, terrain type, metal or steam deposit, foliage, and at most
 * one building with its owner, health, shield, construction progress and weapon state. SetY,
 * SetType and GenerateObjects derive the world position and terrain, then reseed Unity's global
 * Random per tile so a given map seed rebuilds the same rocks, deposits and foliage. AddBuilding
 * fills in the building state and registers the tile in game.activeTiles and the owner's list.
 * Update advances the building each frame, passing turret and shield work to ManageTurret and
 * ManageShield. DamageBuilding, DamageShield and DamageShock change that state, and Destroy
 * unregisters the tile and resets every building field.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tile
{
    /// <summary>
    /// x and z are the grid column and row, y is the height level, and t is the terrain index into
    /// game.tileData that SetType resolves.
    /// </summary>
    public int x, y, z, t;

    /// <summary>
    /// Owning player index, or -1 for none. Destroy resets it to -1, and AddBuilding does nothing
    /// while it is set.
    /// </summary>
    public int player = -1;

    public List<GameObject> environmentObjects;

    public GameObject metalObject;
    public bool hasMetal;

    public GameObject steamObject;
    public bool hasSteam;

    public bool hasDebris;
    /// <summary>
    /// Default debris lifetime used by Destroy. UpdateDebris also divides by it to scale how far
    /// the debris has sunk.
    /// </summary>
    public readonly float debrisTime = 15;
    public float debrisTimeRemaining;

    public bool constructing;
    public float constructionTimeRemaining;

    /// <summary>
    /// health can reach -1 through the clamp in DamageBuilding. reloadRemaining and
    /// shockedTimeRemaining count down in seconds scaled by energyPenalty.
    /// </summary>
    public float metal, energy, reloadRemaining, health, shield, healCooldown, shockedTimeRemaining;
    public float roamTime;

    public Tile roamTarget;

    public Tile weaponTarget;

    public int nextCannon;
    /// <summary>
    /// modeTarget is compared with a candidate's buildingData.type when choosing targets.
    /// modePriority 0 to 3 picks the score: nearest, farthest, lowest health or highest health.
    /// Destroy restores both to these defaults.
    /// </summary>
    public int modeTarget = 3, modePriority = 0;

    /// <summary>
    /// Per player, the last building ID that player placed here. The constructor sets every entry
    /// to -1.
    /// </summary>
    public int[] lastBuildingID;

    /// <summary>
    /// p is the world position, c the grid coordinates as a vector, and cc those coordinates
    /// converted by Game.CtoCC for distance and range queries.
    /// </summary>
    public Vector3 p, c, cc;

    public Game game;

    /// <summary>
    /// Texture atlas coordinates copied from tileData in SetType.
    /// </summary>
    public Vector2 txy;

    public GameObject constructionObject;
    public GameObject buildingObject;

    /// <summary>
    /// Foliage fall state machine: 0 idle, 1 tipping over, 2 lying flat, 3 sinking.
    /// environmentFallPhaseTime counts down inside the current phase.
    /// </summary>
    int environmentFallPhase = 0;
    readonly float environmentFallTime = 2.5f;
    readonly float rotateYSpeed = 90;
    readonly float rotateZSpeed = 20;
    float environmentFallPhaseTime = 0;

    public TileData tileData;
    public BuildingData buildingData;

    /// <summary>
    /// Per player, whether this tile lies in that player's territory. Update stops early for an
    /// owned building outside its owner's territory.
    /// </summary>
    public bool[] playerTerritory;
    public bool isTurret, isRoamingTurret, isShield;

    public Building building;

    /// <summary>
    /// Tiles the weapon can reach, rebuilt by UpdateLOS. AddBuilding removes the tile itself.
    /// </summary>
    public List<Tile> los;

    /// <summary>
    /// Per player, an index into game.networks. The checks in this class treat -1 as no network.
    /// </summary>
    public int[] playerNetworkID;

    /// <summary>
    /// Per cannon recoil state: recoiling1 is the push-back phase, recoiling2 the return phase, and
    /// recoilRemaining a timer that counts down from reload to a floor of -10.
    /// </summary>
    public bool[] recoiling1, recoiling2;
    public float[] recoilRemaining;
    public List<Tile> adjacentTiles;

    /// <summary>
    /// -1 means no building. 14 is treated as rock throughout this class.
    /// </summary>
    public int buildingID = -1;

    public GameObject shieldObject;
    public float shieldSize;
    public RENVETEC.RENVETECShield shieldScript;

    public GameObject smokeObject;
    public GameObject debrisObject;

    public bool damaged, destroyed, shocked;

    public HealthBar healthBar;

    /// <summary>
    /// Projectiles listed on this tile. Turrets with projectileID 3 scan these lists across their
    /// los to pick a target.
    /// </summary>
    public HashSet<Projectile> missiles;

    /// <summary>
    /// Missile currently tracked by an anti-missile turret (projectileID 3). Retargeting runs only
    /// while this and weaponTarget are both null.
    /// </summary>
    public Projectile targetMissile;

    public GameObject beamObject;

    public int zone;

    /// <summary>
    /// Rate multiplier recomputed at the start of each Update and applied to construction, healing,
    /// reload, turret rotation and shield regeneration. Shock forces it to 0.
    /// </summary>
    public float energyPenalty;

    public GameObject shockedObject;

    /// <summary>
    /// bonusReload and bonusDamage multiply reload and damage when a shot is fired, and
    /// bonusDamageReduction multiplies incoming damage. AddBuilding resets only
    /// bonusDamageReduction (to 1). bonusHealthRegen is added to the base regen of 2 per second.
    /// </summary>
    public float bonusEnergyProduction, bonusEnergyCost, bonusDamage, bonusMetalProduction, bonusReload, bonusDamageReduction;
    public float bonusHealthRegen;

    public bool producing;

    /// <summary>
    /// T = -1 lets SetType derive the terrain from height. environmentObjects, playerNetworkID and
    /// adjacentTiles are created before SetY because SetY can reach GenerateObjects and AddBuilding
    /// (for a rock). x and z must be set first because SetY builds p from them.
    /// </summary>
    public Tile(Game g, int X, int Y, int Z, int T = -1)
    {
        game = g;

        environmentObjects = new List<GameObject>();

        playerNetworkID = new int[game.playerCount];

        adjacentTiles = new List<Tile>();

        x = X;
        z = Z;
        SetY(Y, T);

        // These arrays are created after SetY. A rock placed during SetY is unowned, so
        // AddBuilding skips the lastBuildingID write.
        playerTerritory = new bool[game.playerCount];
        lastBuildingID = new int[game.playerCount];

        for (int i = 0; i < game.playerCount; i++)
        {
            playerTerritory[i] = false;
            lastBuildingID[i] = -1;
        }

        missiles = new HashSet<Projectile>();
    }

    //MAIN UPDATE
    public void Update()
    {
        // Any exception during the frame goes to the in-game console instead of propagating to the
        // caller.
        try
        {
            game.profiler.ScriptStart("Tile.Update");
            // Starts at full rate. A shocked tile gets 0, which freezes every timed process, and
            // otherwise the owner's network penalty applies once the player and network indices
            // are valid.
            energyPenalty = 1f;

            if (shocked)
            {
                energyPenalty = 0;
            }
            else if (player > -1 && playerNetworkID[player] > -1 && game.networks != null && game.networks.Count > playerNetworkID[player])
            {
                energyPenalty = game.networks[playerNetworkID[player]].energyPenalty;
            }

            // The fall animation started by AddBuilding runs even on an empty tile, so it can
            // finish after the building is gone.
            if (environmentFallPhase != 0)
            {
                environmentFallPhaseTime -= Time.deltaTime;

                switch (environmentFallPhase)
                {
                    case 1:
                        if (environmentFallPhaseTime > 0)
                        {
                            // Eases the tilt with a tenth-power curve. AddBuilding starts this
                            // phase at 1.5 s remaining, so elapsed time runs from 1.0 to 2.5: at
                            // the start the angle is 0.4^10 × 90 ≈ 0.01°, at elapsed 1.75 it is
                            // 0.7^10 × 90 ≈ 2.5°, and it reaches 90° at the end.
                            float angle = Mathf.Pow(environmentFallTime - environmentFallPhaseTime, 10) / Mathf.Pow(environmentFallTime, 10) * 90;
                            foreach (GameObject o in environmentObjects)
                            {
                                o.transform.rotation = Quaternion.Euler(o.transform.rotation.eulerAngles.x, o.transform.rotation.eulerAngles.y, angle);
                            }
                        }
                        else
                        {
                            foreach (GameObject o in environmentObjects)
                            {
                                o.transform.rotation = Quaternion.Euler(o.transform.rotation.eulerAngles.x, o.transform.rotation.eulerAngles.y, 90);
                            }
                            // Phase 2 lies flat for 1 s, then phase 3 sinks for 10 s.
                            environmentFallPhaseTime = 1;
                            environmentFallPhase = 2;
                        }
                        break;
                    case 2:
                        if (environmentFallPhaseTime <= 0)
                        {
                            environmentFallPhaseTime = 10;
                            environmentFallPhase = 3;
                        }
                        break;
                    case 3:
                        if (environmentFallPhaseTime > 0)
                        {
                            foreach (GameObject o in environmentObjects)
                            {
                                // Sinks at 1/20 unit per second, so a full 10 s phase lowers the
                                // foliage 0.5 units before it is destroyed.
                                o.transform.position = o.transform.position += Vector3.down * Time.deltaTime / 20;
                            }
                        }
                        else
                        {
                            while (environmentObjects.Count > 0)
                            {
                                GameObject.Destroy(environmentObjects[0]);
                                environmentObjects.RemoveAt(0);
                            }
                            environmentFallPhaseTime = 0;
                            environmentFallPhase = 0;
                        }
                        break;
                }
            }

            // With no building, nothing after the foliage animation applies.
            if (buildingID == -1)
            {
                game.profiler.ScriptEnd("Tile.Update");
                return;
            }

            if (shocked)
            {
                UpdateShock();
            }

            //Construct
            if (constructing)
            {
                // Construction advances for buildings whose type is -1, for a player with a
                // network, or in edit mode. Otherwise it stays paused, even with zero time left.
                if (buildingData.type == -1 || playerNetworkID[player] > -1 || game.modeEdit)
                {
                    constructionTimeRemaining -= Time.deltaTime * energyPenalty;
                    if (constructionTimeRemaining <= 0)
                    {
                        constructionTimeRemaining = 0;
                        constructing = false;
                        GameObject.Destroy(constructionObject);
                        buildingObject.transform.position = p;
                        // Buildings with a territory range recompute territory and rebuild the
                        // owner's top mesh once map generation has finished. Every other case
                        // refreshes networks only.
                        if (buildingData.territoryRange > 0 && game.mapGenerationComplete)
                        {
                            game.UpdateTileTerritory();
                            game.GenerateMapMesh("top", player);
                        }
                        else
                        {
                            game.UpdateNetworks();
                        }
                        building.active = true;
                        if (building.isTurret)
                        {
                            isTurret = true;
                            isRoamingTurret = true;
                        }
                        isShield = building.isShield;
                        game.modeChanged = true;

                        // The recoil arrays are sized to the cannon count only when construction
                        // completes, because ManageTurret indexes them by cannon.
                        recoiling1 = new bool[building.turretCannon.Length];
                        recoiling2 = new bool[building.turretCannon.Length];
                        recoilRemaining = new float[building.turretCannon.Length];

                        // Only buildings with a shield capacity get a shield object, parented to
                        // the building's shield origin.
                        if (buildingData.maxShield > 0)
                        {
                            shieldObject = Object.Instantiate(game.prefabShield, building.shieldOrigin.position, building.shieldOrigin.rotation, building.shieldOrigin);
                            SetShieldColor(game.players[player].color);
                            shieldScript = shieldObject.GetComponent<RENVETEC.RENVETECShield>();
                        }
                    }
                    else
                    {
                        // Raises the building as time runs out. For example, with constructionTime
                        // 10, 4 s left and constructionHeight 2, it sits 2 × 0.4 = 0.8 units below
                        // p.
                        buildingObject.transform.position = p + Vector3.down * building.constructionHeight * (constructionTimeRemaining / buildingData.constructionTime);
                    }

                    // Recreates the scaffold if it has gone while construction continues.
                    if (constructing && constructionObject == null)
                    {
                        constructionObject = GameObject.Instantiate(game.prefabConstruction, p, Quaternion.Euler(0, 0, 0), game.folderConstruction.transform);
                        constructionObject.GetComponent<Building>().SetColor(game.players[player].color);
                        constructionObject.transform.position = p;
                    }
                }
            }

            // Unowned buildings such as rocks get no healing, turret or shield logic.
            if (player == -1)
            {
                game.profiler.ScriptEnd("Tile.Update");
                return;
            }

            // In this case building.active is left as it was.
            if (health < 0 || !playerTerritory[player])
            {
                game.profiler.ScriptEnd("Tile.Update");
                return;
            }

            // Active means finished, in territory and not on a low-energy network. This indexes
            // game.networks directly, so the owner needs a valid network index by now.
            building.active = !constructing && playerTerritory[player] && !game.networks[playerNetworkID[player]].lowEnergy;

            if (game.networks[playerNetworkID[player]].lowEnergy || destroyed)
            {
                game.profiler.ScriptEnd("Tile.Update");
                return;
            }

            //Heal
            if (!constructing && damaged && buildingID != 14) //Not Rock
            {
                healCooldown -= Time.deltaTime;
                if (healCooldown <= 0)
                {
                    healCooldown = 0;
                    health = Mathf.Clamp(health + Time.deltaTime * energyPenalty * (2f + bonusHealthRegen), 0, buildingData.maxHealth);
                    if (health >= buildingData.maxHealth * 0.8f)
                    {
                        GameObject.Destroy(smokeObject);
                        smokeObject = null;
                    }
                    if (health >= buildingData.maxHealth)
                    {
                        damaged = false;
                    }
                }
            }

            //Turret And Vision
            if (isTurret)
            {
                ManageTurret();
            }

            //Shield
            if (isShield)
            {
                ManageShield();
            }

            game.profiler.ScriptEnd("Tile.Update");
        }
        catch (System.Exception e)
        {
            game.ui.console.HandleException(e);
        }
    }

    /// <summary>
    /// "All" takes every tile between minRange and range, and "LOS" asks the line-of-sight system
    /// for tiles within range. Any other rangeType leaves the list empty, and the turret then never
    /// finds a target.
    /// </summary>
    public void UpdateLOS()
    {
        los = new List<Tile>();
        if (buildingData.rangeType == "All")
        {
            los = game.GetTilesInRange(cc, buildingData.range, buildingData.minRange, true, true, false, false);
        }
        else if (buildingData.rangeType == "LOS")
        {
            los = game.ConvertListCtoTile(game.los.GetTiles(cc, buildingData.range));
        }
    }

    /// <summary>
    /// Debris sinks linearly. With time 15, at 7.5 s left it sits (1 − 0.5)/40 = 0.0125 below p,
    /// and it goes 0.025 below just before removal.
    /// </summary>
    public void UpdateDebris()
    {
        if (debrisTimeRemaining > 0)
        {
            debrisTimeRemaining -= Time.deltaTime;
            if (debrisTimeRemaining > 0)
            {
                debrisObject.transform.position = p - new Vector3(0, (1 - debrisTimeRemaining / debrisTime) / 40, 0);
            }
            else
            {
                hasDebris = false;
                debrisTimeRemaining = 0;
                GameObject.Destroy(debrisObject);

                // The tile is removed through a separate list, not straight from
                // activeDebrisTiles.
                game.activeDebrisTilesRemove.Add(this);
            }
        }
    }

    /// <summary>
    /// DamageShock only sets the flag and timer. The effect is spawned here on the next Update and
    /// removed when the timer runs out.
    /// </summary>
    public void UpdateShock()
    {
        if (shockedTimeRemaining > 0)
        {
            shockedTimeRemaining -= Time.deltaTime;
            if (shockedTimeRemaining > 0 && shockedObject == null)
            {
                shockedObject = Object.Instantiate(game.prefabSmoke[1], p + new Vector3(0.0f, building.constructionHeight / 2, 0.0f), Quaternion.Euler(0, Random.Range(0, 360), 0), building.gameObject.transform);
                shocked = true;
            }
            else if (shockedTimeRemaining <= 0)
            {
                shockedTimeRemaining = 0;
                Object.Destroy(shockedObject);
                shockedObject = null;
                shocked = false;
            }
        }
    }

    /// <summary>
    /// Restarts the timer and replaces any existing debris object with a fresh one at a random yaw.
    /// </summary>
    public void AddDebris(float time)
    {
        debrisTimeRemaining = time;
        hasDebris = true;
        if (debrisObject != null)
        {
            Object.Destroy(debrisObject);
        }
        debrisObject = Object.Instantiate(game.environmentObjects[5], p, Quaternion.Euler(0, Random.Range(0, 360), 0), game.folderEnvironment.transform);

        game.activeDebrisTiles.Add(this);
    }

    /// <summary>
    /// Runs each Update for finished turrets: count down reload and recoil, check or choose a
    /// target, animate recoil, then aim and fire according to projectileID. With no target it roams
    /// instead.
    /// </summary>
    public void ManageTurret()
    {
        //Reload
        if (reloadRemaining > 0)
        {
            // Reload counts down in energy-scaled time, clamped to 0..999.
            reloadRemaining = Mathf.Clamp(reloadRemaining - Time.deltaTime * energyPenalty, 0, 999);
        }

        for (int i = 0; i < recoilRemaining.Length; i++)
        {
            // Timers stop at -10, safely below every recoil threshold, which are all fractions of
            // reload.
            if (recoilRemaining[i] > -10)
            {
                recoilRemaining[i] = Mathf.Clamp(recoilRemaining[i] - Time.deltaTime * energyPenalty, -10, 999);
            }
        }

        //Check Targeted Repairs Still Valid
        if (buildingData.projectileID == 4 && weaponTarget != null)
        {
            if (!weaponTarget.damaged || weaponTarget.player != player)
            {
                weaponTarget = null;
            }
        }

        //Check If Target Is Stationary
        if (reloadRemaining <= 0 && weaponTarget != null && weaponTarget.buildingID == 14)
        {
            weaponTarget = null;
        }

        //Re-Target
        if ((reloadRemaining <= 0 || buildingID == 16))
        {
            if (weaponTarget == null && targetMissile == null)
            {
                // A lower score wins. Distance-based modes use 1,000,000 − distance for the
                // farthest choice, so mode 1 with targets at distances 3 and 7 scores 999,997 and
                // 999,993 and picks the one at 7.
                float minDist = 1000000;
                bool rock = false;
                foreach (Tile t in los)
                {
                    // A null entry ends ManageTurret for this frame, skipping the recoil, aiming
                    // and roaming steps below.
                    if (t == null)
                    {
                        return;
                    }
                    if (buildingData.projectileID == 3)
                    {
                        // Picks the enemy missile on the nearest tile. The strict < keeps the
                        // first missile found when several share a tile.
                        foreach (Projectile m in t.missiles)
                        {
                            if (m.player != player)
                            {
                                int dist = Game.GetTileDistance(cc, t.cc);
                                if (dist < minDist)
                                {
                                    targetMissile = m;
                                    minDist = dist;
                                }
                            }
                        }
                    }
                    else if (buildingData.projectileID == 4)
                    {
                        // Repair turrets consider only damaged buildings of their own player.
                        if (t.player == player && t.buildingID > -1 && t.damaged)
                        {
                            float score = minDist;
                            switch (modePriority)
                            {
                                case 0:
                                    score = Game.GetTileDistance(cc, t.cc);
                                    break;
                                case 1:
                                    score = 1000000 - Game.GetTileDistance(cc, t.cc);
                                    break;
                                case 2:
                                    score = t.health;
                                    break;
                                case 3:
                                    score = 1000000 - t.health;
                                    break;
                            }
                            // A candidate whose type matches modeTarget replaces a current target
                            // that does not match, whatever the score. If both match or both
                            // don't, the lower score wins. The first candidate is always taken
                            // because weaponTarget starts null here.
                            bool oldT = weaponTarget != null && weaponTarget.buildingData.type == modeTarget;
                            bool newT = t.buildingData.type == modeTarget;

                            if (weaponTarget == null || ((newT && !oldT) || (oldT == newT && score < minDist)))
                            {
                                weaponTarget = t;
                                minDist = score;
                            }
                        }
                    }
                    else
                    {
                        // Rocks are only noted here. They are scored in a second pass only when no
                        // enemy building was found.
                        if (t.buildingID == 14)
                        {
                            rock = true;
                        }

                        // Enemies are tiles owned by another player (not -1) that hold a building.
                        if (t.player != player && t.player > -1 && t.buildingID > -1)
                        {
                            float score = minDist;
                            switch (modePriority)
                            {
                                case 0:
                                    score = Game.GetTileDistance(cc, t.cc);
                                    break;
                                case 1:
                                    score = 1000000 - Game.GetTileDistance(cc, t.cc);
                                    break;
                                case 2:
                                    score = t.health;
                                    break;
                                case 3:
                                    score = 1000000 - t.health;
                                    break;
                            }
                            bool oldT = weaponTarget != null && weaponTarget.buildingData.type == modeTarget;
                            bool newT = t.buildingData.type == modeTarget;

                            if (weaponTarget == null || ((newT && !oldT) || (oldT == newT && score < minDist)))
                            {
                                weaponTarget = t;
                                minDist = score;
                            }
                        }
                    }
                }

                // Fallback pass: weapons other than anti-missile and repair attack rocks when
                // nothing else is in range.
                if (rock && weaponTarget == null && targetMissile == null && buildingData.projectileID != 3 && buildingData.projectileID != 4)
                {
                    foreach (Tile t in los)
                    {
                        if (t.buildingID == 14)
                        {
                            float score = minDist;
                            switch (modePriority)
                            {
                                case 0:
                                    score = Game.GetTileDistance(cc, t.cc);
                                    break;
                                case 1:
                                    score = 1000000 - Game.GetTileDistance(cc, t.cc);
                                    break;
                                case 2:
                                    score = t.health;
                                    break;
                                case 3:
                                    score = 1000000 - t.health;
                                    break;
                            }
                            bool oldT = weaponTarget != null && weaponTarget.buildingData.type == modeTarget;
                            bool newT = t.buildingData.type == modeTarget;

                            if (weaponTarget == null || ((newT && !oldT) || (oldT == newT && score < minDist)))
                            {
                                weaponTarget = t;
                                minDist = score;
                            }
                        }
                    }
                }

                // A real target cancels roaming aim.
                if (weaponTarget != null || targetMissile != null)
                {
                    roamTarget = null;
                }
            }
        }

        //Recoil
        for (int i = 0; i < recoiling1.Length; i++)
        {
            // Phase 1 moves the cannon from rest to the recoil position during the first
            // turretRecoil1 share of reload. With reload 2 and turretRecoil1 0.25 it runs while
            // the timer falls from 2 to 1.5, and at 1.75 the cannon is halfway back.
            if (recoiling1[i])
            {
                if (recoilRemaining[i] < buildingData.reload * (1 - building.turretRecoil1))
                {
                    recoiling1[i] = false;
                    recoiling2[i] = true;
                }
                else
                {
                    GameObject c = building.turretCannon[i];
                    Vector3 oldPos = c.transform.localPosition;
                    c.transform.localPosition = new Vector3(building.turretCannonRest + (building.turretCannonRecoil - building.turretCannonRest) * (1 - (recoilRemaining[i] - buildingData.reload * (1 - building.turretRecoil1)) / (buildingData.reload * building.turretRecoil1)), oldPos.y, oldPos.z);
                }
            }
        }

        for (int i = 0; i < recoiling2.Length; i++)
        {
            // Phase 2 returns the cannon during the next turretRecoil2 share. With reload 2, 0.25
            // and 0.5 it runs from 1.5 down to 0.5: at 1.0, x = (1.0 − 0.5)/1.0 = 0.5, halfway
            // home. Below 0.5 the cannon snaps to rest.
            if (recoiling2[i])
            {
                if (recoilRemaining[i] < buildingData.reload * (1 - building.turretRecoil1 - building.turretRecoil2))
                {
                    recoiling1[i] = false;
                    recoiling2[i] = false;
                    GameObject c = building.turretCannon[i];
                    Vector3 oldPos = c.transform.localPosition;
                    c.transform.localPosition = new Vector3(building.turretCannonRest, oldPos.y, oldPos.z);
                }
                else
                {
                    GameObject c = building.turretCannon[i];
                    Vector3 oldPos = c.transform.localPosition;
                    float x = recoilRemaining[i] - buildingData.reload * (1 - building.turretRecoil1 - building.turretRecoil2);
                    x /= buildingData.reload * building.turretRecoil2;
                    c.transform.localPosition = new Vector3(building.turretCannonRest + (building.turretCannonRecoil - building.turretCannonRest) * x, oldPos.y, oldPos.z);
                }
            }
        }

        // Destroy sets buildingID to -1, which is how a destroyed target gets dropped here.
        if (weaponTarget != null && buildingData.projectileID != 3 && weaponTarget.buildingID == -1)
        {
            weaponTarget = null;
        }

        // Beams are hidden each frame and shown again below only while aligned and firing.
        if (buildingData.projectileID == 3 || buildingData.projectileID == 4)
        {
            if (beamObject != null)
            {
                beamObject.SetActive(false);
            }
        }

        // Ballistic weapons (not 2, 3 or 4). Pitch is normalized to -180..180 and limited to
        // rotateZSpeed (20°/s) per frame. Yaw takes the shortest path via DeltaAngle at up to
        // 90°/s, both scaled by energyPenalty.
        if (weaponTarget != null && buildingData.projectileID != 2 && buildingData.projectileID != 3 && buildingData.projectileID != 4)
        {
            //Rotate Towards Target
            var rot = building.turretRotate2.transform.rotation.eulerAngles;
            float oldZ = rot.z > 180 ? rot.z - 360 : rot.z;
            float targetZ = Game.GetTileZAngle(this, weaponTarget, building.turretCannon[0].transform.position.y - p.y, weaponTarget.building.hitboxHeight * 0.5f);

            float speed = rotateZSpeed * Time.deltaTime * energyPenalty;
            Vector3 pitchTurn = new Vector3(0, 0, Mathf.Clamp(targetZ - oldZ, -speed, speed));
            building.turretRotate2.transform.Rotate(pitchTurn);

            rot = building.turretRotate1.transform.rotation.eulerAngles;
            float oldY = rot.y;
            float targetY = -Game.GetTileYAngle(this, weaponTarget);

            speed = rotateYSpeed * Time.deltaTime * energyPenalty;
            Vector3 yawTurn = new Vector3(0, Mathf.Clamp(Mathf.DeltaAngle(oldY, targetY), -speed, speed), 0);
            building.turretRotate1.transform.Rotate(yawTurn);

            // A shot fires only when neither axis had to turn more than 0.1° this frame. Otherwise
            // a 0.1 s wait is set, which also holds off the next target search.
            if (reloadRemaining <= 0)
            {
                if (Mathf.Abs(pitchTurn.z) <= 0.1f && Mathf.Abs(yawTurn.y) <= 0.1f)
                {
                    // Reload is multiplied by bonusReload, but the recoil timer uses the
                    // unmodified reload, so recoil timing does not follow reload bonuses.
                    reloadRemaining = buildingData.reload * bonusReload;
                    recoiling1[nextCannon] = true;
                    recoiling2[nextCannon] = false;
                    recoilRemaining[nextCannon] = buildingData.reload;

                    // Aims from cannon 0 at half the target's hitbox height, although the
                    // projectile spawns at the next cannon in turn.
                    Quaternion r = Quaternion.Euler(0, targetY, Game.GetZAngle(building.turretCannon[0].transform.position, weaponTarget.p + Vector3.up * weaponTarget.building.hitboxHeight * 0.5f));

                    GameObject o = GameObject.Instantiate(game.prefabProjectiles[buildingData.projectileID], building.turretCannon[nextCannon].transform.position, r, game.folderProjectiles.transform);
                    o.GetComponent<Projectile>().Setup(game, player, this, weaponTarget, buildingData.damage * bonusDamage, buildingData.range, true);

                    // Cannons fire in rotation, wrapping back to 0.
                    nextCannon++;
                    if (nextCannon >= building.turretCannon.Length)
                    {
                        nextCannon = 0;
                    }
                }
                else
                {
                    reloadRemaining = 0.1f;
                }
            }
        }
        else if (weaponTarget != null && buildingData.projectileID == 2)
        {
            //Rotate Towards Target
            var rot = building.turretRotate2.transform.rotation.eulerAngles;
            float oldZ = rot.z > 180 ? rot.z - 360 : rot.z;
            float targetZ = Game.GetTileZAngle(this, weaponTarget, building.turretCannon[0].transform.position.y - p.y, weaponTarget.building.hitboxHeight * 0.5f);

            if (buildingData.projectileID == 2)
            {
                // Projectile 2 always pitches to a fixed 40 degrees, so the computed pitch is
                // discarded. The projectile spawns with the barrel's rotation.
                targetZ = 40;
            }

            float speed = rotateZSpeed * Time.deltaTime * energyPenalty;
            Vector3 pitchTurn = new Vector3(0, 0, Mathf.Clamp(targetZ - oldZ, -speed, speed));
            building.turretRotate2.transform.Rotate(pitchTurn);

            rot = building.turretRotate1.transform.rotation.eulerAngles;
            float oldY = rot.y;
            float targetY = -Game.GetTileYAngle(this, weaponTarget);

            speed = rotateYSpeed * Time.deltaTime * energyPenalty;
            Vector3 yawTurn = new Vector3(0, Mathf.Clamp(Mathf.DeltaAngle(oldY, targetY), -speed, speed), 0);
            building.turretRotate1.transform.Rotate(yawTurn);

            // Same alignment check and retry delay as the ballistic branch.
            if (reloadRemaining <= 0)
            {
                if (Mathf.Abs(pitchTurn.z) <= 0.1f && Mathf.Abs(yawTurn.y) <= 0.1f)
                {
                    reloadRemaining = buildingData.reload * bonusReload;
                    recoiling1[nextCannon] = true;
                    recoiling2[nextCannon] = false;
                    recoilRemaining[nextCannon] = buildingData.reload;

                    GameObject o = GameObject.Instantiate(game.prefabProjectiles[buildingData.projectileID], building.turretCannon[nextCannon].transform.position, building.turretRotate2.transform.rotation, game.folderProjectiles.transform);
                    o.GetComponent<Projectile>().Setup(game, player, this, weaponTarget, buildingData.damage * bonusDamage, buildingData.range, true);

                    nextCannon++;
                    if (nextCannon >= building.turretCannon.Length)
                    {
                        nextCannon = 0;
                    }
                }
                else
                {
                    reloadRemaining = 0.1f;
                }
            }
        }
        else if (targetMissile != null && buildingData.projectileID == 3)
        {
            //Rotate Towards Target
            var rot = building.turretRotate2.transform.rotation.eulerAngles;
            float oldZ = rot.z > 180 ? rot.z - 360 : rot.z;
            float targetZ = Game.GetTileZAngle2(this, targetMissile.transform.position, building.turretRotate2.transform.position.y - p.y);

            float speed = rotateZSpeed * Time.deltaTime * energyPenalty * 3;
            Vector3 pitchTurn = new Vector3(0, 0, Mathf.Clamp(targetZ - oldZ, -speed, speed));
            building.turretRotate2.transform.Rotate(pitchTurn);

            rot = building.turretRotate1.transform.rotation.eulerAngles;
            float oldY = rot.y;
            float targetY = -Game.GetTileYAngle2(this, targetMissile.transform.position);

            speed = rotateYSpeed * Time.deltaTime * energyPenalty * 3;
            Vector3 yawTurn = new Vector3(0, Mathf.Clamp(Mathf.DeltaAngle(oldY, targetY), -speed, speed), 0);
            building.turretRotate1.transform.Rotate(yawTurn);

            // The angle differences are recomputed after this frame's rotation, so alignment is
            // judged against the new heading.
            if (reloadRemaining <= 0)
            {
                rot = building.turretRotate2.transform.rotation.eulerAngles;
                oldZ = rot.z > 180 ? rot.z - 360 : rot.z;
                targetZ = Game.GetTileZAngle2(this, targetMissile.transform.position, building.turretRotate2.transform.position.y - p.y);
                speed = rotateZSpeed * Time.deltaTime * energyPenalty * 3;

                rot = building.turretRotate1.transform.rotation.eulerAngles;
                oldY = rot.y;
                targetY = -Game.GetTileYAngle2(this, targetMissile.transform.position);
                speed = rotateYSpeed * Time.deltaTime * energyPenalty * 3;

                if (Mathf.Abs(Mathf.Clamp(targetZ - oldZ, -speed, speed)) <= 0.1f && Mathf.Abs(Mathf.Clamp(Mathf.DeltaAngle(oldY, targetY), -speed, speed)) <= 0.1f)
                {
                    // Stretches the beam between barrel and missile, its x scale set to the
                    // distance divided by 3.
                    beamObject.SetActive(true);
                    beamObject.transform.position = (building.turretRotate2.transform.position + targetMissile.transform.position) / 2;
                    beamObject.transform.rotation = building.turretRotate2.transform.rotation;
                    beamObject.transform.localScale = new Vector3(Vector3.Distance(targetMissile.transform.position, building.turretRotate2.transform.position) / 3, 0.02f, 0.02f);

                    // Damage is continuous: buildingData.damage per second times energyPenalty
                    // while aligned. roamTime = 5 delays roaming after the target is lost.
                    targetMissile.Damage(buildingData.damage * Time.deltaTime * energyPenalty);
                    roamTime = 5;
                }
            }
        }
        else if (weaponTarget != null && buildingData.projectileID == 4) //Repair Beams
        {
            // Repair beams aim at 75% of the target's hitbox height, turn 15 times faster and
            // accept up to 1° of error.
            Vector3 targetPos = weaponTarget.p + new Vector3(0, weaponTarget.building.hitboxHeight * 0.75f, 0);

            //Rotate Turret Towards Target
            var rot = building.turretRotate2.transform.rotation.eulerAngles;
            float oldZ = rot.z > 180 ? rot.z - 360 : rot.z;
            float targetZ = Game.GetTileZAngle2(this, targetPos, building.turretRotate2.transform.position.y - p.y);

            float speed = rotateZSpeed * Time.deltaTime * energyPenalty * 15;
            Vector3 pitchTurn = new Vector3(0, 0, Mathf.Clamp(targetZ - oldZ, -speed, speed));
            building.turretRotate2.transform.Rotate(pitchTurn);

            rot = building.turretRotate1.transform.rotation.eulerAngles;
            float oldY = rot.y;
            float targetY = -Game.GetTileYAngle2(this, targetPos);

            speed = rotateYSpeed * Time.deltaTime * energyPenalty * 15;
            Vector3 yawTurn = new Vector3(0, Mathf.Clamp(Mathf.DeltaAngle(oldY, targetY), -speed, speed), 0);
            building.turretRotate1.transform.Rotate(yawTurn);

            if (reloadRemaining <= 0 && Mathf.Abs(pitchTurn.z) <= 1f && Mathf.Abs(yawTurn.y) <= 1)
            {
                beamObject.SetActive(true);
                beamObject.transform.position = (building.turretCannon[0].transform.position + targetPos) / 2;
                beamObject.transform.rotation = building.turretRotate2.transform.rotation;
                beamObject.transform.localScale = new Vector3(Vector3.Distance(targetPos, building.turretCannon[0].transform.position) / 3, 0.05f, 0.05f);

                // Places the second mist 97% of the way from the barrel to the target.
                building.repairMist2.transform.position = building.turretCannon[0].transform.position + (targetPos - building.turretCannon[0].transform.position) * 0.97f;

                // The amount goes through DamageBuilding, so its sign decides whether health falls
                // or rises. Per-frame amounts below 1 truncate to 0 there and do not reset the
                // target's heal cooldown: 20 × 0.016 = 0.32.
                weaponTarget.DamageBuilding(buildingData.damage * Time.deltaTime * energyPenalty);

                roamTime = 5;
            }
        }

        if (buildingData.projectileID == 4 && beamObject != null)
        {
            building.repairMist1.SetActive(beamObject.activeSelf);
            building.repairMist2.SetActive(beamObject.activeSelf);
        }

        // While idle, every 5 to 10 s the turret draws 20 random tiles from los (needs more than
        // one) and aims at one. It prefers a tile whose first territory owner, by player index, is
        // an enemy, then a tile in no territory, then one in its own territory.
        if (isRoamingTurret && weaponTarget == null && targetMissile == null)
        {
            roamTime -= Time.deltaTime * energyPenalty;
            if (roamTime < 0 && los.Count > 1)
            {
                roamTime = Random.Range(5f, 10f);
                int attempts = 20;
                Tile newTarget = null, mediumTarget = null, lowTarget = null;

                while (attempts > 0)
                {
                    attempts--;
                    Tile t = los[Random.Range(0, los.Count)];
                    // The loop index p hides the position field p inside this loop. Only the
                    // lowest-index player whose territory covers the tile decides its class.
                    for (int p = 0; p < game.playerCount; p++)
                    {
                        if (t.playerTerritory[p] && p != player)
                        {
                            newTarget = t;
                            break;
                        }
                        else if (t.playerTerritory[p] && p == player)
                        {
                            lowTarget = t;
                            break;
                        }
                    }

                    if (newTarget != t && lowTarget != t)
                    {
                        mediumTarget = t;
                    }
                }

                roamTarget = newTarget ?? mediumTarget ?? lowTarget;
            }

            // Roaming only turns the turret and never fires. Projectile 2 again holds a fixed 40°
            // pitch.
            if (roamTarget != null)
            {
                //Rotate Towards Target
                var rot = building.turretRotate2.transform.rotation.eulerAngles;
                float oldZ = rot.z > 180 ? rot.z - 360 : rot.z;
                float targetZ = Game.GetTileZAngle(this, roamTarget);

                if (buildingData.projectileID == 2)
                {
                    targetZ = 40;
                }
                float speed = rotateZSpeed * Time.deltaTime * energyPenalty;
                Vector3 pitchTurn = new Vector3(0, 0, Mathf.Clamp(targetZ - oldZ, -speed, speed));
                building.turretRotate2.transform.Rotate(pitchTurn);

                rot = building.turretRotate1.transform.rotation.eulerAngles;
                float oldY = rot.y;
                float targetY = -Game.GetTileYAngle(this, roamTarget);

                speed = rotateYSpeed * Time.deltaTime * energyPenalty;
                Vector3 yawTurn = new Vector3(0, Mathf.Clamp(Mathf.DeltaAngle(oldY, targetY), -speed, speed), 0);
                building.turretRotate1.transform.Rotate(yawTurn);
            }
        }
    }

    /// <summary>
    /// Regeneration is 25 × (shieldRotatorSpeed − 0.5) per second times energyPenalty: a speed of
    /// 1.5 gives 25 per second, and a speed below 0.5 drains the shield. shieldSize grows 0.05 per
    /// second up to 2.1, so after a collapse it takes 42 s to reach full size.
    /// </summary>
    public void ManageShield()
    {
        float rate = 25 * (building.shieldRotatorSpeed - 0.5f); //Regen Shield
        rate *= Time.deltaTime * energyPenalty;

        shield = Mathf.Clamp(shield + rate, 0, buildingData.maxShield);
        shieldSize = Mathf.Clamp(shieldSize + Time.deltaTime / 20, 0, 2.1f);
        // Divided by the building's x scale because the shield is parented under the building.
        shieldObject.transform.localScale = new Vector3(1, 1, 1) * shieldSize * 2 / building.transform.localScale.x;
    }

    public void SetY(int Y, int T = -1)
    {
        y = Y;

        // Offsets even columns by half a row to form a hex layout: x = 2, z = 3 gives a world z of
        // 2.5 × 0.866 ≈ 2.165, while x = 3, z = 3 gives 2.598. The row step 0.866 ≈ √3/2.
        p = new Vector3(x * 0.75f, y * game.tileHeight, (z - (1f - (x % 2)) / 2) * 0.866f);
        c = new Vector3(x, y, z);
        cc = Game.CtoCC(c);

        // SetType regenerates terrain objects and may call SetY again, so the building is moved
        // only after it returns.
        SetType(T);

        if (buildingID > -1)
        {
            if (constructing)
            {
                // Keeps a building under construction at its partial sunk height relative to the
                // new p.
                buildingObject.transform.position = p + Vector3.down * building.constructionHeight * (constructionTimeRemaining / buildingData.constructionTime);
                constructionObject.transform.position = p;
            }
            else
            {
                buildingObject.transform.position = p;
            }
        }
    }

    public void SetType(int T)
    {
        t = T;

        // Land below the water level is raised to it. The nested SetY already resolves t and
        // generates objects, so the branches below are skipped and GenerateObjects runs a second
        // time.
        if (t == -1 && y > 0 && y < game.mapGenerationWater)
        {
            SetY(game.mapGenerationWater);
        }

        if (t == -1 && y == game.mapGenerationWater)
        {
            t = 1;
        }
        else if (t == -1)
        {
            // Maps the height onto levels 2 to 7 when the map is tall enough. With water 2 and
            // tileMaxHeight 12, y = 7 gives round(5/10 × 6) = 3, then 4, and the TileData whose
            // standardHeight is 4 supplies the id. If none matches, the number itself is used as
            // the index.
            t = y;

            if (t > 1 && game.tileMaxHeight > 7 - game.mapGenerationWater)
            {
                t = Mathf.Clamp(Mathf.RoundToInt((float)(t - game.mapGenerationWater) / (game.tileMaxHeight - game.mapGenerationWater) * 6), 1, 6) + 1;
            }

            foreach (TileData td in game.tileData)
            {
                if (td.standardHeight == t)
                {
                    t = td.id;
                    break;
                }
            }
        }

        // On maps without water, type 1 is replaced by type 2.
        if (game.mapGenerationWater == 0 && t == 1)
        {
            t = 2;
        }

        tileData = game.tileData[t];
        txy.x = tileData.textureX;
        txy.y = tileData.textureY;

        GenerateObjects();
    }

    /// <summary>
    /// Rebuilds terrain objects. foliageOnly keeps the metal and steam objects and deposits and
    /// only regrows foliage, skipping tiles that have a deposit.
    /// </summary>
    public void GenerateObjects(bool foliageOnly = false)
    {
        foreach (GameObject o in environmentObjects)
        {
            GameObject.Destroy(o);
        }
        environmentObjects.Clear();
        environmentObjects = new List<GameObject>();

        if (metalObject != null && !foliageOnly)
        {
            GameObject.Destroy(metalObject);
        }

        if (steamObject != null && !foliageOnly)
        {
            GameObject.Destroy(steamObject);
        }

        // Removes a rock silently. Destroy(false) itself calls GenerateObjects(true) before this
        // call continues.
        if (buildingID == 14)
        {
            Destroy(false);
        }

        if (foliageOnly)
        {
            if (hasSteam || hasMetal)
            {
                return;
            }
        }

        if (!foliageOnly)
        {
            //Rock
            Random.InitState(game.mapGenerationSeed * 91288 + (int)(((x * 100 + z) * game.mapGenerationScale) * 42f) * 42);
            // Frequencies are percentages: 5 means Random.value < 0.05. Rocks are not placed on
            // water (t = 0).
            if (Random.value < (game.mapGenerationRockFrequency / 100f) && t > 0) //Not Water
            {
                AddBuilding(-1, 14, true);
            }

            //Metal
            Random.InitState(game.mapGenerationSeed * 10000 + (int)(((x * 100 + z) * game.mapGenerationScale) * 100f) * 100);
            // Metal and steam need t > 1, and steam is rolled only when metal did not appear, so a
            // tile never gets both.
            hasMetal = t > 1 && Random.value < (game.mapGenerationMetalFrequency / 100f); //Not Water / Sand
            hasSteam = t > 1 && !hasMetal && Random.value < (game.mapGenerationSteamFrequency / 100f);
        }

        //Environment
        Random.InitState(game.mapGenerationSeed * 10000 + x * 100 + z);
        // Integer Random.Range excludes its upper bound, so the count is 0 to
        // mapGenerationEnvironmentObjects inclusive.
        int amount = Random.Range(0, game.mapGenerationEnvironmentObjects + 1);

        if (t > 0 && y > game.mapGenerationWater)
        {
            if (!foliageOnly && hasMetal)
            {
                // A deposit tile gets one marker object and no foliage.
                amount = 1;
                for (int i = amount; i > 0; i--)
                {
                    metalObject = GameObject.Instantiate(game.environmentObjects[1], p, Quaternion.Euler(0, Random.value * 360, 0), game.folderEnvironment.transform);
                }
            }
            else if (!foliageOnly && hasSteam)
            {
                amount = 1;
                for (int i = amount; i > 0; i--)
                {
                    steamObject = GameObject.Instantiate(game.environmentObjects[4], p, Quaternion.Euler(0, Random.value * 360, 0), game.folderEnvironment.transform);
                }
            }
            else
            {
                if (t == 2 || t == 3 || t == 7) //Sand, Desert or Ice
                {
                    // Integer division: 5 objects become 2.
                    amount /= 2;
                }
                if (tileData.environmentType != -1)
                {
                    for (int i = amount; i > 0; i--)
                    {
                        // Scatters each object within 1/3 of a unit of the tile centre.
                        Vector2 offset = Random.insideUnitCircle / 3;
                        environmentObjects.Add(GameObject.Instantiate(game.environmentObjects[tileData.environmentType], new Vector3(offset.x, 0, offset.y) + p, Quaternion.Euler(0, Random.value * 360, 0), game.folderEnvironment.transform));
                    }
                }
            }
        }

        // Tiles that hold a building, including a rock just added above, lose their foliage at
        // once.
        if (buildingID != -1)
        {
            foreach (GameObject o in environmentObjects)
            {
                GameObject.DestroyImmediate(o);
            }
            environmentObjects.Clear();
        }
    }

    public void AddBuilding(int pl, int b, bool instant = false)
    {
        // Silently ignored when the tile already has a building or an owner.
        if (player != -1 || buildingID != -1)
        {
            return;
        }

        // During map generation and in edit mode, every placement completes at once.
        if (!game.mapGenerationComplete || game.modeEdit)
        {
            instant = true;
        }

        player = pl;
        buildingID = b;

        if (pl > -1)
        {
            lastBuildingID[pl] = b;
        }

        damaged = false;
        destroyed = false;
        constructing = true;
        nextCannon = 0;

        // Unowned buildings read the shared building data, and owned ones read their player's own
        // copy.
        buildingData = pl == -1 ? game.buildingData[buildingID] : game.players[pl].buildingData[buildingID];
        buildingObject = GameObject.Instantiate(game.prefabBuildings[b], p + Vector3.down, Quaternion.Euler(0, 0, 0), game.folderBuildings.transform);
        building = buildingObject.GetComponent<Building>();
        building.game = game;
        building.tile = this;

        // Non-economy buildings default to preferring offensive targets.
        if (buildingData.type != (int)BuildingType.Economy)
        {
            modeTarget = (int)BuildingType.Offensive;
        }

        if (pl > -1)
        {
            building.SetColor(game.players[player].color);
        }

        // Construction starts fully sunk, constructionHeight below p, and Update raises it.
        buildingObject.transform.position = p + Vector3.down * building.constructionHeight;

        // Existing foliage starts to topple, with phase 1 set to 1.5 s.
        if (environmentObjects.Count > 0)
        {
            environmentFallPhase = 1;
            environmentFallPhaseTime = environmentFallTime - 1;
        }

        // Registration here is undone by Destroy.
        game.activeTiles.Add(this);
        if (pl > -1)
        {
            game.players[player].activeTiles.Add(this);
        }

        health = buildingData.maxHealth;
        // Reload starts full, so a new turret waits one reload before its first shot.
        reloadRemaining = buildingData.reload;

        UpdateLOS();
        // Needs buildingData.rangeType and range set above.
        los.Remove(this);

        bonusDamageReduction = 1;
        MeshRenderer[] meshes = buildingObject.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer mr in meshes)
        {
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            mr.receiveShadows = false;
        }

        // Instant placements and rocks set zero build time and call Update at once. That completes
        // construction in the same call whenever Update's construction condition holds; otherwise
        // the building stays under construction until it does.
        if (instant || buildingID == 14) //Rock
        {
            constructionTimeRemaining = 0;
            Update();
        }
        else
        {
            constructionTimeRemaining = buildingData.constructionTime;
            constructionObject = GameObject.Instantiate(game.prefabConstruction, p, Quaternion.Euler(0, 0, 0), game.folderConstruction.transform);
            // Tints the scaffold with the owner's colour, so this path needs an owner.
            constructionObject.GetComponent<Building>().SetColor(game.players[player].color);
        }

        if (buildingData.projectileID == 3 || buildingData.projectileID == 4) //Beams
        {
            // Beam weapons keep one beam object for the building's lifetime. ManageTurret shows it
            // only while firing.
            beamObject = GameObject.Instantiate(game.prefabProjectiles[buildingData.projectileID], game.folderProjectiles.transform);
            beamObject.GetComponent<Renderer>().material.renderQueue = 3025;
        }

        GameObject h = GameObject.Instantiate(game.prefabHealthBar);
        healthBar = h.GetComponent<HealthBar>();
        healthBar.Setup(game, this);
        healthBar.rectTransform.SetParent(game.folderHealthBars);

        // Buildings with a type other than -1 update their network's counts when the owner already
        // has a valid network index.
        if (buildingData.type != -1)
        {
            if (game.networks != null && game.networks.Count > playerNetworkID[player])
            {
                if (playerNetworkID[player] > -1)
                {
                    game.networks[playerNetworkID[player]].UpdateTileCounts();
                }
            }
        }

        // Instant buildings start with full metal and energy storage. Timed ones keep their
        // foliage so it can play its fall animation.
        if (instant)
        {
            metal = buildingData.metalStorage;
            energy = buildingData.energyStorage;
            RemoveAllFoliage();
        }
    }

    public void DamageBuilding(float damage)
    {
        // Building 10 takes double positive damage while under construction: 30 damage with
        // reduction 1 removes 60. Negative damage heals up to maxHealth, and the floor is -1.
        health = Mathf.Clamp(health - (buildingID == 10 && damage > 0 && constructing ? damage * 2 : damage) * bonusDamageReduction, -1, buildingData.maxHealth);
        damaged = health < buildingData.maxHealth;

        // Any amount of at least 1 in magnitude restarts the 10 s heal delay. Fractional per-frame
        // amounts do not.
        if ((int)damage != 0)
        {
            healCooldown = 10;
        }

        if (health <= 0)
        {
            Destroy();
        }
        else if (damage > 0 && health < buildingData.maxHealth * 0.5f && smokeObject == null)
        {
            smokeObject = Object.Instantiate(game.prefabSmoke[0], building.transform.position + Vector3.up * building.constructionHeight / 2, Quaternion.Euler(-70, 0, 0), buildingObject.transform);
        }
        else if (health >= buildingData.maxHealth * 0.8f && smokeObject != null)
        {
            GameObject.Destroy(smokeObject);
            smokeObject = null;
        }
    }

    /// <summary>
    /// The hit effect appears where the impact direction meets a sphere of radius shieldSize, with
    /// strength damage/100. At zero the shield collapses to size 0, and ManageShield regrows it.
    /// Requires shieldScript, which exists only for buildings with maxShield &gt; 0.
    /// </summary>
    public void DamageShield(float damage, Vector3 position)
    {
        shield -= damage;
        shieldScript.OnHit(building.shieldOrigin.transform.position + (position - building.shieldOrigin.transform.position).normalized * shieldSize, damage / 100);
        if (shield <= 0)
        {
            shield = 0;
            shieldSize = 0;
        }
    }

    /// <summary>
    /// Empty tiles ignore shock. The flag zeroes energyPenalty from the next Update, and
    /// UpdateShock clears it when the timer runs out.
    /// </summary>
    public void DamageShock(float time)
    {
        if (buildingID > -1)
        {
            shockedTimeRemaining = time;
            shocked = true;
        }
    }

    /// <summary>
    /// Unregistering, the selection update and the explosion read player and buildingData, so they
    /// run before the fields are reset below.
    /// </summary>
    public void Destroy(bool explosion = true)
    {
        if (constructionObject != null)
        {
            GameObject.Destroy(constructionObject);
        }
        if (buildingObject != null)
        {
            GameObject.Destroy(buildingObject);
            // The object goes at the end of the frame; its parts stop moving now
            building.active = false;
        }
        if (shieldObject != null)
        {
            GameObject.Destroy(shieldObject);
        }
        if (smokeObject != null)
        {
            GameObject.Destroy(smokeObject);
        }
        if (healthBar != null)
        {
            GameObject.Destroy(healthBar.gameObject);
        }
        if (beamObject != null)
        {
            GameObject.Destroy(beamObject);
        }

        // Removes the tile from the owner's active list and from every control group.
        if (player != -1)
        {
            game.players[player].activeTiles.Remove(this);

            for (int i = 0; i < game.players[player].controlGroups.Length; i++)
            {
                game.players[player].controlGroups[i].Remove(this);
            }
        }

        game.activeTiles.Remove(this);

        if (player == game.selectionPlayer)
        {
            game.AlterSelection(this, false);
        }

        // Effects are skipped in edit mode and for silent removals. The sound is picked at random
        // from indices 0 to 9.
        if (explosion && !game.modeEdit)
        {
            game.CreateExplosion(buildingData.explosionID, p + new Vector3(0, 0.25f, 0));
            game.CreateSoundEffect(Random.Range(0, 10), p + new Vector3(0, 0.25f, 0));
        }

        // Stays true after the reset. AddBuilding clears it.
        destroyed = true;

        player = -1;
        buildingID = -1;
        metal = 0;
        energy = 0;
        constructing = false;
        constructionTimeRemaining = 0;
        reloadRemaining = 0;
        health = 0;
        shield = 0;
        shieldSize = 0;
        buildingObject = null;
        constructionObject = null;
        shieldObject = null;
        smokeObject = null;
        healthBar = null;
        buildingData = null;
        isTurret = false;
        isShield = false;
        isRoamingTurret = false;
        roamTime = 0;
        roamTarget = null;
        weaponTarget = null;
        building = null;
        nextCannon = 0;
        if (los != null)
        {
            los.Clear();
        }
        // Length-1 arrays keep the recoil loops indexable until construction sizes them again.
        recoiling1 = new bool[1];
        recoiling2 = new bool[1];
        recoilRemaining = new float[1];
        modeTarget = 3;
        modePriority = 0;
        shockedTimeRemaining = 0;
        shocked = false;

        // A silent removal regrows foliage. An explosive one after map generation, outside edit
        // mode, leaves debris for debrisTime seconds.
        if (!explosion)
        {
            GenerateObjects(true);
        }

        if (game.mapGenerationComplete && !game.modeEdit && explosion)
        {
            AddDebris(debrisTime);
        }

        if (game.mapGenerationComplete)
        {
            game.UpdateTileTerritory();
        }
    }

    /// <summary>
    /// Largest count of player p's buildings next to this tile or next to any neighbouring building
    /// of p. If this tile has 2 such neighbours and one of them has 4, the result is 4. The
    /// parameter p hides the position field.
    /// </summary>
    public int GetAllAdjacentBuildingCount(int p)
    {
        int max = GetAdjacentBuildingCount(p);

        foreach (Tile t in adjacentTiles)
        {
            if (t.player == p && t.buildingID > -1)
            {
                int num = t.GetAdjacentBuildingCount(p);
                if (num > max)
                {
                    max = num;
                }
            }
        }

        return max;
    }

    /// <summary>
    /// Counts neighbouring tiles that hold a building owned by p.
    /// </summary>
    public int GetAdjacentBuildingCount(int p)
    {
        int num = 0;

        foreach (Tile t in adjacentTiles)
        {
            if (t.player == p && t.buildingID > -1)
            {
                num++;
            }
        }

        return num;
    }

    /// <summary>
    /// Base colours use the player colour. The pattern is lightened by 0.4 per channel at alpha
    /// 0.8, so (0.5, 0.2, 0.1) becomes (0.9, 0.6, 0.5), and channels may exceed 1. Requires
    /// shieldObject.
    /// </summary>
    public void SetShieldColor(Color color)
    {
        Renderer r = shieldObject.GetComponent<Renderer>();
        r.material.SetColor("_Color", color);
        r.material.SetColor("_TextureColor", color);

        color.r += 0.4f;
        color.g += 0.4f;
        color.b += 0.4f;
        color.a = 0.8f;

        r.material.SetColor("_PatternColor", color);
    }

    /// <summary>
    /// Destroys, with an explosion, a building that no longer fits its tile: height at or below 0,
    /// needs land but the tile is not land, or a metal or steam requirement that does not match the
    /// deposit in either direction.
    /// </summary>
    public void CheckPlacementRules()
    {
        if (buildingID == -1)
        {
            return;
        }

        if (y <= 0)
        {
            Destroy();
            return;
        }

        // The tile is read through game.tiles[x, z] rather than this instance's fields.
        if (buildingData.requireLand && !game.tiles[x, z].tileData.isLand)
        {
            Destroy();
            return;
        }

        if (buildingData.requireMetal != game.tiles[x, z].hasMetal)
        {
            Destroy();
            return;
        }

        if (buildingData.requireSteam != game.tiles[x, z].hasSteam)
        {
            Destroy();
        }
    }

    /// <summary>
    /// Adding metal needs an empty land tile without metal. It replaces any steam and clears
    /// foliage. Removing metal re-checks placement, so a building that needs metal is destroyed.
    /// </summary>
    public void AddMetal(bool add)
    {
        if (add && tileData.isLand && !hasMetal && buildingID == -1)
        {
            if (hasSteam)
            {
                hasSteam = false;
                GameObject.Destroy(steamObject);
                steamObject = null;
            }
            RemoveAllFoliage();

            hasMetal = true;
            metalObject = GameObject.Instantiate(game.environmentObjects[1], p, Quaternion.Euler(0, Random.value * 360, 0), game.folderEnvironment.transform);
            CheckPlacementRules();
        }
        else if (!add && hasMetal)
        {
            hasMetal = false;
            GameObject.Destroy(metalObject);
            metalObject = null;

            CheckPlacementRules();
        }
    }

    /// <summary>
    /// Rocks are unowned building 14, placed instantly. Removing one is silent and regrows foliage.
    /// </summary>
    public void AddRock(bool add)
    {
        if (add && tileData.isLand && !hasMetal && !hasSteam && buildingID == -1)
        {
            RemoveAllFoliage();
            AddBuilding(-1, 14, true);
        }
        else if (!add && buildingID == 14)
        {
            Destroy(false);
        }
    }

    /// <summary>
    /// Mirrors AddMetal: adding steam replaces any metal, and removing it re-checks placement.
    /// </summary>
    public void AddSteam(bool add)
    {
        if (add && tileData.isLand && !hasSteam && buildingID == -1)
        {
            if (hasMetal)
            {
                hasMetal = false;
                GameObject.Destroy(metalObject);
                metalObject = null;
            }
            RemoveAllFoliage();

            hasSteam = true;
            steamObject = GameObject.Instantiate(game.environmentObjects[4], p, Quaternion.Euler(0, Random.value * 360, 0), game.folderEnvironment.transform);
            CheckPlacementRules();
        }
        else if (!add && hasSteam)
        {
            hasSteam = false;
            GameObject.Destroy(steamObject);
            steamObject = null;

            CheckPlacementRules();
        }
    }

    /// <summary>
    /// Adds one foliage object at a random spot, or removes the most recently added one.
    /// </summary>
    public void AddFoliage(bool add)
    {
        if (add && tileData.isLand && !hasMetal && !hasSteam && buildingID == -1)
        {
            Vector2 offset = Random.insideUnitCircle / 3;
            environmentObjects.Add(GameObject.Instantiate(game.environmentObjects[tileData.environmentType], new Vector3(offset.x, 0, offset.y) + p, Quaternion.Euler(0, Random.value * 360, 0), game.folderEnvironment.transform));
        }
        else if (!add && environmentObjects.Count > 0)
        {
            GameObject.Destroy(environmentObjects[environmentObjects.Count - 1]);
            environmentObjects.RemoveAt(environmentObjects.Count - 1);
        }
    }

    public void RemoveAllFoliage()
    {
        foreach (GameObject o in environmentObjects)
        {
            GameObject.Destroy(o);
        }
        environmentObjects.Clear();
    }

    /// <summary>
    /// Returns the smallest cost multiplier among pp's finished neighbouring buildings, so bonuses
    /// do not stack. Neighbours with bonusMetalCost 0.1 and 0.25 give 0.75, and none gives 1.
    /// </summary>
    public float GetMetalCostBonus(int pp)
    {
        float change = 1;

        foreach (Tile t in adjacentTiles)
        {
            if (t.player == pp && !t.constructing && 1 - t.buildingData.bonusMetalCost < change)
            {
                change = 1 - t.buildingData.bonusMetalCost;
            }
        }

        return change;
    }

    /// <summary>
    /// Scores this tile for player pp under heuristic type 0 to 4, summing over tiles at least 1
    /// away. The radius is 2 + 2d for type 0 and 1 + 2d otherwise. Unknown types return 0.
    /// </summary>
    public int GetBuildScore(int pp, int type, int d)
    {
        int change = 0;
        d *= 2;

        switch (type)
        {
            // Type 0 favours contested ground: +2 per other player's network covering a tile, −1
            // for pp's own, +1 if no other player's network covers it, and +5 per building not
            // owned by pp (rocks included). A tile covered by pp and one enemy with an enemy
            // building scores −1 + 2 + 5 = 6.
            case 0:
                foreach (Tile t in game.GetTilesInRange(cc, 2 + d, 1, true, false, false, false))
                {
                    int players = 0;
                    for (int ap = 0; ap < game.playerCount; ap++)
                    {
                        if (ap == pp && t.playerNetworkID[ap] != -1)
                        {
                            change -= 1;
                        }
                        else if (ap != pp && t.playerNetworkID[ap] != -1)
                        {
                            change += 2;
                            players++;
                        }
                    }
                    if (players == 0)
                    {
                        change += 1;
                    }

                    if (t.player != pp && t.buildingID != -1)
                    {
                        change += 5;
                    }
                }
                break;
            // Type 1 rewards nearby buildings of pp: +3 per offensive, +1 per defensive.
            case 1:
                foreach (Tile t in game.GetTilesInRange(cc, 1 + d, 1, true, false, false, false))
                {
                    if (t.player == pp && t.buildingID != -1)
                    {
                        if (t.buildingData.type == (int)BuildingType.Offensive)
                        {
                            change += 3;
                        }
                        else if (t.buildingData.type == (int)BuildingType.Defensive)
                        {
                            change += 1;
                        }
                    }
                }
                break;
            // Type 2 favours safe ground: +2 for pp's coverage, −1 per other network, +1 if no
            // other player covers it, and −5 per building not owned by pp.
            case 2:
                foreach (Tile t in game.GetTilesInRange(cc, 1 + d, 1, true, false, false, false))
                {
                    int players = 0;
                    for (int ap = 0; ap < game.playerCount; ap++)
                    {
                        if (ap == pp && t.playerNetworkID[ap] != -1)
                        {
                            change += 2;
                        }
                        else if (ap != pp && t.playerNetworkID[ap] != -1)
                        {
                            change -= 1;
                            players++;
                        }
                    }
                    if (players == 0)
                    {
                        change += 1;
                    }

                    if (t.player != pp && t.buildingID != -1)
                    {
                        change -= 5;
                    }
                }
                break;
            // Type 3 adds 1 per other player's network covering a tile and subtracts 1 per tile
            // none of them cover.
            case 3:
                foreach (Tile t in game.GetTilesInRange(cc, 1 + d, 1, true, false, false, false))
                {
                    int players = 0;
                    for (int ap = 0; ap < game.playerCount; ap++)
                    {
                        if (ap != pp && t.playerNetworkID[ap] != -1)
                        {
                            change += 1;
                            players++;
                        }
                    }

                    if (players == 0)
                    {
                        change -= 1;
                    }
                }
                break;
            // Type 4 reverses type 1's weights: +3 per defensive, +1 per offensive.
            case 4:
                foreach (Tile t in game.GetTilesInRange(cc, 1 + d, 1, true, false, false, false))
                {
                    if (t.player == pp && t.buildingID != -1)
                    {
                        if (t.buildingData.type == (int)BuildingType.Defensive)
                        {
                            change += 3;
                        }
                        else if (t.buildingData.type == (int)BuildingType.Offensive)
                        {
                            change += 1;
                        }
                    }
                }
                break;
        }

        return change;
    }
}
