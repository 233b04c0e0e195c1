/*
 * Subclass of PlatformTools that adds or overrides no members.
 */
using UnityEngine;

public class iOSPlatformTools : PlatformTools
{
}
