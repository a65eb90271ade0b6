/*
 * Drives the ambiance and music layers on one registered sound object. Ambiance states are grouped
 * into five levels. PlaySound finds a state's level, sets that level's state group, and swaps the
 * level loop events only when the level changes. Music is one looping event whose Music switch
 * LoopMusic changes. Before re-entering some tracks it inserts a long silence. A filter RTPC also
 * eases down while a close zoom is open. The constructor prepares the tables before Start posts
 * the opening ambiance and music.
 */
using UnityEngine;

public class AmbianceSound
{
	private GameObject gameObject;

	/// <summary>
	/// Indexed by ambiance level 0 to 4; gives the state group in which a state of that level is
	/// set.
	/// </summary>
	private string[] STATE_NAMES = new string[]
	{
		"Ambiances",
		"Amb_lvl2",
		"Amb_lvl3",
		"Amb_lvl4",
		"Amb_lvl5"
	};

	/// <summary>
	/// Indexed by (int)AmbianceSoundType, and entry i pairs with STATES_LEVEL[i], so both arrays
	/// must follow the enum's order. For example, index 8 (Int_large) has level 1 and is set in
	/// group Amb_lvl2.
	/// </summary>
	private string[] STATES = new string[]
	{
		"Cave",
		"Water_dullWind",
		"Viaduct",
		"Exterior",
		"Patio",
		"Church",
		"Interior_small",
		"Underground",
		"Int_large",
		"Int_enclosed",
		"Ext_large",
		"Ext_enclosed",
		"Storage",
		"Barracks",
		"Well",
		"Gath_empty",
		"Gath_full",
		"exterior",
		"interior",
		"extWater",
		"intWater",
		"intWaterCalm",
		"windy",
		"grassyWind",
		"Gallery",
		"interior",
		"labo",
		"intDark",
		"exterior",
		"interior",
		"interior_small_N5",
		"serverRoom_on",
		"visage",
		"canteen",
		"exterior",
		"library",
		"minesEcho",
		"minesVoices",
		"exterior_end",
		"void"
	};

	private int[] STATES_LEVEL = new int[]
	{
		0,
		0,
		0,
		0,
		0,
		0,
		0,
		0,
		1,
		1,
		1,
		1,
		1,
		1,
		1,
		1,
		1,
		2,
		2,
		2,
		2,
		2,
		2,
		2,
		3,
		3,
		3,
		3,
		4,
		4,
		4,
		4,
		4,
		3,
		3,
		3,
		3,
		3,
		4,
		4
	};

	private string[] LEVEL_EVENT_PLAY = new string[]
	{
		"Play_amb_lvl1",
		"Play_amb_lvl2",
		"Play_amb_lvl3",
		"Play_amb_lvl4",
		"Play_amb_lvl5"
	};

	private string[] LEVEL_EVENT_STOP = new string[]
	{
		"Stop_amb_lvl1",
		"Stop_amb_lvl2",
		"Stop_amb_lvl3",
		"Stop_amb_lvl4",
		"Stop_amb_lvl5"
	};

	private string REVERB_RTPC = "reverb_level";

	private const string NO_MUSIC = "Silence";

	private const string NO_MUSIC_LONG = "Silence_long";

	/// <summary>
	/// Entry i is the Music switch value for MusicLoopType value i + 1; value 0 uses the Silence
	/// switch instead.
	/// </summary>
	private string[] MUSICS = new string[]
	{
		"Terminals",
		"Reminiscence",
		"Alerte_jaune",
		"Alerte_rouge_courette",
		"Abbaye_Sud",
		"Cache_cache",
		"No_alert_courette",
		"Abbaye_ouest",
		"Abbaye_est",
		"Fort_appel",
		"Fort_exterieur",
		"Fort_forteresse",
		"Fort_infiltration",
		"Jardin_jardinsOuest",
		"Jardin_canalEst",
		"Jardin_envers",
		"Jardin_theatre",
		"Fabrique_galeries_nv1",
		"Fabrique_galeries_nv2",
		"Fabrique_galeries_nv3",
		"Fabrique_galeries_nv4",
		"Fabrique_hub",
		"Fabrique_labo",
		"Fabrique_mines",
		"Fabrique_bibli",
		"Simu_intro",
		"Simu",
		"Simu_fin",
		"Exil_simu_firstPart",
		"Exil_exterior",
		"Exil_survivor",
		"Exil_secretLab",
		"Exil_badEnding",
		"Meta_escaliers_1",
		"Meta_escaliers_2",
		"Meta_balcon",
		"Meta_balcon_2",
		"Meta_plateforme_1",
		"Meta_plateforme_2",
		"Meta_generique"
	};

