/*
 * Drives a wind-up gauge: UpdateWindUpGear turns a remaining fraction into a bar colour and target
 * width, and Update eases the sprite's width toward that target each frame. WindUp either holds
 * the bar still for a delay (key wind-up) or turns the glow particles on for a set time. While the
 * bar is growing, Update also plays the key animation backwards. Start must run first, because it
 * captures the bar's full width and the particle emission rate. SetDeathMode stops the gear and
 * fills the bar with the death colour.
 */
using UnityEngine;

public class GearParams : MonoBehaviour
{
    /// <summary>
    /// Gear Parameters
    /// </summary>
    public UISprite barSprite;
    public Color redColor;
    public Color yellowColor;
    public Color greenColor;
    public Color deathColor;
    public float windDownBarSpeed;
    public float windUpBarSpeed;
    public Animation keyAnimation;
    public float windUpAnimationSpeedMultiplier;
    public GameObject fakeKeySprite;
    public ParticleSystem glowParticles;    
    public float windUpKeyDelay;
    public float glowParticlesDuration;

    private float maxWidth;
    private int clampedMaxWidth;
    private float targetWidth;
    private float currentWidth;
    private float glowParticlesEmissionRate;
    private float keyDelay;
    private float glowDelay;
    
    bool turnedOn = true;

	// ----------
	// Properties
	// ----------

    public Vector3 KeyPosition
    {
        get { return keyAnimation.transform.position; }
    }

    public void WindUp(bool viaKey)
    {
        if(viaKey)
            keyDelay = windUpKeyDelay;
        else
        {
            // Restores the emission rate that Start saved; Update sets it back to zero once
            // glowDelay runs out.
            glowParticles.emissionRate = glowParticlesEmissionRate;
            glowDelay = glowParticlesDuration;
        }
        
    }

    public void UpdateWindUpGear(float left)
    {
        if(turnedOn == true)
        {
            // Thresholds on the fraction, for example 0.2 gives red, 0.3 gives yellow and 0.6
            // gives green.
            if(left < 0.25f)
                barSprite.color = redColor;
            else if(left < 0.5f)
                barSprite.color = yellowColor;
            else
                barSprite.color = greenColor;
            // maxWidth is 10% larger than the drawn width, so a fraction near 1 still clamps to a
            // full bar. For example, 200 × 1.1 = 220, and the bar only starts to shrink below
            // about 200/220 ≈ 0.91.
            targetWidth = maxWidth * left;
        }
    }

    public void SetDeathMode()
    {
        StopGear();
        this.barSprite.color = this.deathColor;
        // Setting the sprite, target and current widths to the same value leaves Update with no
        // difference to ease, so the bar stays full.
        this.barSprite.width = clampedMaxWidth;
        targetWidth = clampedMaxWidth;
        currentWidth = clampedMaxWidth;
    }

    public void StopGear()
    {
        keyAnimation.Stop();
        turnedOn = false;
    }

    public void StartGear()
    {
        keyAnimation.Play();
        turnedOn = true;
    }

    public void SwitchTo2D()
    {
        keyAnimation.gameObject.active = false;
        fakeKeySprite.active = true;
    }

    public void SwitchTo3D()
    {
        keyAnimation.gameObject.active = true;
        fakeKeySprite.active = false;
        keyAnimation.Play();
    }

    private void Start()
    {
        // Saves the emission rate configured in the inspector and then silences the particles
        // until WindUp(false) turns them on.
        glowParticlesEmissionRate = glowParticles.emissionRate;
        glowParticles.emissionRate = 0;

        clampedMaxWidth = barSprite.width;
        maxWidth = clampedMaxWidth * 1.1f;
        barSprite.color = greenColor;
        targetWidth = maxWidth;
        currentWidth = maxWidth;

        // While a load is in progress, the static key sprite is shown instead of the animated key.
        if(Singleton<GameProgression>.Instance.LoadInProgress())
            SwitchTo2D();
        else
            SwitchTo3D();
    }

    private void Update()
    {
        if(keyDelay > 0)
            keyDelay -= Time.deltaTime;
        if(glowDelay > 0)
        {
            glowDelay -= Time.deltaTime;
            if(glowDelay <= 0)
                glowParticles.emissionRate = 0;
        }   

        // Bar motion pauses while a key delay is counting down.
        if(keyDelay <= 0 && (int)targetWidth != barSprite.width)
        {
            float diff = targetWidth - currentWidth;
            float speed = diff < 0 ? windDownBarSpeed : windUpBarSpeed;
            float amt = speed * Time.deltaTime;

            // Each step moves a share of the remaining gap, which gives an ease-out. For example,
            // a gap of 20 with speed 5 and deltaTime 0.02 gives amt 0.1, so the bar moves 2. When
            // the gap is tiny, the width snaps to the target.
            if(Mathf.Abs(diff) < 0.01f)
                this.currentWidth = targetWidth;
            else
                this.currentWidth += diff * amt;
            this.barSprite.width = (int)Mathf.Clamp(currentWidth, 0, clampedMaxWidth);
        }
        
        // Animation modifications
        if((int)Mathf.Min(targetWidth, clampedMaxWidth) > barSprite.width)
        {
            // While the clamped target is wider than the drawn bar, the key spins backwards
            // faster. Otherwise it plays forward at normal speed.
            keyAnimation[keyAnimation.clip.name].speed = (-1) * windUpAnimationSpeedMultiplier;
        }
        else
        {
            keyAnimation[keyAnimation.clip.name].speed = 1;
        }   
    }
}
