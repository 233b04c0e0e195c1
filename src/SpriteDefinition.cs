/*
 * Describes one animated sprite in a SpriteManager atlas: its scene object, its size, and frames
 * given as pixel rectangles with durations. Create must run first: it registers the sprite with
 * the manager and totals the frame durations. After that, FrameAdvance steps frames by time
 * according to the play mode, and SetFrame points the sprite's UVs at a frame and schedules the
 * next change. GetFrameFromTime maps an elapsed time to a frame index. Hide and Show toggle both
 * the manager's hidden flag and the scene object.
 */
using UnityEngine;

[System.Serializable]
public class SpriteDefinition
{
    public enum PlayMode { Once, Clamp, Loop, Manual };

    [System.Serializable]
    public class AnimationFrame
    {
        public int left;
        public int top;
        public int width;
        public int height;
        public float duration;

        public Vector2 lowerLeftUV(SpriteManager spriteMan)
        {
            // top + height is the frame's bottom edge in pixel rows, which matches the lower-left
            // UV corner.
            return spriteMan.PixelCoordToUVCoord(left, top + height);
        }
    }
    [System.Serializable] 
    public class SpriteAnimation
    {
        public AnimationFrame[] frames;
        public PlayMode playMode = PlayMode.Clamp;
    }
    public string name;
    public GameObject position;
    public float width;
    public float height;
    public SpriteAnimation animation;

    /// <summary>
    /// Starting at -1 lets the first FrameAdvance, once Time.time passes zero, move to frame 0.
    /// </summary>
    int currentFrame = -1;
    float nextFrameTime;

    float duration;

    private SpriteManager.Sprite sprite;

    public int CurrentFrame
    {
        get { return currentFrame; }
    }
    
    public Transform ClientTransform
    {
        get { return sprite.clientTransform; }
    }

    public SpriteManager.Sprite InternalSprite
    {
        get { return sprite; }
    }
    
    public GameObject Position
    {
        get { return position; }
    }

    public bool Visible
    {
        get { return !sprite.hidden; }
    }

    public int FrameCount
    {
        get
        {
            return animation.frames.Length;
        }
    }

    public bool FrameAdvance(SpriteManager spriteMan)
    {
        bool advancedFrame = false;
        // Manual frames change only through SetFrame. A nextFrameTime of -1 marks a finished Once
        // animation and stops further steps.
        if (animation.playMode != PlayMode.Manual && nextFrameTime > -1 && Time.time > nextFrameTime)
        {
            // Past the last frame, Loop wraps to 0 and Once hides the sprite. Clamp stays on the
            // last frame: it keeps passing the time check but never changes frame.
            if (currentFrame + 1 >= animation.frames.Length &&
                animation.playMode == PlayMode.Loop)
            {
                currentFrame = 0;
                advancedFrame = true;
            }
            else if (currentFrame + 1 < animation.frames.Length)
            {
                ++currentFrame;
                advancedFrame = true;
            }
            else if (animation.playMode == PlayMode.Once)
            {
                //end of animation hide
                spriteMan.HideSprite(sprite);
                nextFrameTime = -1;
            }
        }

        if (advancedFrame)
        {
            SetFrame(currentFrame, spriteMan);
        }

        return advancedFrame;
    }

    public void Create(SpriteManager spriteMan)
    {
        // The sprite is created from frame 0's rectangle, with the same bottom-edge coordinate
        // that lowerLeftUV uses.
        sprite = spriteMan.AddSprite(
            position,
            width, height,
            animation.frames[0].left,
            animation.frames[0].top + animation.frames[0].height,
            animation.frames[0].width,
            animation.frames[0].height, false);

        // The total duration is used only by GetFrameFromTime; before Create it is 0.
        duration = 0;
        for (int i = 0; i < animation.frames.Length; ++i)
        {
            duration += animation.frames[i].duration;
        }
    }

    public void SetFrame(int frame, SpriteManager spriteMan)
    {
        currentFrame = frame;
        sprite.lowerLeftUV =
            animation.frames[currentFrame].lowerLeftUV(spriteMan);
        nextFrameTime = Time.time + animation.frames[currentFrame].duration;
    }

    public int GetFrameFromTime(float time)
    {
        float settedTime = time;
        int returnFrame = -1;
        // With frames of 0.1, 0.2 and 0.3 (total 0.6), Loop at time 0.75 wraps to 0.15 and picks
        // frame 1, since 0.1 + 0.2 > 0.15. Other modes give the last frame, 2, and a negative time
        // gives 0.
        if (time >= duration)
        {
            if (animation.playMode == PlayMode.Loop)
            {
                // With a zero total duration the remainder is NaN and no frame is found below.
                settedTime = time % duration;
            }
            else
            {
                returnFrame = animation.frames.Length - 1;
            }
        }
        else if (time < 0)
        {
            returnFrame = 0;
        }

        if (returnFrame == -1)
        {
            float totalTime = 0;
            for (int i = 0; i < animation.frames.Length; ++i)
            {
                if (totalTime + animation.frames[i].duration > settedTime)
                {
                    returnFrame = i;
                    break;
                }
                totalTime += animation.frames[i].duration;
            }
        }

        // Stays -1 if no frame's cumulative duration exceeds the time.
        return returnFrame;
    }
    
    public void Hide()
    {
        // Visible reads only the hidden flag, not whether the object is active.
        sprite.hidden = true;
        position.SetActive(false);
    }

    public void Show()
    {
        sprite.hidden = false;
        position.SetActive(true);
    }
}
