/*
 * Answers every Hit by telling the sender's hierarchy that the hit was not taken.
 */
using UnityEngine;

public class HitTagBack : MonoBehaviour
{

	public void Hit(HitRecord record) {
		record.Other.SendMessageUpwards ("HitComplete", false, SendMessageOptions.DontRequireReceiver);
	}

}
