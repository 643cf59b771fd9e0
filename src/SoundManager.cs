/*
 * Plays game sounds by string id, using clips and per-id settings read once from an XML config in
 * Awake. Awake builds a round-robin pool of twelve sources, five unique sources addressed by the
 * config's uniqueSource index, and separate music, ambient and rain sources. It then fills two
 * caches and drops the XML. PlaySound looks up the cached SoundInformation, picks a source and
 * hands it a random clip variant; ids with no loaded clips are ignored. Update drives a low-pass
 * frequency that StartLowPass sends down to a configured cutoff and that returns to 22000 after a
 * configured life time.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// Each id below is looked up in the SoundInfo entries of the config; an id with no entry or no
	/// loaded clips plays nothing.
	/// </summary>
	public static string SOUND_OPEN_STORE_SCREEN = "str_open_close";
	public static string SOUND_CANCEL_BUTTON_CLICK = "gm_button_cancel";
	public static string SOUND_PROCEED_BUTTON_CLICK = "gm_button_click";
	public static string SOUND_SHOW_PRIZE = "roulette";
	public static string LEVEL_UP_SOUND = "level_up";
	public static string MISSION_FAIL_SOUND = "mission_fail";
	public static string MISSION_COMPLETE_SOUND = "mission_complete";
	public static string SOUND_STORE_CATEGORY_CHOSEN = "str_category_chosen";
	public static string SOUND_STORE_CATEGORY_LIST = "str_categories_list";
	public static string SOUND_STORE_PURCHASE_COMPLETE = "str_purchase_completed";
	public static string SOUND_STORE_ITEM_EQUIPED = "str_item_equipped";
	public static string SOUND_ANNOUNCER_MISSION_FAIL = "announcer_mission_fail";
	public static string SOUND_ANNOUNCER_MISSION_COMPLETE = "announcer_mission_complete";
	
	public static string SOUND_SCOPE_IN = "p_scope_on";
	public static string SOUND_SCOPE_OUT = "p_scope_off";
	public static string SOUND_PLAYER_CONTUSION = "p_contusion";
	public static string SOUND_PLAYER_HIT = "p_wounded";
	public static string SOUND_PLAYER_LOW_HEALTH = "p_low_health";
	public static string SOUND_MEDKIT_USE = "cns_medkit_used";
	public static string SOUND_EXTRA_DAMAGE_USE = "cns_double_damage";
	
	public static string SOUND_HIT_WOOD = "env_wood_hit";
	public static string SOUND_HIT_GROUND = "env_ground_hit";
	public static string SOUND_HIT_STONE = "env_rock_hit";
	public static string SOUND_HIT_METAL = "env_metal_hit";
	public static string SOUND_HIT_SAND = "env_sand_hit";
	
	public static string SOUND_ENEMY_PAIN = "e_common_pain";
	public static string SOUND_ENEMY_FALL_DOWN = "enemy_drop_ground";
	public static string SOUND_ENEMY_SURRENDER = "e_surrender";
	public static string SOUND_OFFICER_SPAWN_ENEMIES = "e_officer_spawn";
	public static string SOUND_ENEMY_KILL_YOU = "e_kill_player";
	public static string SOUND_START_STAGE_SPAWNER = "e_spawning_wave";
	public static string SOUND_ENEMY_CHARGE = "e_charge";
	public static string SOUND_ENEMY_STUN = "tesla_stun_loop";
	
	public static string SOUND_ENEMY_RANDOM_SPEECH = "e_random_speech";
	
	public static string SOUND_GRENADE_EXPLOSION = "exx_grenade_normal";
	public static string SOUND_AIR_STRIKE_EXPLOSION = "exx_aircraft";
	
	public static string SOUND_ANTI_GRAVITY_FIELD = "p_gravigun_sphere_loop"; 
	public static string SOUND_ANTIGRAVITY_SHOT_FAIL = "antigravity_fail";
	
	public static string SOUND_FREEZE_ENEMY = "e_freeze";
	public static string SOUND_BROKE_ICE = "env_ice_hit";

	public static string SOUND_TESLA_IDLE = "tesla_loop";
	
	public static string SOUND_GOGOGO = "l_urgent";
	public static string SOUND_ENEMY_GRENADE_ALLY_PANIC = "a_grenade_alert";
	public static string SOUND_COMMANDER_OBSTACLE = "l_obstacle";
	public static string SOUND_STAGE_CONTAINS_TANK_WARNING = "l_destroy_tank";
	public static string SOUND_STAGE_CONTAINS_SNIPER_WARNING = "l_destroy_sniper";
	public static string SOUND_LEITENANT_ARRIVE_TO_VP = "l_arrive_to_vp";
	public static string SOUND_ALLY_KILL_ENEMY = "a_kill_enemy";
	public static string SOUND_ALLY_SNIPER_SHOOT_WARNING = "a_sniper_shoot_warning";
	
	public static string SOUND_FIGHTER_PLANE_STRAFING = "pln_f_strafing_2_1";
	public static string SOUND_FIGHTER_PLANE_HIT = "pln_f_wounded";
	public static string SOUND_BOMBER_PLANE_HIT = "pln_b_wounded";
	public static string SOUND_FIGHTER_PLANE_ENGINE = "pln_f_engine";
	public static string SOUND_BOMBER_PLANE_ENGINE = "pln_b_engine";
	
	public static string SOUND_WATER_EXPLOSION = "exx_grenade_water";
	public static string SOUND_GROUND_EXPLOSION = "exx_explosion";
	public static string SOUND_ROCKET_EXPLOSION = "exx_bazooka_normal";
	public static string SOUND_MINE_EXPLOSION = "exx_mine";
	
	public static string SOUND_RAILGUN_PRE_CHARGE = "railgun_charge";
	public static string SOUND_RAILGUN_CHARGE_LOOP = "railgun_loop";
	public static string SOUND_RAILGUN_AOE = "railgun_aoe_explosion";
	
	public static string SOUND_TAKE_OFF_STANDING_COVER = "p_exit_cover_standing";
	public static string SOUND_TAKE_STANDING_COVER = "p_enter_cover_standing";
	public static string SOUND_TAKE_OFF_SITTING_COVER = "p_exit_cover_crouch";
	public static string SOUND_TAKE_SITTING_COVER = "p_enter_cover_crouch";
	
	public static string SOUND_PLAYER_SWITCH_WEAPON = "p_weapon_change";
	public static string SOUND_PLAYER_THROW_GRENADE_VOICE = "p_vo_throw_grenade";
	
	public static string SOUND_PLAYER_LEFT_FOOT_STEP = "p_running_ground_l";
	public static string SOUND_PLAYER_RIGHT_FOOT_STEP = "p_running_ground_r";
	
	public static string SOUND_TANK_MAINGUN_SHOT = "tnk_main_gun";
	public static string SOUND_TANK_MACHINEGUN_SHOT = "tnk_machine_gun";
	public static string SOUND_TANK_FREEZE = "tnk_freeze";
	public static string SOUND_ENEMY_HIT = "e_wounded";
	
	public static string PLAYER_JUMP_FAILURE = "p_jump_high_fail";
	public static string PLAYER_JUMP_HIGH_SUCCESS = "p_jump_high_success";
	public static string PLAYER_JUMP_LOW_SUCCESS = "p_jump_low_success";
	
	/// <summary>
	/// Shares its id with SOUND_FIGHTER_PLANE_STRAFING, so both constants play the same entry.
	/// </summary>
	public static string SOUND_AIRPLANE_SHOOT = "pln_f_strafing_2_1";
	public static string SOUND_COMBO_LEVEL_UP = "combo_level_up";
	public static string SOUND_AMBIENT_RAIN = "amb_rain";
	public static string SOUND_THUNDER_CRACK = "amb_thunder_crack";
	
	public static float LOW_PASS_FADE_SPEED = 20000.0f;
	
	/// <summary>
	/// Size of the round-robin pool used by PlaySound(id, position), and the ring length walked by
	/// StopOldExtraCopies and SoundCopyMinDurationPlayedAlready.
	/// </summary>
	private const int MAX_SOURCES = 12;
	/// <summary>
	/// A config uniqueSource value must be below this, or indexing _uniqueSources throws.
	/// </summary>
	private const int MAX_UNIQUE_SOURCES = 5;
	
	private AudioSourceWrapper[] _sources;
	/// <summary>
	/// Index of the pool slot used last; -1 until the first pooled play, so the first advance lands
	/// on 0.
	/// </summary>
	private int _lastPlayedSource;
	
	private AudioSourceWrapper[] _uniqueSources;
	private AudioSourceWrapper _musicSource;
	/// <summary>
	/// Theme of the last successful PlayMusic, so the same theme is not restarted while still
	/// playing.
	/// </summary>
	private string _lastPlayedMusic;
	private AudioSourceWrapper _ambientSource;
	private AudioSourceWrapper _ambientRainSource;
	private XmlDocument _soundsConfig;
	
	/// <summary>
	/// Static so they can be read and set without an instance; Awake reloads them from storage.
	/// </summary>
	private static float _soundVolume;
	private static float _musicVolume;
	
	public static float SoundVolume
	{
		get
		{
			return _soundVolume;
		}
		set
		{
			// Clamped before storing, e.g. 1.4 is stored as 1 and -0.2 as 0.
			_soundVolume = Mathf.Clamp01( value );
			StorageManagerCached.WriteCached("GameOptions.SoundVolume",_soundVolume);
		}
	}

	public static float MusicVolume
	{
		get
		{
			return _musicVolume;
		}
		set
		{
			_musicVolume = Mathf.Clamp01( value );
			StorageManagerCached.WriteCached("GameOptions.MusicVolume",_musicVolume);
		}
	}

	/// <summary>
	/// Seconds spent with _lowPassFr away from 22000; once this exceeds _lowPassMaxLifeTime, Update
	/// starts the fade back up.
	/// </summary>
	private float _lowPassLifeTime;
	/// <summary>
	/// Fade state: -1 lowers _lowPassFr toward the cutoff, 1 raises it to 22000, 0 holds it.
	/// </summary>
	private float _lowPassFadeDirection;
	/// <summary>
	/// These four defaults are replaced in CacheSounds by attributes of the root sounds element.
	/// </summary>
	private float _lowPassFadeinSpeed = 1.0f;
	private float _lowPassFadeoutSpeed = 1.0f;
	private float _lowPassCutoffValue = 1000.0f;
	private float _lowPassMaxLifeTime = 3.0f;
	/// <summary>
	/// Current low-pass frequency; 22000 means no effect, and Update and StartLowPass compare
	/// against that exact value.
	/// </summary>
	private static float _lowPassFr = 22000.0f;
	public static float LowPassFR
	{
		get{ return _lowPassFr; }
	}

	/// <summary>
	/// Holds only ids with at least one loaded clip, so a null from GetSoundInformation means there
	/// is nothing to play.
	/// </summary>
	private Dictionary<string, SoundInformation> _soundsInfoCache;
	private Dictionary<string, List<AudioClipWrapper>> _soundClipsCache;
	private List<AudioSourceWrapper> _pausedSounds;
	
	void Awake()
	{
		// Only CacheSounds reads this document, and it is released right after.
		_soundsConfig = Utils.LoadXMLConfig("Assets/Configs/XML/Sounds.xml");
		
		_sources = new AudioSourceWrapper[MAX_SOURCES];

		for( int i=0; i < MAX_SOURCES; i++ )
		{
			// Each source gets its own GameObject carrying the wrapper component, and Init
			// receives this manager's transform.
			_sources[i] = new GameObject("SoundSource", new System.Type[]{ typeof(AudioSourceWrapper)} ).GetComponent<AudioSourceWrapper>();
			_sources[i].Init(transform);
		}
		
		_uniqueSources = new AudioSourceWrapper[MAX_UNIQUE_SOURCES];
		
		for( int i=0; i < MAX_UNIQUE_SOURCES; i++ )
		{
			_uniqueSources[i] = new GameObject("UniqueSoundSource", new System.Type[]{ typeof(AudioSourceWrapper)} ).GetComponent<AudioSourceWrapper>();
			_uniqueSources[i].Init(transform);
		}
		
		_lastPlayedSource = -1;
		
		_musicSource = new GameObject("MusicSource", new System.Type[] {typeof(AudioSourceWrapper)}).GetComponent<AudioSourceWrapper>();
		_musicSource.Init( transform );
		_ambientSource = new GameObject("AmbientSource", new System.Type[] { typeof(AudioSourceWrapper) }).GetComponent<AudioSourceWrapper>();
		_ambientSource.Init( transform );
		
		_ambientRainSource = new GameObject("AmbientRainSource", new System.Type[] { typeof(AudioSourceWrapper) }).GetComponent<AudioSourceWrapper>();
		_ambientRainSource.Init( transform );
		
		_soundsInfoCache = new Dictionary<string, SoundInformation>();
		_soundClipsCache = new Dictionary<string, List<AudioClipWrapper>>();

		// Written to the backing fields directly, so loading skips the setters and does not write
		// the values back to storage.
		_soundVolume = StorageHelper.ReadFloat("GameOptions.SoundVolume", 1.0f);
		_musicVolume = StorageHelper.ReadFloat("GameOptions.MusicVolume", 1.0f);
		
		// Needs _soundsConfig loaded and both caches created; the XML is dropped afterwards
		// because playback reads only the caches.
		CacheSounds();
		_soundsConfig = null;
	}
	
	private AudioClipWrapper GetAudioClip(string id)
	{
		// RoundToInt gives 0..10 and the modulo picks a variant; with three clips, 0..10 map to
		// 0,1,2,0,1,2,0,1,2,0,1. Callers check GetSoundInformation first, so the id is known to
		// have clips.
		int index = Mathf.RoundToInt( Random.value * 10 ) % _soundClipsCache[id].Count;
		return _soundClipsCache[id][index];
	}

	private AudioClipWrapper LoadAudioClip(string id, string path, string subtitle)
	{
		AudioClipWrapper audioClip = new AudioClipWrapper();
		// The path is relative to Assets/Resources.
		AudioClip clip = Utils.LoadAssetByPath("Assets/Resources/" + path) as AudioClip;
		
		// A clip whose name is already under this id is skipped and null returned, so repeated
		// SoundClip entries add no extra variants.
		if (_soundClipsCache.ContainsKey(id))
		{
			foreach(AudioClipWrapper cl  in _soundClipsCache[id])
			{
			    if (cl.clip.name == clip.name)
				{
					return null;
				}
			}
		}
		
		if (!_soundClipsCache.ContainsKey(id))
		{
			_soundClipsCache.Add(id,new List<AudioClipWrapper>());
		}
		audioClip.clip = clip;
		audioClip.subtitle       = subtitle;
		_soundClipsCache[id].Add(audioClip);
		return audioClip;
	}
	
	private void CacheSounds()
	{
		// All four contusion attributes must be present on the root element, or reading .Value
		// throws.
		XmlNode node = _soundsConfig.SelectSingleNode("sounds");
		_lowPassCutoffValue = float.Parse(node.Attributes["contusion_cutoff_value"].Value);
		_lowPassFadeinSpeed = float.Parse(node.Attributes["contusion_fade_in"].Value);
		_lowPassFadeoutSpeed =  float.Parse(node.Attributes["contusion_fade_out"].Value);
		_lowPassMaxLifeTime =  float.Parse(node.Attributes["contusion_life_time"].Value);
		// Entries without an id attribute or without SoundClip children are skipped.
		XmlNodeList soundsInfo = _soundsConfig.GetElementsByTagName("SoundInfo");
		foreach(XmlNode node2 in soundsInfo)
		{
			if(node2.Attributes.GetNamedItem("id") == null)	continue;
			if(node2.SelectNodes("SoundClip").Count == 0)   continue;
			SoundInformation soundInfo = new SoundInformation();
			soundInfo.Parse(node2);
			foreach(XmlNode node3 in node2.SelectNodes("SoundClip"))
			{
				string clipPath = node3.Attributes["path"].Value;
				
				// When full sound variety is off, a SoundClip that has a lowEndPath loads that
				// path instead.
				if(!SylerenQualityRenderSettings.SoundsFullVarity && node3.Attributes.GetNamedItem("lowEndPath") != null)
				{
					clipPath = node3.Attributes.GetNamedItem("lowEndPath").Value;
				}
				
				string subtitle = string.Empty;

				if(node3.Attributes.GetNamedItem("subtitle") != null)
				{
					subtitle = (node3.Attributes["subtitle"]).Value;
				}

				// An empty path adds no clip.
				if (clipPath != string.Empty)
				{
				    LoadAudioClip(soundInfo.id, clipPath, subtitle);
				}
			}
			
			// Registered only if at least one clip loaded for the id. SoundInfo ids must be
			// unique, since a repeated id with clips reaches this Add again and it throws.
			if (_soundClipsCache.ContainsKey(soundInfo.id))
			{
				_soundsInfoCache.Add(soundInfo.id, soundInfo);
			}
		}
	}
	
	private SoundInformation GetSoundInformation(string id)
	{
		if (_soundsInfoCache.ContainsKey(id))
		{
			return _soundsInfoCache[id];
		}
		return null;
	}
	
	/// <summary>
	/// Walks the pool backwards from the slot just chosen, skipping that slot (i starts at 1), and
	/// counts playing copies of id with the new play counted as 1. Each copy found once the count
	/// reaches maxCopies is stopped at once. Example, maxCopies 3: the newest older copy makes 2
	/// and is kept, the next makes 3 and is stopped, as is every later one.
	/// </summary>
	private void StopOldExtraCopies(string id, int maxCopies)
	{
		int copiesCount = 1;
		
		for(int i = 1; i < MAX_SOURCES; i ++)
		{
			int index = _lastPlayedSource - i;
			if (index < 0) index += MAX_SOURCES;
			
			if (_sources[index].Playing(id))
			{
				copiesCount ++;
				if (copiesCount >= maxCopies)
				{
					_sources[index].Stop(0.0f);
				}
			}
		}
	}
	
	/// <summary>
	/// Checks eleven of the twelve slots, from the last played one backwards, and skips the slot
	/// after it, which is the one the next play takes. It returns true if any checked slot plays
	/// this id with a duration still below minDuration, so PlaySound drops the request.
	/// </summary>
	private bool SoundCopyMinDurationPlayedAlready(SoundInformation info)
	{
		for(int i = 0; i < (MAX_SOURCES -1); i ++)
		{
			int index = _lastPlayedSource - i;
			if (index < 0) index = index + MAX_SOURCES;
			
			if (_sources[index].Playing(info.id) && _sources[index].duration < info.minDuration)
			{
				return true;
			}
		}
		
		return false;
	}
	
	void Update()
	{
		// While the frequency is away from 22000, time is counted; after _lowPassMaxLifeTime
		// seconds the direction flips to fade up, even if the fade down has not reached the
		// cutoff.
		if (_lowPassFr != 22000.0f)
		{
			_lowPassLifeTime += Time.deltaTime;
			if (_lowPassLifeTime > _lowPassMaxLifeTime)
			{
				_lowPassFadeDirection = 1.0f;
				_lowPassLifeTime = 0.0f;
			}
		}
		
		if (_lowPassFadeDirection == -1.0f)
		{
			// Example: a fade-in speed of 10000 at 60 fps lowers the frequency by about 167 per
			// frame until it clamps at the cutoff.
			_lowPassFr -= Time.deltaTime * _lowPassFadeinSpeed;
			if (_lowPassFr <= _lowPassCutoffValue)
			{
				_lowPassFr  = _lowPassCutoffValue;
				_lowPassFadeDirection = 0.0f;
			}
		}
		else if (_lowPassFadeDirection == 1.0f)
		{
			_lowPassFr += Time.deltaTime * _lowPassFadeoutSpeed;
			if (_lowPassFr >= 22000.0f)
			{
				_lowPassFr  = 22000.0f;
				_lowPassFadeDirection = 0.0f;
			}
		}
	}
	
	/// <summary>
	/// Plays on a source the caller supplies, bypassing the pool and the copy and min-duration
	/// limits.
	/// </summary>
	public void PlaySound(AudioSourceWrapper source, string id, float fadein = 0.0f)
	{
		SoundInformation soundInfo = GetSoundInformation(id);
		if (soundInfo == null) return;
		source.Play(soundInfo,GetAudioClip(soundInfo.id),fadein);
	}
	
	public void PlaySound(string id)
	{
		// Plays at Vector3.zero.
		PlaySound(id, Vector3.zero);
	}
	
	public void PlaySound(string id, Vector3 position)
	{
		SoundInformation soundInfo = GetSoundInformation(id);
		if (soundInfo == null) return;
		
		AudioSourceWrapper source;
		
		// A non-negative uniqueSource sends the sound to that fixed source; a request while that
		// source's duration is still below minDuration is dropped.
		if (soundInfo.uniqueSource >= 0)
		{
			source = _uniqueSources[soundInfo.uniqueSource];

			if (source.duration < soundInfo.minDuration) return; 
		}
		else
		{
			// The ring advances only after this check, so a rejected request leaves
			// _lastPlayedSource unchanged; from 11 it wraps to 0.
			if(SoundCopyMinDurationPlayedAlready(soundInfo)) return;
			
			_lastPlayedSource = (_lastPlayedSource + 1) % MAX_SOURCES;
			
			// A maxCopies of 0 or less means no copy limit.
			if (soundInfo.maxCopies > 0)
			{
				StopOldExtraCopies(id, soundInfo.maxCopies);
			}
			
			source = _sources[_lastPlayedSource];
		}

		source.Play(soundInfo,position,GetAudioClip(soundInfo.id),0);
	}
	
	public void PlayAmbientRain(string theme, float fadetime)
	{
		// Ignored while rain is already playing, even if a different theme is requested.
		if(_ambientRainSource.Playing())
			return;
		
		SoundInformation soundInfo = GetSoundInformation(theme);
		if (soundInfo == null) return;
		
		_ambientRainSource.Play(soundInfo,Vector3.zero,GetAudioClip(soundInfo.id), fadetime);
	}
	
	public void StopAmbientRainSound(float fadeTime)
	{
		if (_ambientRainSource != null)
		{
			_ambientRainSource.Stop(fadeTime);
		}
	}
	
	public void PlayAmbient(string theme)
	{
		if(_ambientSource.Playing())
			return;
		
		SoundInformation soundInfo = GetSoundInformation(theme);
		if (soundInfo == null) return;
		
		// Passes 1 as the fade value, where PlayAmbientRain takes it from the caller.
		_ambientSource.Play(soundInfo,Vector3.zero,GetAudioClip(soundInfo.id), 1.0f);
	}
	
	public void StopAmbientSound(float fadeTime)
	{
		if (_ambientSource != null)
		{
			_ambientSource.Stop(fadeTime);
		}
	}

	public void StopSounds(float fadeTime)
	{
		// Dropping the paused list means a later ResumeSounds does nothing for sources stopped
		// here.
		_pausedSounds = null;

		if (_ambientSource != null)
		{
			_ambientSource.Stop(fadeTime);
		}

		if (_ambientRainSource != null)
		{
			_ambientRainSource.Stop(fadeTime);
		}

		if (_musicSource != null)
		{
			_musicSource.Stop(fadeTime);
		}

		// Also stops every AudioSourceWrapper in the scene, pooled ones included; entries that
		// test false are skipped.
		AudioSourceWrapper[] otherSources = FindSceneObjectsOfType(typeof(AudioSourceWrapper)) as AudioSourceWrapper[];

		foreach(AudioSourceWrapper source in otherSources)
		{

			if(source)
			{
				source.Stop(fadeTime);
			}
		}
	}
	
	public void PlayMusic(string theme)
	{
		// The same theme while still playing is a no-op; a different theme replaces the current
		// one on the single music source.
		if( _lastPlayedMusic == theme && _musicSource.Playing())
		    return;
		
		SoundInformation soundInfo = GetSoundInformation( theme );
		if( soundInfo == null ) return;

		_lastPlayedMusic = theme;
		_musicSource.Play( soundInfo, Vector3.zero, GetAudioClip( soundInfo.id ), 1 );
	}

	public void PauseSounds()
	{
		PauseSounds(1);
	}

	public void PauseSounds(int fadeout)
	{
		if(_pausedSounds == null)
			_pausedSounds = new List<AudioSourceWrapper>();

		// Each call starts a fresh list, so only sources that are playing and not stopping at this
		// call are remembered.
		_pausedSounds.Clear();

		AudioSourceWrapper[] otherSources = FindSceneObjectsOfType(typeof(AudioSourceWrapper)) as AudioSourceWrapper[];
		foreach(AudioSourceWrapper source in otherSources)
		{
			// Sources already stopping are left alone, so ResumeSounds will not revive them.
			if(source.Playing() && !source.Stopping())
			{
				source.Pause(fadeout);
				_pausedSounds.Add(source);
			}
		}
	}

	public void ResumeSounds()
	{
		if(_pausedSounds != null)
		{
			foreach(AudioSourceWrapper source in _pausedSounds)
			{				
				// Resumes with a fade value of 1, whatever fadeout the pause used.
				source.Resume(1);
			}
			_pausedSounds.Clear();
			_pausedSounds = null;
		}
	}
	
	public void StartLowPass()
	{
		// Starts only from the idle state at 22000; calls during a fade or while held at the
		// cutoff are ignored, and the hold ends when Update's life timer fires.
		if (_lowPassFr == 22000.0f && _lowPassFadeDirection == 0.0f)
		{
			_lowPassFadeDirection = -1.0f;
		}
	}
}
