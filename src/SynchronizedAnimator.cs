/*
 * When this object becomes visible, sets each playing child Animation's default clip time to
 * seconds since level load, keeping them in phase.
 */
using UnityEngine;

public class SynchronizedAnimator : MonoBehaviour {

    Animation[] anims;

	// Use this for initialization
	void Start () {
	    anims = GetComponentsInChildren<Animation>();
	}
	
	void OnBecameVisible () {
        for (int i=0; i<anims.Length; i++) {
            if (anims[i].isPlaying) {
                anims[i][anims[i].clip.name].time = Time.timeSinceLevelLoad;
            }
        } 
	}

}
