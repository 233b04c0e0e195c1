/*
 * Each frame it casts a ray from the object, looks up the lightmap texel at the hit, and fades
 * every target renderer's colour toward it. fadeTime is -1 when idle and counts up from 0 while a
 * fade runs.
 */
using UnityEngine;

public class LightmapTint : MonoBehaviour {
	/******************************************************************************
  * Attributes
  ******************************************************************************/
	public Renderer[] targetRenderers;
	public string materialParamName = "_Color";
	public Vector3 rayDirection = new Vector3(0, -1, 0);
	public float rayMaxDistance = 3.0f;
	public LayerMask mask = -1;
	public float intensityMultip = 1.0f;
	
	public float fadeDuration = 1.0f;
	/// <summary>
	/// Negative means no fade is running, so renderers are left untouched.
	/// </summary>
	private float fadeTime = -1.0f;
	private Color startTint;
	private Color currentTint;
	private Color targetTint;
	
	/******************************************************************************
  * Setup
  ******************************************************************************/
	void Start() {
		startTint = Color.white;
		currentTint = Color.white;
		targetTint = Color.white;
	}
	
	/******************************************************************************
  * Trace to find diffuse color at this position in the lightmap
  ******************************************************************************/
	void Update() {
		RaycastHit hit;
		if (Physics.Raycast(transform.position, rayDirection, out hit, rayMaxDistance, mask.value)) {
			MeshCollider mesh = hit.collider as MeshCollider;
			Renderer renderer = hit.collider.renderer;
			if (renderer != null && mesh != null) {
				if (renderer.lightmapIndex < 250) {
					LightmapData lightMap = LightmapSettings.lightmaps[renderer.lightmapIndex];
					Texture2D diffuse = lightMap.lightmapFar;
					Vector2 coord = hit.lightmapCoord;
					// lightmapCoord runs from 0 to 1, so it is scaled to pixels. For example,
					// (0.5, 0.25) on a 1024×512 map reads pixel (512, 128).
					coord.x *= diffuse.width;
					coord.y *= diffuse.height;
					
					// Fade in tint over time; a fade restarts only when the tint under the ray changes
					Color tint = diffuse.GetPixel((int)coord.x, (int)coord.y);
					if (tint != targetTint) {
						// Starting from the current tint lets a change in mid-fade continue
						// smoothly instead of jumping back.
						startTint = currentTint;
						targetTint = tint;
						fadeTime = 0;
					}
				}
			}
		}
			
		// With fadeDuration 1, the tint is a quarter of the way to the target after 0.25 seconds
		// and snaps to it once past 1.
		if (fadeTime >= 0) {
			fadeTime += Time.deltaTime;
			if (fadeTime > fadeDuration) {
				currentTint = targetTint;
				fadeTime = -1;
			} else {
				currentTint = Color.Lerp(startTint, targetTint, fadeTime/fadeDuration);
			}
		
			foreach(Renderer renderer in targetRenderers) {
				// Renderer.material gives each renderer its own material instance, so the colour
				// change stays on these renderers.
				renderer.material.SetColor(materialParamName, currentTint);
			}
		}
	}
}
