using UnityEngine;

public class SlideButtonPresser : MonoBehaviour {
	public Collider buttonCollider;

	TouchInput.TouchRecord pressedTouch = null;

	/// <summary>
	/// Latches onto one touch that is on the button and sends OnPress true; OnPress false is
	/// sent when that touch is released or ends up off the collider.
	/// </summary>
	void Update()
	{
		if (pressedTouch == null)
		{
			var count = Singleton<TouchInput>.Instance.TouchCount();
			for (int i = 0; i < count; i++)
			{
				var t = Singleton<TouchInput>.Instance.GetTouch(i);
				// A fresh touch or a finger sliding onto the button presses it.
				if (TouchInput.TouchTriggered(t) || (TouchInput.TouchPressed(t) && t.phase == TouchPhase.Moved))
					if (Raycast(t).collider != null)
					{
						gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
						pressedTouch = t;
						break;
					}
			}
		}
		else if (TouchInput.TouchPressed(pressedTouch) && pressedTouch.phase == TouchPhase.Moved)
		{
			if (Raycast(pressedTouch).collider != buttonCollider)
			{
				gameObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				pressedTouch = null;
			}
		}
		else if (TouchInput.TouchReleased(pressedTouch))
		{
			gameObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			pressedTouch = null;
		}
	}

	/// <summary>
	/// Returns a default hit with a null collider when there is no button collider or the ray
	/// misses.
	/// </summary>
	RaycastHit Raycast(TouchInput.TouchRecord touch)
	{
		var hit = new RaycastHit();
		var ray = UICamera.currentCamera.ScreenPointToRay(touch.position);
		if (buttonCollider != null)
			buttonCollider.Raycast(ray, out hit, UICamera.currentCamera.farClipPlane - UICamera.currentCamera.nearClipPlane);
		return hit;
	}
}
