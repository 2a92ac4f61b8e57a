/*
 * Animates one placed building's moving parts each frame, with the time step scaled by its tile's
 * energyPenalty. Terminal, extractor and panel motion runs only while active is set, and the
 * terminal and panel routines clear that flag once their motion reaches its end. Shield and
 * converter rotors run every frame and ease their speed up while active and down after it clears.
 * SetColor tints the player-colour renderers without replacing their other material properties.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Building : MonoBehaviour
{
    public Game game;
    public Tile tile;
    public bool active;
    public bool isTerminal;
    public bool isExtractor;
    public bool isPanel;
    public bool isTurret;
    public bool isShield;
    public bool isConverter;
    public float hitboxRadius;
    public float hitboxHeight;
    public float constructionHeight;
    public Color color;
    public Renderer[] playerColors;
    /// <summary>
    /// Kept so SetColor can refill the same block for each renderer in turn.
    /// </summary>
    private MaterialPropertyBlock _propBlock;

    [Header("Turret")]
    public GameObject turretBase;
    public GameObject turretRotate1;
    public GameObject turretRotate2;
    public GameObject[] turretCannon;
    public float turretCannonRest;
    public float turretCannonRecoil;
    public float turretRecoil1;
    public float turretRecoil2;

    [Header("Terminal")]
    public Transform terminalSection2;
    public Transform terminalSection3;
    public bool terminalUp = true;
    /// <summary>
    /// Section 2 travels in local z from 0 up to this height; section 3 then travels from -2.5 up
    /// to -1.0 (terminalSection3Top minus this).
    /// </summary>
    readonly float terminalSection2Top = 2.5f;
    readonly float terminalSection3Top = 1.5f;
    readonly float terminalSpeed = 2.0f;

    [Header("Extractor")]
    public Transform extractorPiston;
    /// <summary>
    /// Direction of travel; it only flips after the piston has reached an end and extractorDelay
    /// has run out.
    /// </summary>
    bool extractorUp;
    float extractorDelay;
    readonly float extractorUpSpeed = 0.5f;
    readonly float extractorDownSpeed = -20.0f;
    readonly float extractorBottom = 0.5f;
    readonly float extractorTop = 2.25f;

    [Header("Panel")]
    public Transform[] panels;
    public bool panelUp;
    /// <summary>
    /// Local x angles in degrees; panelUp moves the angle down toward 270 and lowering moves it up
    /// toward 300.
    /// </summary>
    readonly float panelTop = 300.0f;
    readonly float panelBottom = 270.0f;
    readonly float panelSpeed = 15.0f;

    [Header("Shield")]
    public Transform shieldRotator1;
    public Transform shieldRotator2;
    public Transform shieldRotator3;
    public float shieldRotatorSpeed;
    public Transform shieldOrigin;

    [Header("Converter")]
    public Transform converterRotator1;
    public Transform converterRotator2;
    public Transform converterRotator3;
    public float converterRotatorSpeed;

    [Header("Vfx")]
    public GameObject repairMist1;
    public GameObject repairMist2;

    [Header("Debug")]
    public float deltaTime;

    public void SetColor(Color c)
    {
        // Reads each renderer's existing block before setting _Color, so other per-renderer
        // overrides are kept and only the tint changes.
        _propBlock = new MaterialPropertyBlock();
        color = c;
        foreach (Renderer r in playerColors)
        {
            r.GetPropertyBlock(_propBlock);
            _propBlock.SetColor("_Color", color);
            r.SetPropertyBlock(_propBlock);
        }
    }

    void Update()
    {
        // With no tile the step is zero, so every animation holds still.
        if (tile == null)
            deltaTime = 0;
        else
            deltaTime = Time.deltaTime * tile.energyPenalty;

        try
        {
            if (game != null)
                game.profiler.ScriptStart("Building.Update");
            if (active)
            {
                if (isTerminal)
                    ManageTerminal();
                if (isExtractor)
                    ManageExtractor();
                if (isPanel)
                    ManagePanel();
            }
            if (isShield)
                ManageShield();
            if (isConverter)
                ManageConverter();

            // Errors are sent to the game's console when a Game is assigned, otherwise to the
            // Unity log with this object as context.
            if (game != null)
                game.profiler.ScriptEnd("Building.Update");
        }
        catch (Exception e)
        {
            if (game != null)
                game.ui.console.HandleException(e, this);
            else
                Debug.LogException(e, this);
        }
    }

    void ManageTerminal()
    {
        float sectionPos;
        // Sections move one after another: rising moves section 2 first, lowering moves section 3
        // first. At speed 2 and a 0.5 step, a section moves 1.0 per frame.
        if (terminalUp)
        {
            //Raise section 2
            sectionPos = terminalSection2.localPosition.z;
            if (sectionPos < terminalSection2Top)
                terminalSection2.localPosition = new Vector3(0, 0, Mathf.Clamp(sectionPos + (terminalSpeed * deltaTime), 0, terminalSection2Top));
            else
            {
                //Then raise section 3
                sectionPos = terminalSection3.localPosition.z;
                if (sectionPos < (terminalSection3Top - terminalSection2Top))
                    terminalSection3.localPosition = new Vector3(0, 0, Mathf.Clamp(sectionPos + (terminalSpeed * deltaTime), -terminalSection2Top, terminalSection3Top - terminalSection2Top));
                else
                {
                    // Stopping here means Update makes no more terminal calls until something sets
                    // active again.
                    active = false;
                }
            }
        }
        else
        {
            //Lower section 3
            sectionPos = terminalSection3.localPosition.z;
            if (sectionPos > -terminalSection2Top)
                terminalSection3.localPosition = new Vector3(0, 0, Mathf.Clamp(sectionPos - (terminalSpeed * deltaTime), -terminalSection2Top, terminalSection3Top - terminalSection2Top));
            else
            {
                //Then lower section 2
                sectionPos = terminalSection2.localPosition.z;
                if (sectionPos > 0)
                    terminalSection2.localPosition = new Vector3(0, 0, Mathf.Clamp(sectionPos - (terminalSpeed * deltaTime), 0, terminalSection2Top));
                else
                {
                    active = false;
                }
            }
        }
    }

    void ManageExtractor()
    {
        // Nothing moves while this tile's entry for its player is negative.
        if (tile.playerNetworkID[tile.player] < 0)
            return;

        float pos = extractorPiston.localPosition.y;
        // At the bottom the piston waits 0.75 s and then rises; at the top it waits 0.5 s and then
        // drops.
        if (pos <= extractorBottom && !extractorUp && extractorDelay <= 0)
        {
            extractorDelay = 0.75f;
            extractorUp = true;
        }
        if (pos >= extractorTop && extractorUp && extractorDelay <= 0)
        {
            extractorDelay = 0.5f;
            extractorUp = false;
        }
        if (extractorDelay > 0)
            extractorDelay -= deltaTime;
        else
            extractorPiston.localPosition = new Vector3(0, Mathf.Clamp(pos + (extractorUp ? (extractorUpSpeed * deltaTime) : (extractorDownSpeed * deltaTime)), extractorBottom, extractorTop), 0);
    }

    void ManagePanel()
    {
        if (tile.playerNetworkID[tile.player] < 0)
            return;

        // Every panel is given the same angle, read from the first one. From 300 to 270 at 15
        // degrees per second takes 2 s.
        float angle = panels[0].localRotation.eulerAngles.x + (panelUp ? (-panelSpeed * deltaTime) : (panelSpeed * deltaTime));
        // Reaching the end snaps the angle exactly onto the limit and clears active.
        if (panelUp && angle <= panelBottom)
        {
            active = false;
            angle = panelBottom;
        }
        else if (!panelUp && angle >= panelTop)
        {
            active = false;
            angle = panelTop;
        }

        foreach(Transform t in panels)
            t.localRotation = Quaternion.Euler(angle, 0, 0);
    }

    void ManageShield()
    {
        // Speed climbs from 0 to 1 over 4 s of scaled time while active and falls back to 0 after
        // it clears, so the rotors spin down rather than stopping at once.
        shieldRotatorSpeed = Mathf.Clamp(shieldRotatorSpeed + ((deltaTime / 4) * (active ? 1 : -1)), 0, 1);
        shieldRotator1.Rotate(Vector3.up * 400 * deltaTime * shieldRotatorSpeed);
        shieldRotator2.Rotate(Vector3.up * -350 * deltaTime * shieldRotatorSpeed);
        shieldRotator3.Rotate(Vector3.up * 300 * deltaTime * shieldRotatorSpeed);
    }

    void ManageConverter()
    {
        // Here the ramp takes 10 s in each direction.
        converterRotatorSpeed = Mathf.Clamp(converterRotatorSpeed + ((deltaTime / 10) * (active ? 1 : -1)), 0, 1);
        converterRotator1.Rotate(Vector3.forward * 400 * deltaTime * converterRotatorSpeed);
        converterRotator2.Rotate(Vector3.forward * -350 * deltaTime * converterRotatorSpeed);
        converterRotator3.Rotate(Vector3.up * -600 * deltaTime * converterRotatorSpeed);
    }
}
