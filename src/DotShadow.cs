/*
 * Places a blob shadow under the caster each frame by raycasting along gravity, up to
 * maxShadowHeight, against the player-solid and raycast-only layers. The shadow shows only on
 * surfaces facing roughly against gravity, and it shrinks and fades linearly with height.
 */
using UnityEngine;

public class DotShadow : MonoBehaviour {
	
	public Transform caster;

	public Renderer shadowRenderer;

	public float maxShadowHeight;
	
	private Vector3 workspace;
	private Vector3 initialScale;

	void Start () 
	{
		initialScale = transform.localScale;
	}
	
	void LateUpdate () 
	{
		int castingLayers = Constants.MakeLayerMask(Constants.Layers.SolidToPlayer, 
		                                    		Constants.Layers.SolidToPlayerTriggerTouch,
													Constants.Layers.RaycastOnly);

		Vector3 gravityVector = Physics.gravity;
		
		RaycastHit hitInfo;

		if (Physics.Raycast(caster.position, gravityVector, out hitInfo, maxShadowHeight, castingLayers))
		{
			// A dot product below -0.9 keeps the surface normal within about 26 degrees of
			// straight against gravity.
			if (Vector3.Dot(gravityVector.normalized,hitInfo.normal) < -.9f)
			{
				// Example: with the caster 2 units above the hit and maxShadowHeight 4, this gives
				// 0.5 for both scale and opacity; at the full height it falls to 0.
				float hitDelta = 1 - (caster.position.y - hitInfo.point.y)/maxShadowHeight;
		
				workspace = hitInfo.point;
				workspace.y += .005f;
				transform.position = workspace;
				
				transform.localScale = initialScale * hitDelta;
				shadowRenderer.enabled = true;
				shadowRenderer.material.SetFloat("_Opacity", hitDelta); 
			}
			else
			{
				shadowRenderer.enabled = false;
			}
		}
		else
		{
			shadowRenderer.enabled = false;
		}

	}
	
	
}
