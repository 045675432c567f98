using UnityEngine;

// The player's facade: the AdvancedPlayer object with its UFPS event handler, controller and camera,
// level loading, teleporting, and the player's sounds. The sounds play on AudioSources held by child
// objects of the player (found by name, or created), so they follow the player from level to level and
// every AppManager of the same player shares them.
public class AppManager
{
	// PLAYER
	public GameObject Player;
	public vp_FPPlayerEventHandler PlayerEventHandler;
	public vp_FPController Controller;
	public vp_FPCamera Camera;
	public GameObject PlayerCamera;

	// SOUNDS
	public AudioSource PlayerMusic;
	public AudioSource PlayerRunBG;
	public AudioSource PlayerCatchBreathBG;
	public AudioSource PlayerBreathBG;
	private AudioSource mPlayerSound;

	public AppManager(GameObject aPlayer)
	{
		Player 				= aPlayer;
		PlayerEventHandler 	= aPlayer.GetComponent<vp_FPPlayerEventHandler>();
		Controller 			= aPlayer.GetComponent<vp_FPController>();
		Camera 				= aPlayer.GetComponentInChildren<vp_FPCamera>();
		PlayerCamera 		= Camera.gameObject;

		PlayerMusic 		= getAudioSource("PlayerMusic");
		mPlayerSound 		= getAudioSource("PlayerSound");
		PlayerRunBG 		= getAudioSource("PlayerRunBG");
		PlayerCatchBreathBG = getAudioSource("PlayerCatchBreathBG");
		PlayerBreathBG 		= getAudioSource("PlayerBreathBG");
	}

	// The AudioSource of the player's child of that name, made the first time
	private AudioSource getAudioSource(string aName)
	{
		Transform vChild = Player.transform.Find(aName);
		if (vChild != null)
		{
			return vChild.GetComponent<AudioSource>();
		}

		GameObject vObject = new GameObject(aName);
		vObject.transform.SetParent(Player.transform, false);
		AudioSource vSource = vObject.AddComponent<AudioSource>();
		vSource.playOnAwake = false;
		return vSource;
	}

	#region "Level"
	// Loads the level (at the end of the frame) and starts its music
	public void loadLevel(string aLevelName)
	{
		GameManager.debugLog("AppManager.loadLevel(): " + aLevelName);
		Application.LoadLevel(aLevelName);

		AudioClip vMusic = getLevelMusic(aLevelName);
		if (vMusic != null)
		{
			playMusic(vMusic, true);
		}
	}

	// The looping track of each level, as MyUISoundForm restarts it; the other levels have none.
	private AudioClip getLevelMusic(string aLevelName)
	{
		switch (aLevelName)
		{
		case "mainui":
			return GameManager.Manager.MainMusic;
		case "shipyard":
			return GameManager.Manager.ShipYardBGMusic;
		case "thecube":
			return GameManager.Manager.CubeBGMusic;
		case "japanese_village":
			return GameManager.Manager.JapeneseBGMusic;
		case "construction":
			return GameManager.Manager.ConstructionBGMusic;
		case "helipad":
			return GameManager.Manager.HeliportBGMusic;
		case "ww2":
		case "ww2_night":
			return GameManager.Manager.WarBGMusic;
		default:
			return null;
		}
	}

	// Puts the player at aPosition, looking at aRotation (x pitch, y yaw, in degrees), at rest
	public void Teleport(Vector3 aPosition, Vector2 aRotation)
	{
		PlayerEventHandler.Stop.Send();
		Player.transform.position = aPosition;
		Camera.SetRotation(aRotation, true, true);
	}

	// A dead player doesn't move until UnFreezePlayer
	public void FreezePlayer()
	{
		PlayerEventHandler.Stop.Send();
		Controller.enabled = false;
	}

	public void UnFreezePlayer()
	{
		Controller.enabled = true;
	}
	#endregion

	#region "Music"
	// Plays only while the music is enabled in the settings
	public void playMusic(AudioClip aClip, bool aLoop)
	{
		PlayerMusic.clip 	= aClip;
		PlayerMusic.loop 	= aLoop;
		PlayerMusic.volume 	= 1f;
		if (GameManager.Manager.mConfig.mMusicEnabled)
		{
			PlayerMusic.Play();
		}
	}

	public void stopMusic()
	{
		PlayerMusic.Stop();
	}
	#endregion

	#region "Sound effects"
	// Plays only while the sound effects are enabled; a looping sound holds the source until stopSound
	public void playSound(AudioClip aClip, bool aLoop)
	{
		if (!GameManager.Manager.mConfig.mSFXSoundEnabled)
		{
			return;
		}

		mPlayerSound.pitch = Time.timeScale;
		if (aLoop)
		{
			mPlayerSound.clip = aClip;
			mPlayerSound.loop = true;
			mPlayerSound.Play();
		}
		else
		{
			mPlayerSound.PlayOneShot(aClip);
		}
	}

	public void stopSound()
	{
		mPlayerSound.Stop();
	}
	#endregion

	#region "Background sounds"
	// The running loop; with Fade.In it starts silent for MyConfig.fadeAudio to raise
	public void playBGRunSound(AudioClip aClip, MyConfig.Fade aFade)
	{
		playBGSound(PlayerRunBG, aClip, true, aFade);
	}

	// The breath caught after a run, played once
	public void playBGCatchBreathSound(AudioClip aClip, MyConfig.Fade aFade)
	{
		playBGSound(PlayerCatchBreathBG, aClip, false, aFade);
	}

	private void playBGSound(AudioSource aSource, AudioClip aClip, bool aLoop, MyConfig.Fade aFade)
	{
		aSource.clip 	= aClip;
		aSource.loop 	= aLoop;
		aSource.volume 	= (aFade == MyConfig.Fade.In) ? 0f : 1f;
		aSource.pitch 	= Time.timeScale;
		if (GameManager.Manager.mConfig.mSFXSoundEnabled)
		{
			aSource.Play();
		}
	}

	// Follows the time scale (slow motion) and, inside a level, keeps the breathing loop going
	public void refreshBGSound()
	{
		mPlayerSound.pitch 			= Time.timeScale;
		PlayerRunBG.pitch 			= Time.timeScale;
		PlayerCatchBreathBG.pitch 	= Time.timeScale;
		PlayerBreathBG.pitch 		= Time.timeScale;

		if (Application.loadedLevel >= (int)GameManager.BuildScenes.FPS_TDM_SMALL && GameManager.Manager.mConfig.mSFXSoundEnabled)
		{
			if (PlayerBreathBG.clip == null)
			{
				PlayerBreathBG.clip = GameManager.Manager.BreathingSound;
			}
			PlayerBreathBG.loop = true;
			if (!PlayerBreathBG.isPlaying)
			{
				PlayerBreathBG.Play();
			}
		}
	}

	// Silences the background sounds; their clips are dropped so that they start afresh
	public void stopBGSound()
	{
		PlayerRunBG.Stop();
		PlayerRunBG.clip = null;
		PlayerCatchBreathBG.Stop();
		PlayerCatchBreathBG.clip = null;
		PlayerBreathBG.Stop();
		PlayerBreathBG.clip = null;
	}
	#endregion
}