	private const string MUSIC_EVENT_PLAY = "Play_Music_System";

	private const string MUSIC_EVENT_STOP = "Stop_Music_System";

	private const string MUSIC_EVENT_PAUSE = "Pause_Music_System";

	private const string MUSIC_EVENT_RESUME = "Resume_Music_System";

	private string MUSIC_STATE = "Music";

	private const string MUSIC_DYN_FILTER = "MUSIC_dynFilter";

	private AmbianceSoundType lastState;

	private MusicLoopType currentMusic;

	private float dynFilter;

	private const float dynFilterSmooth = 10f;

	private float zoomMusicDownRate;

	/// <summary>
	/// Sized MUSICS.Length + 1 so they can be indexed directly by a MusicLoopType value, including
	/// 0.
	/// </summary>
	private bool[] musicStarted;

	private bool[] musicNeedRestart;

	private bool onLongSilence;

	private bool musicOnPause;

	public AmbianceSound(GameObject newGameObject, float zoomMusicRate)
	{
		this.gameObject = newGameObject;
		SoundUtils.RegisterGameObj(this.gameObject);
		this.dynFilter = 0f;
		// This is the filter target while zoomed: a zoomMusicRate of 0.7 gives 30.
		this.zoomMusicDownRate = (1f - zoomMusicRate) * 100f;
		SoundUtils.SetRTPCValue(MUSIC_DYN_FILTER, this.dynFilter, this.gameObject);
		this.musicStarted = new bool[this.MUSICS.Length + 1];
		this.musicNeedRestart = new bool[this.MUSICS.Length + 1];
		// Because it starts true, the first LoopMusic call clears it and plays its track with no
		// silence first.
		this.onLongSilence = true;
		for (int i = 0; i < this.MUSICS.Length; i++)
		{
			this.musicStarted[i] = false;
			// The types listed here never set musicStarted, so returning to them never causes the
			// long silence.
			switch ((MusicLoopType)i)
			{
			case MusicLoopType.NONE:
			case MusicLoopType.TERMINAL:
			case MusicLoopType.REMINESCENCE:
			case MusicLoopType.ALERTE_JAUNE:
			case MusicLoopType.ABBAYE_ROUGE:
			case MusicLoopType.ABBAYE_COURETTE:
			case MusicLoopType.FORT_INFILTRATION:
			case MusicLoopType.GALERIE_1:
			case MusicLoopType.GALERIE_2:
			case MusicLoopType.GALERIE_3:
			case MusicLoopType.GALERIE_4:
				this.musicNeedRestart[i] = false;
				break;
			default:
				this.musicNeedRestart[i] = true;
				break;
			}
		}
		this.musicOnPause = false;
	}

	public void Start()
	{
		this.TryResumeMusic();
		// Stored as the current state so that PlaySound reacts only to a different one.
		this.lastState = AmbianceSoundType.ABBAYE_CAVE;
		SoundUtils.SetState(this.STATE_NAMES[0], this.STATES[0]);
		SoundUtils.PostEvent(this.LEVEL_EVENT_PLAY[0], this.gameObject);
		this.currentMusic = MusicLoopType.NONE;
		SoundUtils.SetSwitch(this.MUSIC_STATE, NO_MUSIC, this.gameObject);
		// Tracks change through the switch on this one running event; only JARDIN_THEATRE restarts
		// the event.
		SoundUtils.PostEvent(MUSIC_EVENT_PLAY, this.gameObject);
		this.dynFilter = 0f;
		SoundUtils.SetRTPCValue(MUSIC_DYN_FILTER, this.dynFilter, this.gameObject);
	}

	public void Stop()
	{
		// Posts all five level stop events, not only the one for the current level.
		foreach (string eventName in this.LEVEL_EVENT_STOP)
		{
			SoundUtils.PostEvent(eventName, this.gameObject);
		}
		SoundUtils.PostEvent(MUSIC_EVENT_STOP, this.gameObject);
	}

