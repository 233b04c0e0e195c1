using UnityEngine;

/// <summary>
/// Base for behaviours whose state is kept at a checkpoint. CheckpointAware calls SaveState on
/// every one below it when a checkpoint is set, and RestoreState when the level goes back to it.
/// </summary>
public abstract class CheckpointBehavior : SelriRixBehavior {
	public virtual void SaveState() {
	}

	public virtual void RestoreState() {
	}
}
