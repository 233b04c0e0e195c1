/*
 * Carries one hit from its source to its receivers: the sending object, a hit category, and the
 * collider and collision involved. Both start null and are set by the sender only while a hit is
 * being delivered.
 */
using UnityEngine;

public class HitRecord
{
	
	public enum HitType {
		Default,
		Coin,
		WindUpKey,
		Gear,
		ShieldBlockable,
		DisconnectCamera,
		KillInstantly,
		TimeOver,
		Enemy,
		Pit,
		Water,
		ShieldBlockableFire,
		TimeDepleted,
		Bouncy,
		Shrink,
		Breakable,
		Fairy,
		Rain,
		Bowling,
		ShieldBlockableArrow,
		DeathCoin,
		PitKeepFalling,
		Lava,
	};
	
	public HitRecord (GameObject otherObject, HitType hitType) 
	{
		collider = null;
		collision = null;
		other = otherObject;
		type = hitType;
	}
	
	public Collider Collider { 
		get { return collider; }
		set { collider = value; }
	}
	
	public Collision Collision { 
		get { return collision; } 
		set { collision = value; }
	}
	
	public GameObject Other {
		get { return other; }
	}
	
	public HitType Type {
		get { return type; } 
		set { type = value; } 
	}
	
	GameObject other;
	
	HitType type;

	Collider collider;

	Collision collision;
};
