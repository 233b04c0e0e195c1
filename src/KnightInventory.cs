using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The knight's abilities, wind-down and worn equipment (a component of the Player).
/// Abilities: all allowed, except those a TutorialController in the level teaches, which stay off
/// until that tutorial turns them on.
/// Wind-down: BeginLifeCountdown winds the knight's key fully and lets it run down over lifeTime
/// seconds; ActionSuccessful (or picking up a wind-up key) winds it fully up again, and when it
/// runs out the knight gets the TimeOver hit. It does not run down while WindDownEnabled is off or
/// after StopLifeCountdown.
/// Equipment: the equipped item's object (the itemObjects entry named as the item) is worn under
/// its attach point's transform; an item taken off is sent Shutdown, then destroyed.
/// </summary>
public class KnightInventory : MonoBehaviour {
	public float lifeTime = 10f;
	public GameObject[] itemObjects;
	/// <summary>
	/// Where each attach point's item is worn, indexed by AttachPoint cast to int.
	/// </summary>
	public Transform[] attachPoints;

	private bool jumpAllowed = true;
	private bool doubleJumpAllowed = true;
	private bool wallJumpAllowed = true;
	private bool slideAllowed = true;
	private bool shieldAllowed = true;
	private bool attackAllowed = true;

	private float life;
	private bool countingDown;
	private bool windDownEnabled = true;
	private bool collectedSecret;
	private Dictionary<ItemDatabase.AttachPoint, string> equipped = new Dictionary<ItemDatabase.AttachPoint, string>();
	private Dictionary<ItemDatabase.AttachPoint, GameObject> worn = new Dictionary<ItemDatabase.AttachPoint, GameObject>();

	public bool JumpAllowed {
		get { return jumpAllowed; }
		set { jumpAllowed = value; }
	}

	public bool DoubleJumpAllowed {
		get { return doubleJumpAllowed; }
		set { doubleJumpAllowed = value; }
	}

	public bool WallJumpAllowed {
		get { return wallJumpAllowed; }
		set { wallJumpAllowed = value; }
	}

	public bool SlideAllowed {
		get { return slideAllowed; }
		set { slideAllowed = value; }
	}

	public bool ShieldAllowed {
		get { return shieldAllowed; }
		set { shieldAllowed = value; }
	}

	public bool AttackAllowed {
		get { return attackAllowed; }
		set { attackAllowed = value; }
	}

	public bool WindDownEnabled {
		get { return windDownEnabled; }
		set { windDownEnabled = value; }
	}

	/// <summary>
	/// True once the level's secret (its hidden gear) has been picked up.
	/// </summary>
	public bool CollectedSecret {
		get { return collectedSecret; }
	}

	/// <summary>
	/// How much of the wind is left, from 1 (fully wound) to 0.
	/// </summary>
	public float LifeLeft {
		get { return lifeTime > 0f ? life / lifeTime : 0f; }
	}

	void Awake() {
		life = lifeTime;
	}

	void Start() {
		Object[] tutorials = FindObjectsOfType(typeof(TutorialController));
		for (int i = 0; i < tutorials.Length; i++) {
			switch (((TutorialController)tutorials[i]).popupTopic) {
			case TutorialController.Topic.Jump:
				jumpAllowed = false;
				break;
			case TutorialController.Topic.Sword:
				attackAllowed = false;
				break;
			case TutorialController.Topic.Slide:
				slideAllowed = false;
				break;
			case TutorialController.Topic.Shield:
				shieldAllowed = false;
				break;
			case TutorialController.Topic.DoubleJump:
				doubleJumpAllowed = false;
				break;
			case TutorialController.Topic.WallJump:
				wallJumpAllowed = false;
				break;
			}
		}
		if (tutorials.Length > 0) {
			Singleton<HUDManager>.Instance.AbilitiesChanged(this);
		}

		// Wear what the save says is equipped.
		foreach (KeyValuePair<string, bool> item in Singleton<InventoryManager>.Instance.GetOwnedItems()) {
			if (item.Value) {
				Equip(item.Key);
			}
		}
	}

	/// <summary>
	/// Starts a fully wound key running down (at the level's start and after a restart).
	/// </summary>
	public void BeginLifeCountdown() {
		life = lifeTime;
		countingDown = true;
	}

	public void StopLifeCountdown() {
		countingDown = false;
	}

	/// <summary>
	/// A successful action winds the key fully up again.
	/// </summary>
	public void ActionSuccessful() {
		life = lifeTime;
		Singleton<HUDManager>.Instance.WindUp(false);
	}

	/// <summary>
	/// Pickups the knight touched (sent by KnightMotion): a wind-up key winds it up, the gear is the
	/// level's secret.
	/// </summary>
	void ReceivedHit(HitRecord.HitType type) {
		if (type == HitRecord.HitType.WindUpKey) {
			life = lifeTime;
			Singleton<HUDManager>.Instance.WindUp(true);
		} else if (type == HitRecord.HitType.Gear) {
			collectedSecret = true;
		}
	}

	void Update() {
		if (!countingDown || !windDownEnabled) {
			return;
		}
		life -= Time.deltaTime;
		if (life <= 0f) {
			life = 0f;
			countingDown = false;
			SendMessage("Hit", new HitRecord(gameObject, HitRecord.HitType.TimeOver), SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Puts the item on its attach point, replacing what was there.
	/// </summary>
	public void Equip(string itemName) {
		ItemDatabase.ItemInfo item = Singleton<ItemDatabase>.Instance.Get(itemName);
		if (item == null || item.attachInfo == null || item.attachInfo.attachPoint == ItemDatabase.AttachPoint.None) {
			return;
		}
		TakeOff(item.attachInfo.attachPoint);
		equipped[item.attachInfo.attachPoint] = itemName;
		for (int i = 0; itemObjects != null && i < itemObjects.Length; i++) {
			if (itemObjects[i].name == itemName) {
				GameObject obj = Instantiate(itemObjects[i]) as GameObject;
				obj.transform.parent = attachPoints[(int)item.attachInfo.attachPoint];
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localRotation = Quaternion.identity;
				worn[item.attachInfo.attachPoint] = obj;
			}
		}
	}

	/// <summary>
	/// Takes the item off, if it is the one worn on its attach point.
	/// </summary>
	public void Unequip(string itemName) {
		ItemDatabase.ItemInfo item = Singleton<ItemDatabase>.Instance.Get(itemName);
		if (item == null || item.attachInfo == null) {
			return;
		}
		string current;
		if (equipped.TryGetValue(item.attachInfo.attachPoint, out current) && current == itemName) {
			TakeOff(item.attachInfo.attachPoint);
		}
	}

	/// <summary>
	/// Sends Shutdown to the object worn on the attach point and removes it.
	/// </summary>
	private void TakeOff(ItemDatabase.AttachPoint point) {
		GameObject obj;
		if (worn.TryGetValue(point, out obj)) {
			obj.BroadcastMessage("Shutdown", SendMessageOptions.DontRequireReceiver);
			Destroy(obj);
			worn.Remove(point);
		}
		equipped.Remove(point);
	}

	/// <summary>
	/// The item worn on the attach point, or null.
	/// </summary>
	public string GetEquipped(ItemDatabase.AttachPoint point) {
		string itemName;
		return equipped.TryGetValue(point, out itemName) ? itemName : null;
	}
}
