using UnityEngine;

//
// Animates the social media icon sprites
//

public class SocialMediaSprites : MonoBehaviour
{
	public SpriteManager spriteMan;
	public SpriteDefinition[] sprites;
	public bool randomizeStartFrame = true;

	void Start()
	{
		// On TV the icons are removed together with this component, so Update never runs there.
		if(PlatformTools.Instance.IsTV())
		{
			for(int i = 0; i < sprites.Length; ++i)
			{
				Destroy(sprites[i].Position.gameObject);
			}
			Destroy(this);
			return;
		}
        CreateSprites();
        // Only the Google Plus Games icon is shown at start; the cast relies on the sprites array
        // following the Sprites enum order.
        sprites[(int)Sprites.GooglePlusGames].Show();
	}

	void CreateSprites()
	{
		for(int i = 0; i < sprites.Length; ++i)
		{
            sprites[i].Create(spriteMan);
            if (randomizeStartFrame)
            {
                // Picks a start frame from 0 to FrameCount-2; the last frame is never chosen, and
                // a one-frame animation always starts at 0.
                sprites[i].SetFrame((int)(UnityEngine.Random.value * (sprites[i].FrameCount - 1)), spriteMan);
            }
		}
	}

    /// <summary>
    /// Order must match the Inspector order of the sprites array.
    /// </summary>
    enum Sprites
    {
        Twitter,
        Facebook,
        GooglePlus,
        GooglePlusGames
    }


    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < sprites.Length; ++i)
        {
            sprites[i].FrameAdvance(spriteMan);
            //don't call transform if the sprite isn't visible.
            //sprite.Transform() will trigger re-transform the mesh, 
            //and allocate new Vector2[] for uv,
            //Color[] for colors and Vector3[] for verts every frame even if 
            // they don't change
            if (sprites[i].Visible)
            {
                sprites[i].InternalSprite.Transform();
            }
        }
    }
}
