// Stand-in for the sprite-sheet manager (SpriteManager): quads drawn from one texture sheet, each
// following a client object and showing a pixel rectangle of the sheet. Nothing is drawn; each
// sprite keeps its corners and UVs.
using System.Collections.Generic;
using UnityEngine;

public class SpriteManager : MonoBehaviour {
	/// <summary>
	/// One quad on the sheet: width by height world units centred on clientTransform, showing the
	/// sheet's UV rectangle from lowerLeftUV, uvDimensions in size.
	/// </summary>
	public class Sprite {
		public Transform clientTransform;
		public float width;
		public float height;
		public Vector2 lowerLeftUV;
		public Vector2 uvDimensions;
		public bool billboarded;
		public bool hidden;
		// Corners in world space and their UVs, in the order lower-left, upper-left, upper-right,
		// lower-right; Transform() updates them.
		public Vector3[] vertices = new Vector3[4];
		public Vector2[] uvs = new Vector2[4];

		// Recomputes the corners from the client's transform and the UVs from lowerLeftUV.
		public void Transform() {
			float hx = width * 0.5f, hy = height * 0.5f;
			vertices[0] = clientTransform.TransformPoint(new Vector3(-hx, -hy, 0f));
			vertices[1] = clientTransform.TransformPoint(new Vector3(-hx, hy, 0f));
			vertices[2] = clientTransform.TransformPoint(new Vector3(hx, hy, 0f));
			vertices[3] = clientTransform.TransformPoint(new Vector3(hx, -hy, 0f));
			uvs[0] = lowerLeftUV;
			uvs[1] = new Vector2(lowerLeftUV.x, lowerLeftUV.y + uvDimensions.y);
			uvs[2] = lowerLeftUV + uvDimensions;
			uvs[3] = new Vector2(lowerLeftUV.x + uvDimensions.x, lowerLeftUV.y);
		}
	}

	// The sheet; its main texture's size turns pixels into UVs.
	public Material material;
	public List<Sprite> sprites = new List<Sprite>();

	/// <summary>
	/// Adds a sprite following client, width by height in world units, showing the sheet's pixels
	/// from (leftPixelX, bottomPixelY) (y counted from the top), pixelWidth by pixelHeight.
	/// </summary>
	public Sprite AddSprite(GameObject client, float width, float height, int leftPixelX, int bottomPixelY, int pixelWidth, int pixelHeight, bool billboarded) {
		Sprite sprite = new Sprite();
		sprite.clientTransform = client.transform;
		sprite.width = width;
		sprite.height = height;
		sprite.billboarded = billboarded;
		sprite.lowerLeftUV = PixelCoordToUVCoord(leftPixelX, bottomPixelY);
		sprite.uvDimensions = PixelSpaceToUVSpace(pixelWidth, pixelHeight);
		sprite.Transform();
		sprites.Add(sprite);
		return sprite;
	}

	public void HideSprite(Sprite sprite) {
		sprite.hidden = true;
	}

	// A pixel position on the sheet (y from the top) as a UV (v from the bottom).
	public Vector2 PixelCoordToUVCoord(int x, int y) {
		Texture sheet = material.mainTexture;
		return new Vector2((float)x / sheet.width, 1f - (float)y / sheet.height);
	}

	// A size in pixels as a size in UVs.
	public Vector2 PixelSpaceToUVSpace(int width, int height) {
		Texture sheet = material.mainTexture;
		return new Vector2((float)width / sheet.width, (float)height / sheet.height);
	}
}
