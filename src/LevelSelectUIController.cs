/*
 * Holds the per-world UI roots that level buttons are parented under, plus a serializable group of
 * lock-screen display objects.
 */
using System;
using UnityEngine;

public class LevelSelectUIController : Singleton<LevelSelectUIController>
{
	[Serializable]
	public class LockObject
	{
		public GameObject parentObject;
		
		public UILabel countdownTimerLabel;
		
		public GameObject[] saleOfferObjects;
		public GameObject[] timeExpiredObjects;
	}
	
	public GameObject[] worldUIRoots;

    public GameObject GetWorldUIRoot(int index)
    {
        return worldUIRoots[index];
    }
}
