/*
 * Holds references to the four HUD button root objects, which are assigned in the inspector, and
 * exposes them through read-only properties. The fields themselves are also public.
 */
using UnityEngine;

public class HUDButtonParams : MonoBehaviour
{
    public GameObject jumpButtonRoot;
    public GameObject swordButtonRoot;
    public GameObject shieldButtonRoot;
    public GameObject downButtonRoot;

    public GameObject JumpButtonRoot
    {
        get { return jumpButtonRoot; }
    }

    public GameObject SwordButtonRoot
    {
        get { return swordButtonRoot; }
    }

    public GameObject ShieldButtonRoot
    {
        get { return shieldButtonRoot; }
    }
    
    public GameObject DownButtonRoot
    {
        get { return downButtonRoot; }
    }
}