	public void TryPauseMusic()
	{
		if (!this.musicOnPause)
		{
			// Only the JARDIN_THEATRE track is paused, and musicOnPause stops a second call from
			// posting another pause.
			if (this.currentMusic == MusicLoopType.JARDIN_THEATRE)
			{
				this.musicOnPause = true;
				SoundUtils.PostEvent(MUSIC_EVENT_PAUSE, this.gameObject);
			}
		}
	}

	public void TryResumeMusic()
	{
		if (this.musicOnPause)
		{
			SoundUtils.PostEvent(MUSIC_EVENT_RESUME, this.gameObject);
			this.musicOnPause = false;
		}
	}

	public void PlaySound(AmbianceSoundType newState, int reverbLevel)
	{
		if (this.lastState != newState)
		{
			// Both levels are read before lastState is overwritten. Example: going from index 0
			// (level 0) to index 8 (level 1) posts Stop_amb_lvl1, then Play_amb_lvl2. Between two
			// states of the same level, only the state group changes.
			int newLevel = this.STATES_LEVEL[(int)newState];
			int lastLevel = this.STATES_LEVEL[(int)this.lastState];
			this.lastState = newState;
			SoundUtils.SetState(this.STATE_NAMES[newLevel], this.STATES[(int)this.lastState]);
			if (lastLevel != newLevel)
			{
				SoundUtils.PostEvent(this.LEVEL_EVENT_STOP[lastLevel], this.gameObject);
				SoundUtils.PostEvent(this.LEVEL_EVENT_PLAY[newLevel], this.gameObject);
			}
		}
		// The reverb RTPC is set globally on every call, even when the state has not changed.
		SoundUtils.SetGlobalRTPCValue(this.REVERB_RTPC, reverbLevel);
	}

	public void LoopMusic(MusicLoopType newMusic)
	{
		GameController instance = GameController.GetInstance();
		if (newMusic != this.currentMusic)
		{
			if (newMusic == MusicLoopType.JARDIN_THEATRE)
			{
				SoundUtils.PostEvent(MUSIC_EVENT_STOP, this.gameObject);
				SoundUtils.SetSwitch(this.MUSIC_STATE, NO_MUSIC, this.gameObject);
				SoundUtils.PostEvent(MUSIC_EVENT_PLAY, this.gameObject);
			}
			// A restart-type track that already played sends the music to Silence_long for one
			// call, and currentMusic is left unchanged. The next call for the same track clears
			// onLongSilence and switches to that track.
			if (!this.onLongSilence && this.musicStarted[(int)newMusic])
			{
				this.onLongSilence = true;
			}
			else
			{
				this.onLongSilence = false;
			}
			this.musicStarted[(int)newMusic] = this.musicNeedRestart[(int)newMusic];
			if (newMusic == MusicLoopType.NONE)
			{
				SoundUtils.SetSwitch(this.MUSIC_STATE, NO_MUSIC, this.gameObject);
				this.currentMusic = newMusic;
			}
			else if (this.onLongSilence)
			{
				SoundUtils.SetSwitch(this.MUSIC_STATE, NO_MUSIC_LONG, this.gameObject);
			}
			else
			{
				// Shifted by one because MUSICS has no entry for value 0: value 1 selects
				// MUSICS[0], Terminals.
				SoundUtils.SetSwitch(this.MUSIC_STATE, this.MUSICS[(int)(newMusic - 1)], this.gameObject);
				this.currentMusic = newMusic;
			}
		}
		// The filter is lowered only while the close zoom is open and the terminal UI is hidden.
		// The Lerp factor of 10 × deltaTime closes about a sixth of the gap per call at 60 fps.
		if (instance.uiController.closeZoomUI.IsOnZoom() && !instance.uiController.GetTerminalUI().IsDisplayed())
		{
			this.dynFilter = Mathf.Lerp(this.dynFilter, this.zoomMusicDownRate, dynFilterSmooth * Time.deltaTime);
		}
		else
		{
			this.dynFilter = Mathf.Lerp(this.dynFilter, 0f, dynFilterSmooth * Time.deltaTime);
		}
		SoundUtils.SetRTPCValue(MUSIC_DYN_FILTER, this.dynFilter, this.gameObject);
	}

	public void PlayStringer(string stringerName)
	{
		SoundUtils.PostTrigger(stringerName, this.gameObject);
	}
}
