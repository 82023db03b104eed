/*
 * Holds one skin's settings, edited in the Inspector: price, name and description for the shop,
 * movement values, per-surface modifiers, water settings and three ability flags. GetParams copies
 * them field for field into a new PlayerControl.SkinSettings. Later edits to this component
 * therefore do not change settings already handed out.
 */
using UnityEngine;

public class SkinParameters : MonoBehaviour {

    public bool isDeathSaveLevel;

    public bool isDoubleJump;
    public bool isShieldEnabled;

    public string skinname;
    public string description;

    public int cost;
    public int costWindows;

    /// <summary>
    /// Movement values and surface modifiers default to 1; water gravity defaults to 0.2 and the
    /// water modifier to 0.5.
    /// </summary>
    public float forceLinear = 1f;
    public float forceAngle = 1f;
    public float speedMax = 1f;
    public float rotateMax = 1f;
    public float jump = 1f;

    public float mod_normal = 1f;
    public float mod_solid = 1f;
    public float mod_sand = 1f;
    public float mod_dirt = 1f;
    public float mod_metal = 1f;
    public float mod_ice = 1f;
    public float mod_snow = 1f;
    public float mod_water = 1f;

    public float waterGravity = 0.2f;
    public float waterModifier = 0.5f;

    public PlayerControl.SkinSettings GetParams()
    {
        return new PlayerControl.SkinSettings()
        {
            // movement
            forceLinear = forceLinear,
            forceAngle = forceAngle,
            speedMax = speedMax,
            rotateMax = rotateMax,
            jump = jump,

            //surface modifiers
            mod_normal = mod_normal,
            mod_solid = mod_solid,
            mod_sand = mod_sand,
            mod_dirt = mod_dirt,
            mod_metal = mod_metal,
            mod_ice = mod_ice,
            mod_snow = mod_snow,
            mod_water = mod_water,

            waterGravity = waterGravity,
            waterModifier = waterModifier,

            //skin tricks
            isDeathSaveLevel = isDeathSaveLevel,
            isDoubleJump = isDoubleJump,
            isShieldEnabled = isShieldEnabled
        };
    }
}
