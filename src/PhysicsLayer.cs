/// <summary>
/// Physics layer numbers (not masks), compared against GameObject.layer.
/// </summary>
public enum PhysicsLayer {
	// The knight's sword volume sits on the weapon layer.
	SWORDS = (int)Constants.Layers.Weapon
}
