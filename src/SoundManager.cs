/*
 * Plays the game's sound effects and music from one MonoBehaviour, which other code reaches
 * through a lazy static lookup. Awake adds a fixed pool of AudioSource components to this
 * GameObject and loads each effect clip from Resources. The Play overloads check the mute and sfx
 * flags, then hand off to PlaySfx, which uses an idle pooled source or takes over a busy one.
 * Music sources are indexed by ZMusic value. PlayMusic, both CrossfadeMusic paths and the
 * CrossfadeMusicCor coroutine share currentPlayedMusicIndex, where -1 means silence, to carry the
 * playback position from the old track to the new one. Toggling sfx also stops or resumes scene
 * audio sources registered from outside.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// Sound values are cast to int and used as indexes into sounds and sfxClips, so this order
	/// must match the sounds array set in the inspector.
	/// </summary>
	public enum Sound
	{
        // SFX
        teleportSound,
    	crash,
    	coin,
    	jump,
    	buttonDown,
    	hiscoreSound,
    	crown,
    	notification,
    	levelUp,
    	openChest,
    	missionCollect,
    	diamondCollect,
    	diamondCounter,
    	switchShopState,
        shopUnlock,
        spendCoins
    }

    public enum ZMusic
    {
        menu
    }

    private static SoundManager instance;

	public bool EDITOR_MUTE = false;
	
	[System.Serializable]
	public class SoundParameter
    {
		public string fileName = string.Empty;
		public float volume = 1.0f;
		public bool loop = false;
		public bool pauseOnGamePause = true;
	}

	/// <summary>
	/// Returns the cached instance, or searches the scene on first use; it yields null when no
	/// SoundManager exists, so callers must check the result.
	/// </summary>
	public static SoundManager Instance {
		get 
        {
			if (instance == null) 
            {
				instance = FindObjectOfType (typeof(SoundManager)) as SoundManager;
				if (instance == null)
                {
					return null;
				}
			}
			return instance;
		}
	}

	public bool music_on = false;
	public bool sfx_on = false;

	public string sfxPath = "Audio/Sfx/";
	public string musicPath = "Audio/Music/";

	public SoundParameter[] sounds;
	public SoundParameter[] musics;
	
	public int sfxBufforClipCount = 10;
	/// <summary>
	/// musicSources and musicClips get this many entries, and the music methods index them by
	/// ZMusic value, so every music index used must stay below this count.
	/// </summary>
	private int musicBufforClipCount = 1;

	/// <summary>
	/// CrossfadeMusic sets these before starting the coroutine by name, and the coroutine reads
	/// them as its arguments.
	/// </summary>
	private int currentCrossfateMusicId;
	private float currentFadeLerpFactor;

	/// <summary>
	/// Holds -1 when no music plays, otherwise the index of the audible music source.
	/// </summary>
	private int currentPlayedMusicIndex = -1;

	//audios
	private AudioClip[] sfxClips;
	private AudioClip[] musicClips;

	private AudioSource[] sfxSources;
	private AudioSource[] musicSources;

	//scene audio sources
	private List <AudioSource> sceneAudioSources;

	/// <summary>
	/// The list is created in Awake, so registering or unregistering only works after Awake has
	/// run.
	/// </summary>
	public void RegisterSceneAudioSource (AudioSource aso)
	{
		sceneAudioSources.Add (aso);
	}

	public void UnRegisterSceneAudioSource (AudioSource aso)
	{
		sceneAudioSources.Remove (aso);
	}

	/// <summary>
	/// Each overload returns without sound in the editor when EDITOR_MUTE is set, and when sfx is
	/// off unless ignore_sfx_off is true; volume multiplies the per-sound volume.
	/// </summary>
	public void Play(Sound sound, bool ignore_sfx_off = false)
    {
		if (EDITOR_MUTE && Application.isEditor)
			return;

		if (!sfx_on && !ignore_sfx_off)
			return;

		PlaySfx((int)sound, 1.0f, 1.0f);
	}

	public void Play(Sound sound, float volume, bool ignore_sfx_off = false)
    {
		if (EDITOR_MUTE && Application.isEditor)
			return;

		if (!sfx_on && !ignore_sfx_off)
			return;

		PlaySfx((int)sound, volume, 1.0f);
	}
    
	public void Play(Sound sound, float volume, float pitch, bool ignore_sfx_off = false)
    {
		if (EDITOR_MUTE && Application.isEditor)
			return;

		if (!sfx_on && !ignore_sfx_off)
			return;

		PlaySfx((int)sound, volume, pitch);
	}

    // Stop sound if it is currently playing
	public void Stop(Sound sound)
    {
        for (int i = 0; i < sfxSources.Length; ++i)
        {
            // Only the first source found playing this clip is stopped; other copies of the same
            // sound keep playing.
            if (sfxSources[i].clip == sfxClips[((int)sound)] && sfxSources[i].isPlaying)
            {
                sfxSources[i].Stop();
                return;
            }
        }
	}

	public void StopMusic()
    {
		StopCoroutine ("CrossfadeMusicCor");
		currentPlayedMusicIndex = -1;
		for (int i = 0; i < musicSources.Length; ++i)
        {
			musicSources[i].Stop();
		}
	}

	public void CrossfadeMusic(ZMusic music, float fadeLerpFactor)
    {
		if (!music_on)
			return;

		// Asking for the track already playing does nothing, so repeated calls don't restart the
		// fade.
		if (currentPlayedMusicIndex == (int)music)
			return;

		StopCoroutine ("CrossfadeMusicCor");
		currentCrossfateMusicId = (int)music;
		currentFadeLerpFactor = fadeLerpFactor;
		StartCoroutine ("CrossfadeMusicCor");
	}

	/// <summary>
	/// Switches at once with no fade: the new source starts at the old one's sample position, then
	/// the old source is silenced and stopped.
	/// </summary>
	public void CrossfadeMusic(ZMusic music)
    {
		if (!music_on)
			return;
		if ((int)music == currentPlayedMusicIndex)
			return;
		
		musicSources [((int)music)].timeSamples = currentPlayedMusicIndex != -1
	        ? musicSources[currentPlayedMusicIndex].timeSamples
	        : 0;

		musicSources [((int)music)].volume = musics[(int)music].volume;
		musicSources [((int)music)].loop = musics[(int)music].loop;
		musicSources [((int)music)].Play();

	    var prevPlayedMusicIndex = currentPlayedMusicIndex;
        currentPlayedMusicIndex = (int)music;

	    if (prevPlayedMusicIndex != -1)
        {
            musicSources[prevPlayedMusicIndex].volume = 0;
	        musicSources[prevPlayedMusicIndex].Stop();
	    }
    }
		
	private void Awake()
    {
		// The pool is sized here once, so changing sfxBufforClipCount after Awake doesn't resize
		// it.
		sfxSources = new AudioSource[sfxBufforClipCount];
		sfxClips = new AudioClip[sounds.Length];

		for (int i = 0; i < sfxBufforClipCount; ++i)
        {
			sfxSources[i] = gameObject.AddComponent<AudioSource>();
		}
		musicSources = new AudioSource[musicBufforClipCount];
		musicClips = new AudioClip[musicBufforClipCount];

		for (int i = 0; i < musicBufforClipCount; ++i)
        {
			musicSources[i] = gameObject.AddComponent<AudioSource>();
		}
		for (int i = 0; i < sounds.Length; ++i)
        {	
			// The path is sfxPath plus fileName; a resource that doesn't load as an AudioClip
			// leaves null in that slot.
			sfxClips [i] = Resources.Load (sfxPath + sounds [i].fileName) as AudioClip;
		}
		
		sceneAudioSources = new List<AudioSource> ();
	}

	/// <summary>
	/// Uses the first idle source; if all are busy, it stops and reuses the busy source whose clip
	/// is shortest. For example, with three busy sources holding clips of 2.0, 0.5 and 1.2 seconds,
	/// source 1 is reused. Clip length is compared, not time left.
	/// </summary>
	private void PlaySfx(int clipIndex, float volume, float pitch)
    {
		// Starting at MaxValue makes sure the first busy source is always a candidate.
		float max = float.MaxValue;
		
		int sourceIndex = 0;
		int i = 0;
		for (i = 0; i < sfxBufforClipCount; ++i)
        {
			if (sfxSources[i].isPlaying == false)
            {
				sfxSources[i].pitch = pitch;
				sfxSources[i].clip = sfxClips[clipIndex];
				sfxSources[i].volume = sounds[clipIndex].volume * volume;
                sfxSources[i].loop = sounds[clipIndex].loop;
                sfxSources[i].Play();
				return;
			}
            else 
            {
				if (max > sfxSources[i].clip.length)
                {
                    max = sfxSources[i].clip.length;
                    sourceIndex = i;
                }
            }
		}

		sfxSources[sourceIndex].Stop();
        sfxSources[sourceIndex].pitch = pitch;
        sfxSources[sourceIndex].clip = sfxClips[clipIndex];
        sfxSources[sourceIndex].volume = sounds[clipIndex].volume * volume;
        sfxSources[sourceIndex].loop = sounds[clipIndex].loop;
        sfxSources[sourceIndex].Play();
	}
    
	/// <summary>
	/// Reloads the clip from Resources on every call and copies the playback position from the
	/// current track before stopping it, so music resumes at the same sample offset.
	/// </summary>
	private void PlayMusic(int clipIndex = 0)
    {
        // Fix song glitch
	    if (currentPlayedMusicIndex != -1)
	    {
	        musicSources[clipIndex].timeSamples = musicSources[currentPlayedMusicIndex].timeSamples;
	        musicSources[currentPlayedMusicIndex].Stop();
	    }

		
		musicClips [clipIndex] = Resources.Load (musicPath + musics [clipIndex].fileName) as AudioClip;
		musicSources [clipIndex].clip = musicClips [clipIndex];
		musicSources [clipIndex].loop = musics [clipIndex].loop;
		musicSources [clipIndex].Play ();
		musicSources [clipIndex].volume = musics [clipIndex].volume;
		
		currentPlayedMusicIndex = clipIndex;
	}

	/// <summary>
	/// The fade advances volumeFactor by deltaTime times fadeLerpFactor each frame, so it lasts
	/// about 1/fadeLerpFactor seconds; a factor of 2 gives half a second. The loop ends only once
	/// the factor reaches 1, so fadeLerpFactor must be positive.
	/// </summary>
	private IEnumerator CrossfadeMusicCor()
    {
		int clipIndex = currentCrossfateMusicId;
		float fadeLerpFactor = currentFadeLerpFactor;

		float fromVolume = 0.0f;
		if (currentPlayedMusicIndex == -1)
        {
			// With no previous track, it waits 0.1 seconds and then starts the new one from the
			// beginning.
			yield return new WaitForSeconds (0.1f);
			musicSources [clipIndex].timeSamples = 0;			
		}
        else
        {
			musicSources [clipIndex].timeSamples = musicSources [currentPlayedMusicIndex].timeSamples;	
			fromVolume = musics[currentPlayedMusicIndex].volume;
		}

		musicSources [clipIndex].volume = 0f;
		musicSources [clipIndex].loop = musics [clipIndex].loop;
		musicSources [clipIndex].Play ();
		
		float targetVolume = musics [clipIndex].volume;

		float volumeFactor = 0;		
		int prevCurrentPlayedMusicIndex = currentPlayedMusicIndex;
		bool fixTime = true;

		currentPlayedMusicIndex = clipIndex;

		do
        {
			volumeFactor += Time.deltaTime * fadeLerpFactor;
			
			musicSources [clipIndex].volume = Mathf.Lerp (0.0f, targetVolume, volumeFactor);
			if (prevCurrentPlayedMusicIndex != -1)
            {
				musicSources [prevCurrentPlayedMusicIndex].volume = Mathf.Lerp (fromVolume, 0.0f, volumeFactor);
			}
			yield return new WaitForEndOfFrame ();
			
			// After the first frame, the position is copied from the old track once more to
			// realign the two sources.
			if (fixTime)
            {
				fixTime = false;
				if (prevCurrentPlayedMusicIndex != -1)
                {
					musicSources [clipIndex].timeSamples = musicSources [prevCurrentPlayedMusicIndex].timeSamples;
				}
			}	

		}
		while (volumeFactor < 1);
		
		// Sets the exact target volume after the loop, since the last step can overshoot 1.
		musicSources [clipIndex].volume = targetVolume;

		if (prevCurrentPlayedMusicIndex != -1)
        {
			musicSources [prevCurrentPlayedMusicIndex].volume = 0;
			musicSources [prevCurrentPlayedMusicIndex].Stop ();
		}
		
		yield break;
	}

	public void SwitchMusicState()
    {
		music_on = !music_on;
		
		if (music_on)
        {
		    // When music turns on with nothing playing, track 0 is resumed.
		    if (currentPlayedMusicIndex == -1)
		        currentPlayedMusicIndex = 0;

            if (musics.Length > 0)
			    PlayMusic (currentPlayedMusicIndex);

		}
        else
        {
			// check all music sources, and stop what is playing
			StopCoroutine ("CrossfadeMusicCor");
			currentPlayedMusicIndex = -1;
			
			for (int i = 0; i < musicSources.Length; ++i)
            {
				musicSources[i].Stop();
			}
		}
	}

	public void SwitchSfxState()
    {
		sfx_on = !sfx_on;
		if(sfx_on)
			PlaySceneAudioSources();
		else
			StopSceneAudioSources();
	}
	
	public void StopSceneAudioSources()
    {
		for (int i = 0; i < sceneAudioSources.Count; ++i)
        {
			sceneAudioSources[i].Stop();
		}
	}
	
	/// <summary>
	/// Only looping sources are restarted; one-shot sources stay silent.
	/// </summary>
	public void PlaySceneAudioSources()
    {
		for (int i = 0; i < sceneAudioSources.Count; ++i)
        {
			if (sceneAudioSources[i].loop == true)
            {
				sceneAudioSources[i].Play();
			}
		}
	}
}
