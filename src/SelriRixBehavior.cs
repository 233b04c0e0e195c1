using UnityEngine;

/// <summary>
/// The game's common base for its own behaviours. It adds nothing to MonoBehaviour; subclasses
/// derive from it so they can be told apart from engine and toolkit components.
/// </summary>
public class SelriRixBehavior : MonoBehaviour {
}
