/*
 * Plays interface sound effects through one shared instance, each method tied to one assigned
 * AudioSet. Most methods call the set's own Play, while counting and payout take the next clip
 * from their set and hand it to AudioManager's one-shot playback.
 */
using UnityEngine;

public class UISoundPlayer : Singleton<UISoundPlayer>
{
    public AudioSet confirmSFX;
    public AudioSet cancelSFX;
    public AudioSet pauseSFX;
    public AudioSet unpauseSFX;
    public AudioSet stampSFX;
    public AudioSet buzzerSFX;
    public AudioSet countingSFX;
    public AudioSet payoutSFX;

    public void PlayConfirm()
    {
        confirmSFX.Play();
    }

    public void PlayCancel()
    {
        cancelSFX.Play();
    }

    public void PlayPause()
    {
        pauseSFX.Play();
    }

    public void PlayUnpause()
    {
        unpauseSFX.Play();
    }

    public void PlayBuzzer()
    {
        buzzerSFX.Play();
    }

    public void PlayStamp()
    {
        stampSFX.Play();
    }

    public void PlayCounting()
    {
        // Checked first, so when sound is off no clip is taken from the set and nothing is played.
        if (InventoryManager.Instance.GetSoundOn())
        {
            AudioManager.Instance.PlayOneShot(countingSFX.GetNext(), false);
        }
    }

    public void PlayPayout()
    {
        if (InventoryManager.Instance.GetSoundOn())
        {
            AudioManager.Instance.PlayOneShot(payoutSFX.GetNext(), false);
        }
    }
}
