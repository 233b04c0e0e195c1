/*
 * Picks one looping clip per level and plays it through an AudioMixer component added in Awake.
 * LoadMusic records the clip chosen by GetMusicForLevel, and StartMusic plays it only while music
 * is enabled. EndMusic fades out only when the next level's clip differs. PlayVictory fades the
 * loop out at the slower level-end speed and plays one of the result sets. The enabled flag is
 * read from InventoryManager in Awake and again by ToggleMusic, which starts or stops music only
 * when that setting has changed.
 */
using UnityEngine;

public class MusicController : Singleton<MusicController>
{
    public float normalFadeSpeed = 0.5f;
    public float levelEndFadeSpeed = 0.2f;
    public AudioClip menuMusic;
    public AudioClip storeMusic;
    public AudioClip bowlingMusic;
    public AudioClip world1Music;
	public AudioClip world2Music;
	public AudioClip world2Music2;
    public AudioClip world3Music;
	public AudioClip world3Music2;
    public AudioClip world4Music;
	public AudioClip world4Music2;
	public AudioClip bossMusic;
	public AudioClip warpMusic;
    public AudioSet victoryMusicSet;
	public AudioSet failureMusicSet;
    public AudioSet bowlingVictorySet;
    public AudioSet sRankVictorySet;
	public AudioSet knightmareVictorySet;

    public bool musicEnabled;

    AudioMixer mixer;
    AudioClip currentlyPlaying;
	
    public enum MusicType
    {
        Menu,
        Store,
        World1,
        World2,
		World2Alt,
        World3,
		World3Alt,
        World4,
		World4Alt,
		Knightmare,
        Bowling,
		Warp
    };

    public enum VictoryType
    {
        Normal,
        SRank,
        Bowling,
		Knightmare,
		Failure
    };

	public void EndMusic(string upcomingLevelName)
	{
		// The clips are compared by reference, so consecutive levels sharing a clip keep playing
		// without a fade.
		if (this.GetMusicForLevel(upcomingLevelName) != currentlyPlaying)
		{
			mixer.FadeSpeed = this.normalFadeSpeed;
			mixer.Stop(AudioMixer.PlayMode.Fade);
		}
		
	}
	
    public void LoadMusic(string level)
    {
        AudioClip levelClip = this.GetMusicForLevel(level);
        // This only records the clip; nothing is heard until StartMusic.
        if (this.currentlyPlaying != levelClip)
        {
            this.currentlyPlaying = levelClip;
        }
    }
	
    // Use this for initialization
    void Awake()
    {
        this.mixer = this.gameObject.AddComponent<AudioMixer>();

        InventoryManager inventory = InventoryManager.Instance;
        this.musicEnabled = inventory.GetMusicOn();

        this.mixer.FadeSpeed = this.normalFadeSpeed;
    }
	
    private AudioClip GetMusicForLevel(string level)
    {
        // Gameplay levels with the Bowling objective get bowling music. Other gameplay and
        // cutscene levels use the MusicType from MasterOfUnlocking, and the Menu, Store and
        // Bowling types match no case, so they keep menuMusic. The store clip is chosen only for
        // levels that are neither gameplay nor cutscene.
        AudioClip levelClip = menuMusic;

        bool isScoreLevel = GameProgression.Instance.IsGameplayLevel(level);
        if (isScoreLevel || GameProgression.Instance.IsCutsceneLevel(level))
        {
            if (isScoreLevel && ObjectivesManager.Instance.SelectedObjective == ObjectivesManager.ObjectiveType.Bowling)
            {
                levelClip = this.bowlingMusic;
            }
            else
            {
                MusicType type = MasterOfUnlocking.Instance.GetMusic(level);
                switch (type)
                {
                    case MusicType.World1:
                        levelClip = this.world1Music;
                        break;
                    case MusicType.World2:
                        levelClip = this.world2Music;
                        break;
                    case MusicType.World2Alt:
                        levelClip = this.world2Music2;
                        break;
                    case MusicType.World3:
                        levelClip = this.world3Music;
                        break;
					case MusicType.World3Alt:
						levelClip = this.world3Music2;
						break;
					case MusicType.World4:
                        levelClip = this.world4Music;
						break;
					case MusicType.World4Alt:
                        levelClip = this.world4Music2;
						break;
					case MusicType.Knightmare:
                        levelClip = this.bossMusic;
                        break;
					case MusicType.Warp:
						levelClip = this.warpMusic;
						break;
                }
            }
        }
        else if (GameProgression.Instance.IsStore(level))
        {
            levelClip = this.storeMusic;
        }

        return levelClip;
    }

    public void StartMusic()
    {
        if (this.musicEnabled)
        {
            mixer.FadeSpeed = this.normalFadeSpeed;
            mixer.Resume();
            // The mixer is resumed first, so a pause left over from PauseMusic does not hold back
            // the new loop.
            mixer.PlayLooping(this.currentlyPlaying, AudioMixer.PlayMode.Immediate);
        }
    }

    public void StopMusic()
    {
        // The fade speed is not reset here; after PlayVictory, it is still levelEndFadeSpeed.
        mixer.Stop(AudioMixer.PlayMode.Fade);
    }

    public void PauseMusic()
    {
        mixer.Pause();
    }

    public void ResumeMusic()
    {
        if (this.musicEnabled)
        {
            mixer.Resume();
        }
    }

    public void PlayVictory(VictoryType victoryType)
    {
        mixer.FadeSpeed = this.levelEndFadeSpeed;
        mixer.Stop(AudioMixer.PlayMode.Fade);

        switch (victoryType)
        {
            case VictoryType.Normal:
                this.victoryMusicSet.Play();
                break;
            case VictoryType.SRank:
                this.sRankVictorySet.Play();
                break;
            case VictoryType.Bowling:
                this.bowlingVictorySet.Play();
                break;
			case VictoryType.Knightmare:
				this.knightmareVictorySet.Play();
				break;
			case VictoryType.Failure:
				this.failureMusicSet.Play();
				break;
				

        }
    }

    public void ToggleMusic()
    {
        InventoryManager inventory = InventoryManager.Instance;
        bool oldSetting = this.musicEnabled;

        // The previous flag is compared with the stored setting, so calling this when nothing has
        // changed does nothing.
        this.musicEnabled = inventory.GetMusicOn();

        if (this.musicEnabled && !oldSetting)
        {
            this.StartMusic();
        }
        else if (!this.musicEnabled && oldSetting)
        {
            this.StopMusic();
        }
    }
}
