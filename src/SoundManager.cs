/*
 * Keeps one lazily created instance that maps clip names to AudioClips and plays them through a
 * pool of AudioSource components added to the main camera's GameObject. Inst creates it and fills
 * the map through ResetGameData, which first unloads every clip and destroys pooled sources via
 * Reset. playSound and playRamdomSound take a source from getFreeSource, while playBGM uses its
 * own looping source. The collections stay null until InitData runs, so only an instance obtained
 * through Inst has them set.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
public class SoundManager
{

	/// <summary>
	/// Pool size above which getFreeSource destroys idle sources; it is not a cap, since sources
	/// that are all playing are kept and a new one is still added.
	/// </summary>
	private const int MAX_SOUNDS = 5; // Expansion of max simultaneous sound playing - Large number is bad

	#region member data

	/// <summary>
	/// Clips by name; the loaders skip keys already present, so whichever source loads a name first
	/// keeps it.
	/// </summary>
	Dictionary<string, AudioClip> soundData;
	List<AudioSource> player;//the real audio source player

	/// <summary>
	/// Held apart from the pool, so cleanPlayer and Reset leave background music running.
	/// </summary>
	private AudioSource bgmPlayer = null;//can play bg music

	static private SoundManager _ins = null;

	// Sound &  BGM Setting
	public bool isSoundOn = true;

	#endregion

	public SoundManager()
	{
	}

	static public SoundManager Inst
	{
		get
		{
			if (_ins == null)
			{
				_ins = new SoundManager();
				_ins.InitData();
			}
			return _ins;
		}
	}

	//Data initialization
	void InitData()
	{
		soundData = new Dictionary<string, AudioClip>();
		player = new List<AudioSource>();

		ResetGameData();
	}

	// Reset Game Data
	public void ResetGameData(AudioClip[] arrayAudio = null )
	{
		Reset();

		bool loadSoundList = false;
		if ( arrayAudio != null )
		{
		    // A null element throws on sound.name; the catch logs it and the rest of the array is
		    // skipped.
		    try{
				//Add sound clip for the sound list
	            foreach ( AudioClip sound in arrayAudio )
	            {
					if (!soundData.ContainsKey (sound.name))
						soundData.Add (sound.name, sound);
	            }
		    }
		    catch ( Exception e)
		    {
				Debug.LogError(e.Message);
		    }			
		}
		else
		{
			loadAllSound("Sounds/FruitFiesta");
			loadSoundList = true;
		}

		// Load Common Sound
		loadAllSound("Sounds/Common");

		// Because the first loader of a name wins, given clips override Common, which overrides
		// FruitFiesta; with no array, FruitFiesta overrides Common.
		if ( ! loadSoundList ) loadAllSound("Sounds/FruitFiesta");
	}

	//find a free available player
	AudioSource getFreeSource()
	{
		// Clean up Sound Source
		if (player.Count > MAX_SOUNDS) {
			// With more than MAX_SOUNDS sources, idle ones are destroyed; for example, 7 sources
			// with 2 playing leave 2, and since both are busy a new one is added, giving 3.
			List<AudioSource> remain = new List<AudioSource> ();

			foreach (AudioSource a in player) {
				if (a.isPlaying) {
					remain.Add (a);
				} else {
					UnityEngine.Object.Destroy (a);
				}
			}
			player = remain;
		}

		// find free source
		foreach (AudioSource a in player) {
						if (!a.isPlaying)
								return a;
				}
		// can't find free source add new one
		AudioSource newAudioSource = Camera.main.gameObject.AddComponent<AudioSource> ();
		player.Add (newAudioSource);
		return newAudioSource;
	}

	//add new sound clip
	public void addSoundClip(string key, AudioClip clip)
	{
		// This uses Add directly, so a key already present throws instead of being skipped.
		if (key != string.Empty && clip != null)
			soundData.Add (key, clip);
		else
			Debug.LogError ("SoundManager::addSoundClip() - Add Error key : " + key + " sound :" + clip);
	}

	private bool CheckSoundFlag(string soundName)
	{
		// Only the key DT_BG is refused when sound is off; other keys still play.
		if ( ! isSoundOn )
		{
			if ( String.Equals(soundName, "DT_BG") )
				return false;
		}

		return true;
	}

	//play sound by specific key
	public AudioClip playSound(string key)
	{
		if ( !CheckSoundFlag(key)) return null;

		if (!soundData.ContainsKey (key))
		{
		    return playRamdomSound( key );
		}

		AudioSource source = getFreeSource ();
		source.clip = soundData [key];
		source.Play ();
		return source.clip;
	}

	public AudioClip playRamdomSound(string key)
	{
		List<AudioClip> matchClip = new List<AudioClip>();

		foreach ( var kv in soundData )
		{
			if ( kv.Key.Contains( key ) )
				matchClip.Add( kv.Value );
		}

		if ( matchClip.Count > 0 )
		{
			// Keys match by substring, so key coin picks from coin_a and coin_b; the int Range
			// excludes its upper bound, giving idx 0 or 1.
			int idx = UnityEngine.Random.Range( 0, matchClip.Count );

			AudioSource source = getFreeSource();
			source.clip = matchClip[idx];
			source.Play();

			return source.clip;
		}
		else
		{
			Debug.LogError("SoundManager::playRamdomSound() - can't find the sound of key: " + key);
			return null;
		}
	}

	//play bg music by specific key
	public AudioClip playBGM(string key) {

		if ( ! isSoundOn ) return null;

		if (bgmPlayer == null)
			bgmPlayer = Camera.main.gameObject.AddComponent<AudioSource> ();

		// The current music stops before the key check, so an unknown key leaves no music playing.
		if (bgmPlayer.isPlaying)
						bgmPlayer.Stop ();

		if (!soundData.ContainsKey (key)) {
			Debug.LogError ("SoundManager::playBGM() - find Error key : " + key + " sound");
			return null;
		}

		bgmPlayer.loop = true;
		bgmPlayer.clip = soundData [key];
		bgmPlayer.Play ();

		return bgmPlayer.clip;
	}


	public void loadAllSound( string path )
	{
		ConfigDict soundDict = ConfigHelper.ParseJsonByResourcePath( path + "/soundlist"  );
		foreach ( KeyValuePair<string, object> kv in soundDict )
		{
		  // A resource that does not load as an AudioClip is stored as null.
		  AudioClip newClip = Resources.Load( path + "/" + kv.Key) as AudioClip;
		  if ( ! soundData.ContainsKey( kv.Key ) )
		      soundData.Add(kv.Key , newClip );
		}
	}

	//clean all source player,except not loop sound,such as sound effect
	public void cleanPlayer()
	{
		for ( int i = 0; i < player.Count; i ++)
		{
			try
			{
				if ( player [i] != null )
				{
					player[i].Stop();
					GameObject.Destroy( player [i] );
				}
			}
			catch ( Exception e )
			{
				Debug.LogError(e.Message);
			}
		}
		player.Clear();
	}

	public void Reset()
	{
		try
		{
			foreach ( String soundKey in soundData.Keys )
			{
				try
				{
					if (soundData[soundKey] != null)
						Resources.UnloadAsset(soundData[soundKey] as UnityEngine.Object);
				}
				catch (Exception e)
				{
					Debug.LogError(e.Message);
				}
			}
			soundData.Clear();

			cleanPlayer();
		}
		catch (Exception e )
		{
			Debug.LogError(e.Message);
		}

	}
}
