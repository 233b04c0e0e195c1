/*
 * Game-wide constants: the build type, named physics layers matching the project's layer indices,
 * a helper that ORs layers into a bitmask, the mapping from player actions to InputManager key
 * types, and award amounts.
 */
using UnityEngine;

public static class Constants
{

    // Build Type
    public enum BuildType
    {
        Debug,
        Release,
        Demo
    }
    public const BuildType buildType = BuildType.Debug;
    // Layer definitions
    public enum Layers
    {
        // Already defined by unity
        Default,
        TransparentFX,
        IgnoreRaycast,
        /// <summary>
        /// Unity's built-in layers occupy 0 to 7; explicit values restart numbering, so
        /// SolidToPlayer is 8, Breakable 23, BreakableFromHazard 26 and GUI 31.
        /// </summary>
        SolidToPlayer = 8,
        TriggerTouch,
        Player,
        SolidToPlayerTriggerTouch,
        SolidToPlayerOnly,
        TriggerTouchAndPlayer,
        TriggerPlayer,
        Projectile,
        Enemy,
        Weapon,
        Shield,
        RaycastOnly,
        BackgroundOnly,
        BlockSlideOnly,
        PlayerProjectile,
        Breakable,
        BreakableFromHazard = 26,
        DiffuseLightOnly,
        BackgroundAlternate,
        Background,
        Invisible,
        GUI
    }

    // Make the layer mask given a list of layers
    public static int MakeLayerMask(params Layers[] layers)
    {
        int layerMask = 0;
        foreach(Layers layer in layers) {
            // Each layer sets its own bit: Player (10) and Enemy (16) give 1024 | 65536 = 66560.
            // Duplicates change nothing, and no arguments give 0.
            layerMask |= 1 << (int)layer;
        }
        return layerMask;
    }

    public enum ActionKeyMap
    {
        /// <summary>
        /// Each action is given the integer value of its InputManager key, so ActionToKey is a
        /// plain cast and the two enums must stay aligned.
        /// </summary>
        Jump=(int)InputManager.KeyType.LogicalJump,
        Sword=(int)InputManager.KeyType.LogicalSword,
        ShieldUp=(int)InputManager.KeyType.LogicalShieldUp,
        Slide=(int)InputManager.KeyType.LogicalSlide,
        Pause=(int)InputManager.KeyType.LogicalMenuPause,
        Menu_OK=(int)InputManager.KeyType.LogicalMenuLogin,
        Menu_Back=(int)InputManager.KeyType.LogicalMenuBack,
        LeftArrow=(int)InputManager.KeyType.LogicalMenuLeftHorz,
        RightArrow=(int)InputManager.KeyType.LogicalMenuRightHorz,
    }
    
    // this function returns an enum that corresponds to the input for a given
    // action taken by the user
    public static InputManager.KeyType ActionToKey(ActionKeyMap action)
    {
        return(InputManager.KeyType)action;
    }

    // Rivals
    public static readonly int AWARD_BEAT_LEVEL = 20;
    public static readonly int AWARD_NO_CHECKPOINTS = 50;
    public static readonly int AWARD_OBJECTIVE_COMPLETE = 75;
    public static readonly int AWARD_OBJECTIVE_AGAIN = 20;
    public static readonly int AWARD_S_RANK = 150;
    public static readonly int AWARD_S_RANK_AGAIN = 30;

}
