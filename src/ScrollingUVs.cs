/*
 * Animates the texture offset of one of the renderer's materials each frame, starting from a set
 * offset, advancing by a per-second rate and wrapping each axis once it passes ±1.
 */
using UnityEngine;

public class ScrollingUVs : MonoBehaviour
{
	public int materialIndex;
	public bool modifySharedMaterial = false;
	public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
    public Vector2 uvOffset = new Vector2(0,0);
	public string textureName = "_MainTex";
    private Vector2 currentOffset = Vector2.zero;
	
	void Start()
	{
        currentOffset = uvOffset;
   	}
 
 	void LateUpdate()
	{
		// The rate is per second, so at (1, 0) the x offset moves one full texture width each
		// second.
		currentOffset += (uvAnimationRate * Time.deltaTime);
        // The remainder keeps the dividend's sign, so 1.25 becomes 0.25 and -1.25 becomes -0.25;
        // exactly ±1 is left unwrapped.
        if (currentOffset.x > 1.0f)
        {
            currentOffset.x %= 1.0f;
        }
        else if (currentOffset.x < -1.0f)
        {
            currentOffset.x %= -1.0f;
        }
        if (currentOffset.y > 1.0f)
        {
            currentOffset.y %= 1.0f;
        }
        else if (currentOffset.y < -1.0f)
        {
            currentOffset.y %= -1.0f;
        }
        
        if (renderer.enabled)
        {
            Material material;
            // Changing the shared material affects every renderer that uses it.
            if (modifySharedMaterial)
            {
                material = renderer.sharedMaterials[materialIndex];
            }
            else
            {
    		    material = renderer.materials[materialIndex];
            }
            material.SetTextureOffset( textureName, currentOffset );
       }
	}
}
