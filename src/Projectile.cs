/*
 * Moves a fired shot every frame along its facing and ends it when it leaves the map, reaches the
 * ground, passes its range, enters an enemy shield or reaches an enemy building's hitbox. Setup
 * must run before the first Update, which reads game, tile and range. The numeric type picks the
 * behaviour: 2 steers toward target, speeds up and keeps itself in its tile's missiles list; 1
 * doubles shield damage; 5 shocks the hit tile and its neighbours; 6 lowers the ground it lands
 * on; 3 and 4 skip Update. Each ending goes through Destroy, which plays the explosion and sound,
 * unregisters the missile and removes the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public int type = 0, style = 0;
    public float speed;
    public int player;
    public Tile tile, tileTarget;
    public Vector3 target;
    public float damage = 0, range, distance, missleAngle;
    public int explosionID, soundID1, soundID2;
    public float health;
    public Game game;
    public Tile lastTile = null;
    public AudioSource audioSource;

    public void Setup(Game g, int p, Tile t, Tile t2, float d, float r, bool playSound = true)
    {
        game = g;
        player = p;
        tile = t;
        tileTarget = t2;
        damage = d;
        // Range is in tile-distance units from the launch tile; the extra half tile lets a shot
        // reach the centre of a tile exactly r away, e.g. r = 3 ends only past 3.5.
        range = r + 0.5f;

        // Aim at half the building's hitbox height; with no building here, target keeps whatever
        // value it already had.
        if(tileTarget.buildingID > -1)
            target = tileTarget.p + new Vector3(0, tileTarget.building.hitboxHeight * 0.5f, 0);

        // Turn rate falls with launch distance so far shots arc gently, e.g. 5 tiles gives 130
        // degrees per second; from 17 tiles on it stays at 10, so a far missile still homes.
        if(type == 2)
            missleAngle = Mathf.Max(10, 180 - Game.GetTileDistance(t.cc, t2.cc) * 10);

        if (playSound) game.CreateSoundEffect(soundID1, transform.position);
        if (audioSource != null) audioSource.volume = game.settings.effectsVolume / 100f * 0.2f;
    }

    private void Update()
    {
        try
        {
            if (type == 3 || type == 4) return;

            game.profiler.ScriptStart("Projectile.Update");

            if (type == 2)
            {
                // Steering starts only after the missile has travelled one unit.
                if (distance > 1)
                {
                    var currentAngle = transform.rotation.eulerAngles;
                    // Euler z comes back in 0 to 360, so values over 180 are shifted to signed
                    // form, e.g. 350 becomes -10, before the gap to the target angle is clamped.
                    var currentZ = (currentAngle.z > 180) ? currentAngle.z - 360 : currentAngle.z;
                    var targetAngle = Game.GetZAngle(transform.position, target);
                    // Turn allowed this frame, e.g. a rate of 130 at a 0.02 s frame gives at most
                    // 2.6 degrees.
                    var maxDelta = missleAngle * Time.deltaTime;
                    var deltaAngle = new Vector3(0, 0, Mathf.Clamp(targetAngle - currentZ, -maxDelta, maxDelta));
                    transform.Rotate(deltaAngle);
                }
                speed += 2 * Time.deltaTime;
            }

            // distance counts total travel and feeds the steering gate above; range is checked by
            // tiles, not by this value.
            distance += speed * Time.deltaTime;
            transform.position += transform.right * speed * Time.deltaTime;
            // A null tile means the shot has left the map.
            Tile currentTile = game.GetTileFromC(Game.PtoC(transform.position));

            if (currentTile == null)
            {
                Destroy();
                return;
            }

            // The missile moves itself between tiles' missiles lists as it crosses them; Destroy
            // later removes it from lastTile.
            if (type == 2 && currentTile != lastTile)
            {
                if (lastTile != null) lastTile.missiles.Remove(this);
                currentTile.missiles.Add(this);
                lastTile = currentTile;
            }

            // Ground contact: type 6 first lowers the tile, then Shock acts only for type 5.
            if (transform.position.y <= currentTile.p.y)
            {
                if (type == 6) DestroyLand(currentTile);
                Shock(currentTile);
                Destroy();
                return;
            }

            if (Game.GetTileDistance(tile.cc, currentTile.cc) > range)
            {
                Shock(currentTile);
                Destroy();
                return;
            }

            // Damage Shields (same tile)
            if (currentTile.player != player && currentTile.building != null && currentTile.shield > 0)
            {
                // Squared distances are compared so no square root is needed, e.g. shieldSize 2
                // catches any point under 4 squared units from the tile centre.
                float shieldDistance = Vector3.SqrMagnitude(transform.position - currentTile.p);
                if (shieldDistance < currentTile.shieldSize * currentTile.shieldSize)
                {
                    // Type 1 deals double damage to shields only; building damage below is not
                    // doubled.
                    currentTile.DamageShield(damage * ((type == 1) ? 2 : 1), transform.position);
                    Destroy();
                    return;
                }
            }
            // Damage Shields (Adjacent tiles)
            foreach (Tile t in game.GetTilesInRange(currentTile.cc, 2, 1, true))
            {
                // Shields on nearby enemy tiles can reach over this tile, so each one returned is
                // tested the same way as the current tile.
                if (t.player != player && t.building != null && t.shield > 0)
                {
                    float shieldDistance = Vector3.SqrMagnitude(transform.position - t.p);
                    if (shieldDistance < t.shieldSize * t.shieldSize)
                    {
                        t.DamageShield(damage * ((type == 1) ? 2 : 1), transform.position);
                        Destroy();
                        return;
                    }
                }
            }

            if(currentTile.player != player && currentTile.building != null)
            {
                // A building under construction uses a fixed 0.5 height and radius in place of its
                // hitbox.
                if(transform.position.y <= ((currentTile.constructing) ? currentTile.p.y + 0.5f : currentTile.p.y + currentTile.building.hitboxHeight))
                {
                    // Horizontal distance in the XZ plane only; the height test above has already
                    // passed.
                    if (Vector2.Distance(new Vector2(currentTile.p.x, currentTile.p.z), new Vector2(transform.position.x, transform.position.z)) <= ((currentTile.constructing) ? 0.5f : currentTile.building.hitboxRadius))
                    {
                        currentTile.DamageBuilding(damage);
                        Shock(currentTile);
                        Destroy();
                        return;
                    }
                }
            }

            // Paths that return early call Destroy, which closes this profiler scope for them.
            game.profiler.ScriptEnd("Projectile.Update");
        } catch (System.Exception e) { game.ui.console.HandleException(e, this); }
    }

    public void Shock(Tile tile)
    {
        // Only type 5 shocks; other types return, so callers can call it on every impact.
        if (type != 5) return;
        
        // Shock strikes the hit tile and each neighbour for 3.
        tile.DamageShock(3);
        foreach (Tile adjacent in tile.adjacentTiles)
            adjacent.DamageShock(3);
    }

    public void Destroy(bool playSound = true)
    {
        // The object goes at the end of the frame; disabled, it is destroyed once and Update stops
        if (!enabled) return;
        enabled = false;
        // Lifted 0.1 above the shot's position.
        game.CreateExplosion(explosionID, transform.position + new Vector3(0, 0.1f, 0));
        if (playSound) game.CreateSoundEffect(soundID2, transform.position);
        // Keeps a removed missile out of the tile's list, which only type 2 fills.
        if (lastTile != null) lastTile.missiles.Remove(this);
        Object.Destroy(gameObject);
        // Update returns straight after calling Destroy, so the profiler scope it opened is closed
        // here.
        game.profiler.ScriptEnd("Projectile.Update");
    }

    public void Damage(float d)
    {
        // Once destroyed, further hits call Destroy again, which returns at once because enabled
        // is false.
        health -= d;
        if(health <= 0)
            Destroy();
    }

    public void DestroyLand(Tile t)
    {
        // Tiles at or below the water level are left alone, so ground can be dug down only to just
        // above it.
        if(t.y > game.mapGenerationWater)
        {
            // Drops the tile by one height step, then rebuilds both map meshes so the change
            // shows.
            t.SetY(t.y - 1);
            game.GenerateMapMesh("top");
            game.GenerateMapMesh("side");
            game.CreateExplosion(1, t.p);
            game.CreateExplosion(1, t.p + (Vector3.up / 2));
            // Environment objects are destroyed and the list cleared, and old debris is replaced
            // by new debris.
            foreach (GameObject g in t.environmentObjects)
                Object.Destroy(g);
            t.environmentObjects.Clear();
            if (t.hasDebris) Object.Destroy(t.debrisObject);
            t.AddDebris(30);
            if (t.buildingID > -1)
                t.Destroy(true);
        }
    }
}
