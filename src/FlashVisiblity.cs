using UnityEngine;

public class FlashVisiblity : MonoBehaviour {
	public float visibleTime;

	private UISprite sprite;
	private float timer;
	private bool off;

	// Use this for initialization
	void Start () {
		sprite = gameObject.GetComponent<UISprite>();
	}
	
	// Update is called once per frame
	void Update () {
		// Toggles every visibleTime seconds, so the sprite is on and off for equal spans; timer
		// starts at 0 so the first frame hides it.
		if (timer < Time.time) {
			off = !off;

			if (!off) {
				sprite.enabled = true;
			} else {
				sprite.enabled = false;
			}
			timer = Time.time + visibleTime;
		}
	}
}
