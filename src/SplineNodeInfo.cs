/*
 * Per-node spline settings: a speed multiplier defaulting to 1 and a flag for inheriting rotation.
 */
using UnityEngine;

public class SplineNodeInfo : SelriRixBehavior
{
	public float SpeedMultiplier
	{
		get
		{
			return m_speedMultiplier;
		}
	}

	public bool InheritRotation
	{
		get
		{
			return m_inheritRotationFromPreviousNode;
		}
	}

	public bool m_inheritRotationFromPreviousNode;

	public float m_speedMultiplier = 1;
}
