/*
 * Plays a sprite sheet by setting the material's main texture offset and scale to one grid cell
 * just before each render. It steps fps cells per second, starting from an optional random cell.
 */
using System;
using UnityEngine;

public class SpriteAnimator : MonoBehaviour {

	public float activationRadius = 25f;
	public MeshRenderer myTexture;
	public int colCount;
	public int rowCount;
	public bool randomStartFrame;
	
	private int rowNumber;
	private int colNumber;
	private int totalCells;
	public int fps;
	private int rand;
	private string textureName = "_MainTex";
	void Awake(){
		totalCells = colCount * rowCount;
		if (randomStartFrame) {
			rand = UnityEngine.Random.Range(0, totalCells);
		}
	}
	void OnWillRenderObject(){
		UpdateTextureOffset();
		
	}
	
	void UpdateTextureOffset(){
		// Cells count row by row from the top-left. For example, 4 columns, 2 rows, fps 10 and
		// rand 0 at time 0.55 give index 5, u 1 and v 1, so the offset is (0.25, 1 − 0.5 − 0.5 =
		// 0).
		int index = (int) (Time.time * fps) + rand;
        index = index % totalCells;
		
		float width = 1f/colCount;
		float height = 1f/rowCount;
		
		Vector2 uvSize = new Vector2(width, height);
		
		float u = index %  colCount;
		float v = index/colCount;
		
		float x = (u + colNumber) * uvSize.x;
		float y = 1f - uvSize.y -(v + rowNumber) * uvSize.y;
		
		
		Vector2 uvOffset = new Vector2(x, y);

		if(myTexture){
			myTexture.renderer.material.SetTextureOffset(textureName, uvOffset);
			myTexture.renderer.material.SetTextureScale(textureName, uvSize);
		}
	}
}
