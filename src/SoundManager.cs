/*
 * Plays sound through a fixed pool of AudioSource slots on this object. It also keeps separately
 * registered SoundClipData sources in step with the same mute, volume and pause settings. Play
 * takes either a given slot or the first free one and returns its index, or -1. The PlayUIClip
 * overloads look clips up by enum and can bind a string handle to a slot, so later calls reuse
 * that slot until StopUIClip frees it. BGM and SE each have a mute flag and a gain, loaded by
 * LoadSettingData, and each slot's volume is multiplied by its type's gain.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

///////////////////////////////////////////////////////////////////////////////
/// \class SoundManager
/// 
/// \ingroup classes
/// 
/// \brief Sound Manager
///
/// \date August 25, 2016
///////////////////////////////////////////////////////////////////////////////
public class SoundManager : SingletonNode<SoundManager> {

	/// <summary>
	/// The number of AudioSource components Start adds. Play returns -1 once every one of them is
	/// busy, paused or bound to a handle.
	/// </summary>
	private const int MAX_AUDIO_POOL = 20;

	/// <summary>
	/// Keys for uiSoundClipDataList. The PlayUIClip methods read UIClip from the lookup result
	/// directly, so each value passed to them needs an entry there.
	/// </summary>
	public enum UISoundClipEnum {
		BUTTON_DECIDE,
		BUTTON_CANCEL,
		BUTTON_SLIDE,
		TEXT_TYPING,
		TEXT_CONFIRM,
		STAGE_FOOTPATH,
		BGM_MYPAGE,
		BGM_AREA01,
		BGM_AREA02,
		BGM_AREA03,
		BGM_AREA04,
		BGM_AREA05,
		BGM_AREA06,
		BGM_AREA07,
		BGM_AREA08,
		BGM_AREA09,
		GAME_FOOTSTEPS,
		GAME_OVER,
		GAME_CLEAR,
		BUTTON_START,
		BGM_WORLD_MAP,
		BGM_OPENING01,
		BGM_GAME_START,
		BGM_GAME_CLEAR,
		SE_COUNT_DOWN,
		BGM_LAST_AREA_BOSS,
		BGM_LAST_STAGE_BOSS,
		SE_BOSS_DEATH,
		SE_BOSS_POP_01,
		SE_BOSS_POP_02,
		SE_BOSS_REFLECT,
		SE_ENEMY_POP,
		SE_EXPLOSION,
		SE_FRIEND_POP,
		SE_GET_FRIEND,
		SE_ITEM_POP,
		SE_PLAYER_BODYFALL,
		SE_PLAYER_HIT_WALL,
		SE_PLAYER_SPEEDUP,
		SE_GET_POTION,
		SE_WINDOW_POP,
		SE_BUY_ITEM,
		BGM_LAST_BOSS,
		BGM_TITLE,
		SE_LAST_BOSS_ENERGY_BALL,
		SE_LAST_BOSS_FIRE,
		SE_LAST_BOSS_FIRE_HIT,
		SE_LAST_BOSS_ICE,
		SE_LAST_BOSS_LIGHTNING,
		SE_LAST_BOSS_TURN,
		SE_LAST_BOSS_CHANGE_FIRE,
		SE_LAST_BOSS_CHANGE_LIGHTNING,
		SE_LAST_BOSS_CHANGE_ENERGY,
		SE_LAST_BOSS_DEATH

	}
	///////////////////////////////////////////////////////////////////////////////
	/// \class UISoundClipData
	/// 
	/// \ingroup classes
	/// 
	/// \brief Class for audio track, Name & Clip pair
	///
	/// \date August 25, 2016
	///////////////////////////////////////////////////////////////////////////////
	[System.Serializable]
	public class UISoundClipData {
		/// <summary>
		/// Lookup key for getUISoundClipData; if several entries share a name, List.Find returns
		/// the first one.
		/// </summary>
		public UISoundClipEnum ClipName;
		public AudioClip UIClip;
	} ///////////////////////////////////////////////////////////////////////////////

	///////////////////////////////////////////////////////////////////////////////
	/// \class ManagerSoundData
	/// 
	/// \ingroup classes
	/// 
	/// \brief Class to hold the AudioSource & SoundType
	///
	/// \date August 25, 2016
	///////////////////////////////////////////////////////////////////////////////
	[System.Serializable]
	public class ManagerSoundData {
		/// <summary>
		/// Set only by Pause, on a slot that was playing, and cleared by Play and Resume. While it
		/// is set, getAvailableSlot won't hand the slot out and LateUpdate won't disable it.
		/// </summary>
		[HideInInspector]
		public bool 					IsPausing;
		public AudioSource 				Source;
		public SoundClipData.ClipType 	AudioType;
		/// <summary>
		/// The per-clip volume given to Play. The source's actual volume is this times its type's
		/// gain, so 0.8 with an SE gain of 0.6 gives 0.48.
		/// </summary>
		public float					Volume = 1.0f;
	} ///////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Maps a caller's handle string to the pool index it holds. getAvailableSlot never returns a
	/// bound index until one of the stop-by-handle methods removes the handle.
	/// </summary>
	private Dictionary<string , int>		slotKeyHandleList = null;

	private UISoundClipEnum 				activeGamePlayBGM;

	//default sound
	[SerializeField]
	private List<UISoundClipData>			uiSoundClipDataList;
	[SerializeField]
	private List<SoundClipData> 			soundClipDataList;
	/// <summary>
	/// The pool. Start appends MAX_AUDIO_POOL slots to whatever the serialized list already holds,
	/// and the indexes Play returns are positions in this list.
	/// </summary>
	[SerializeField]
	private List<ManagerSoundData>			audioSourceList;

	/// <summary>
	/// Set while a global fade runs, so FadeOut and FadeIn ignore calls until it ends. StopAll
	/// starts its fade without checking this flag.
	/// </summary>
	private bool 							isFadding	= false;
	private bool 							isBGMMute	= false;
	private bool 							isSEMute	= false;

	/// <summary>
	/// Gains per type. LoadSettingData sets each to its stored level divided by 5, so the default
	/// level 3 gives 0.6.
	/// </summary>
	private float							currentSEVolume = 1.0f;
	private float							currentBGMVolume = 1.0f;

	///////////////////////////////////////////////////////////////////////////////
	private void Start() {

		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", DateTime.UtcNow.ToString (), GetType ().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), HelperTools.ConsoleColor.WHITE);

		// Created here, so PlayUIClip, the stop-by-handle methods and getAvailableSlot all need
		// Start to have run first.
		slotKeyHandleList  = new Dictionary<string, int > ();

		for(int i = 0; i < MAX_AUDIO_POOL; i++) {
			ManagerSoundData slot = new ManagerSoundData();
			slot.Source = gameObject.AddComponent<AudioSource>();
			// Slots start disabled. Play enables a slot, and LateUpdate disables it again once a
			// non-looping clip has ended.
			slot.Source.enabled  = false;
			slot.Source.playOnAwake  = false;
			slot.Source.loop = false;
			
			this.audioSourceList.Add(slot);
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	public float GetCurrentVolume(SoundClipData.ClipType clip_type) {
		// Returns the gain for a type, not the volume of any slot; NONE gives 0.
		if (clip_type == SoundClipData.ClipType.BGM) {
			return currentBGMVolume;
		} else if (clip_type == SoundClipData.ClipType.SE) {
			return currentSEVolume;
		} else {
			return 0.0f;
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	private UISoundClipData getUISoundClipData(UISoundClipEnum clip_enum) {
		return uiSoundClipDataList.Find((UISoundClipData x) => { return x.ClipName == clip_enum; });	
	}

	///////////////////////////////////////////////////////////////////////////////
	public void LoadSettingData() {

		bool is_not_first_time = SingletonNode<DataStorageManager>.Instance.Read<bool>("Game.IsNotFirstTimeInstalled");

		int bgm_vol;
		int se_vol;

		// A false flag selects the first-run branch, which saves the defaults: both types enabled,
		// each at level 3.
		if(!is_not_first_time) {
			//default setting first time...
			HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]First Time", DateTime.UtcNow.ToString (), GetType ().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), HelperTools.ConsoleColor.WHITE);
			isBGMMute 	= false;
			isSEMute  	= false;
			bgm_vol		= 3;
			se_vol		= 3;
			// The settings store "enabled" flags, so the mute values are inverted when saved and
			// inverted again when read back below.
			SingletonNode<DataStorageManager>.Instance.Save(GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_ENABLE.ToString(), !isBGMMute);
			SingletonNode<DataStorageManager>.Instance.Save(GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_ENABLE.ToString(), !isSEMute);
			SingletonNode<DataStorageManager>.Instance.Save(GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_VOLUME.ToString(), bgm_vol);
			SingletonNode<DataStorageManager>.Instance.Save(GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_VOLUME.ToString(), se_vol);

		}else {
			isBGMMute 	= !SingletonNode<DataStorageManager>.Instance.Read<bool>(GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_ENABLE.ToString());
			isSEMute  	= !SingletonNode<DataStorageManager>.Instance.Read<bool>(GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_ENABLE.ToString());
			bgm_vol		= SingletonNode<DataStorageManager>.Instance.Read<int>(GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_VOLUME.ToString());
			se_vol		= SingletonNode<DataStorageManager>.Instance.Read<int>(GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_VOLUME.ToString());
		}

		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]BGM Enable:{3} Vol:{4}  SE Enable:{5} Vol:{6}", DateTime.UtcNow.ToString (), 
			GetType ().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, !isBGMMute, bgm_vol, !isSEMute, se_vol), HelperTools.ConsoleColor.WHITE);

		// Passing force_flag true makes Mute store the flag and apply it to every enabled slot and
		// every registered source, even when the flag is already set.
		SingletonNode<SoundManager>.Instance.Mute(SoundClipData.ClipType.BGM, isBGMMute, true);
		SingletonNode<SoundManager>.Instance.Mute(SoundClipData.ClipType.SE, isSEMute, true);	

		// Levels map linearly to gain: level 3 becomes 0.6 and level 5 becomes 1.0.
		SetVolume(bgm_vol/5.0f, SoundClipData.ClipType.BGM);
		SetVolume(se_vol/5.0f,  SoundClipData.ClipType.SE);

	}

	///////////////////////////////////////////////////////////////////////////////
	public void PlayUIClip(string handle_id, UISoundClipEnum clip_name, float fade_in = 0.0f, bool loop = false, float volume = 1.0f, float pitch = 1.0f, SoundClipData.ClipType audio_type = SoundClipData.ClipType.SE)
	{
		// With no binding, a new slot is taken and bound to handle_id; with a binding, the bound
		// slot is reused.
		int sound_id = -1;
		if (this.slotKeyHandleList.ContainsKey (handle_id)) {
			sound_id = this.slotKeyHandleList [handle_id];
			bool is_different = false;
			// A different clip under the same handle stops the old one and restarts the slot with
			// the new clip, while the same clip that is still playing is left alone.
			if (this.audioSourceList [sound_id].Source.clip != this.getUISoundClipData (clip_name).UIClip) {
				is_different = true;
				this.audioSourceList [sound_id].Source.Stop ();
			}

			// Passing the stored slot to Play keeps the handle bound to the same pool index
			// instead of taking a new free one; a clip that has ended is played again there.
			if (this.audioSourceList [sound_id].IsPausing || is_different || !this.audioSourceList [sound_id].Source.isPlaying) {
				Play (this.getUISoundClipData (clip_name).UIClip, volume, loop, fade_in, pitch, audio_type, sound_id);
			}
		}else {
			sound_id = Play(getUISoundClipData(clip_name).UIClip, volume, loop, fade_in, pitch, audio_type);
			// If Play found no free slot the handle stays unbound, so its next call tries again.
			if (sound_id >= 0) {
				this.slotKeyHandleList[handle_id] = sound_id;
			}
		}

	}
	///////////////////////////////////////////////////////////////////////////////
	public int PlayUIClip(UISoundClipEnum clip_name, float fade_in = 0.0f, bool loop = false, float volume = 1.0f, float pitch = 1.0f, SoundClipData.ClipType audio_type = SoundClipData.ClipType.SE)
	{
		// Returns the slot index or -1 and binds no handle, so the slot becomes free for others
		// once its clip finishes.
		return Play (getUISoundClipData (clip_name).UIClip, volume, loop, fade_in, pitch, audio_type);
	}	

	///////////////////////////////////////////////////////////////////////////////
	public void StopUIClip(string handle_id, float fade_out = 0.0f) {
		int sound_id = 0;
		if (this.slotKeyHandleList.TryGetValue (handle_id, out sound_id)) {			
			// Stop fades only looping sources, so a non-looping slot stops at once even when
			// fade_out is set.
			this.Stop(sound_id, fade_out);
			// Removing the binding returns the index to the set that getAvailableSlot can choose
			// from.
			this.slotKeyHandleList.Remove (handle_id);
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	public void PlayUIClipSyncWithUITransition(string handle_id, UISoundClipEnum clip_name, DRANETECTransition trans_obj, bool loop = false, float volume = 1.0f)
	{
		float fade_in = 0f;
		int sound_id = -1;
		// The clip is played as BGM with no fade and pitch 1. Unlike PlayUIClip, a bound slot that
		// is still playing keeps its current clip even when clip_name differs.
		if (this.slotKeyHandleList.ContainsKey (handle_id)) {
			sound_id = this.slotKeyHandleList [handle_id];
			if (this.audioSourceList [sound_id].IsPausing || !this.audioSourceList [sound_id].Source.isPlaying) {
				Play (this.getUISoundClipData (clip_name).UIClip, volume, loop, fade_in, 1.0f, SoundClipData.ClipType.BGM, sound_id);
			}
		}else {
			sound_id = Play(getUISoundClipData(clip_name).UIClip, volume, loop, fade_in, 1.0f, SoundClipData.ClipType.BGM);
			if (sound_id >= 0) {
				this.slotKeyHandleList[handle_id] = sound_id;
			}
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	public void StopUIClipSyncWithUITransition(string handle_id, DRANETECTransition trans_obj)
	{
		float fade_out = 0f;

		// The fade-out length is the first transition entry's InTransitionTime. With no transition
		// object, or one with no entries, the stop is immediate.
		if (trans_obj != null && trans_obj.TransitionList.Count > 0) {
			fade_out = trans_obj.TransitionList[0].InTransitionTime;
		}

		int sound_id = 0;

		if (this.slotKeyHandleList.TryGetValue (handle_id, out sound_id)) {
			this.Stop(sound_id, fade_out);
			this.slotKeyHandleList.Remove (handle_id);
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	//SYSTEM
	public void RegisterSoundClipData(SoundClipData snd_data) {
		// A registered source gets the current mute and gain of its type when it is added, so it
		// matches the pool slots. After that, Mute, SetVolume, Pause, Resume and StopAll reach it
		// through soundClipDataList.
		if (snd_data != null) {
			HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Name:{3} Type:{4} BGMMute:{5} SEMute:{6}", DateTime.UtcNow.ToString (), 
				GetType ().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, snd_data.name, snd_data.AudioType.ToString(), isBGMMute, isSEMute), HelperTools.ConsoleColor.WHITE);
			if(snd_data.AudioType == SoundClipData.ClipType.BGM) {
				snd_data.Source.mute = isBGMMute;
				snd_data.Source.volume = snd_data.Volume * currentBGMVolume;
			}else if(snd_data.AudioType == SoundClipData.ClipType.SE) {
				snd_data.Source.mute = isSEMute;
				snd_data.Source.volume = snd_data.Volume * currentSEVolume;
			}
			
			soundClipDataList.Add(snd_data);
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	//SYSTEM
	public void UnRegisterSoundClipData(SoundClipData snd_data) {
		if (snd_data != null) {
			soundClipDataList.Remove(snd_data);
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	public int Play(AudioClip clip, float volume, bool is_loop = false, float fade_in = 0.0f, float pitch = 1.0f, SoundClipData.ClipType audio_type = SoundClipData.ClipType.SE, int slot_id = -1)
	{
		//skip none.
		if (audio_type == SoundClipData.ClipType.NONE) {
			return -1;
		}
		int output_ret = -1;
		int idx = -1;

		//manage the array yourself. find empty and do stuff.
		//do not allow to play over X 
		//otherwise fail sound is allowed.

		if (slot_id > -1) {
			// A given slot_id is used as it is, and whatever that slot is playing gets replaced.
			idx = slot_id;
		} else {
			// Gives -1 when every slot is busy, paused or bound; the sound is then dropped and -1
			// is returned.
			idx = this.getAvailableSlot ();
		}

		if(idx >= 0) {
			audioSourceList[idx].Source.enabled = true;
			audioSourceList[idx].IsPausing = false;
			audioSourceList[idx].Source.clip = clip;
			audioSourceList[idx].Volume = volume;

			if(audio_type == SoundClipData.ClipType.SE) {
				audioSourceList[idx].Source.mute = isSEMute;
				// With a fade, the source starts silent and executeSingleFadeIn raises it. Without
				// one, it goes straight to volume times the SE gain, for example 0.5 × 0.6 = 0.3.
				audioSourceList[idx].Source.volume = (fade_in == 0.0f) ? volume * currentSEVolume : 0.0f;
			}else {
				// Every type other than SE uses the BGM mute flag and gain.
				audioSourceList[idx].Source.mute = isBGMMute;
				audioSourceList[idx].Source.volume = (fade_in == 0.0f) ? volume * currentBGMVolume : 0.0f;
			}

			audioSourceList[idx].Source.loop = is_loop;
			audioSourceList[idx].Source.pitch = pitch;
			audioSourceList[idx].Source.Play();
			// AudioType has to be set before the fade coroutine starts, because that coroutine
			// reads it right away to pick the gain.
			audioSourceList[idx].AudioType = audio_type;

			// The fade coroutine runs on this component, so it needs the object to be active.
			if(fade_in != 0.0f) {
				//to make sure the object is activated.
				StartCoroutine(executeSingleFadeIn(idx, fade_in));
			}

			output_ret = idx;

		}

		return output_ret;
	}

	///////////////////////////////////////////////////////////////////////////////
	public void Stop(int audio_id, float fade_out = 0.0f) {
		//valid index
		if(audio_id < audioSourceList.Count && audio_id >= 0) {

			// Stopping also clears loop, which lets LateUpdate disable the slot once it is no
			// longer playing.
			Action execute = () => {
				audioSourceList[audio_id].Source.Stop();
				audioSourceList[audio_id].Source.loop = false;
			};

			// A fade_out of 0 or a non-looping source stops at once; only a looping source is
			// faded first.
			if(fade_out == 0.0 || !audioSourceList[audio_id].Source.loop) {
				execute();
			}else {
				// The slot keeps playing during the fade, so getAvailableSlot won't reuse it until
				// the stop runs at the end.
				StartCoroutine(executeSingleFadeOut(audio_id, fade_out, () => { execute(); })); 
			}

		}

	}

	///////////////////////////////////////////////////////////////////////////////
	private IEnumerator executeSingleFadeOut(int idx, float sec, Action complete_cb = null) {

		// Starts from Volume times the current gain of the slot's type. For example, 1.0 × 0.6
		// fading over 2 s has dropped to 0.3 after 1 s.
		ManagerSoundData msd = audioSourceList[idx];

		float counter = 0;

		float cur_volume = msd.Volume * ((msd.AudioType == SoundClipData.ClipType.SE) ? currentSEVolume : currentBGMVolume);
		
		while (true)
		{
			counter += TimeManagerScript.customDeltaTime;
			float val = Mathf.Clamp(counter / sec, 0, 1);
			
			msd.Source.volume = cur_volume * (1- val);					

			// The clamp makes val reach exactly 1 once counter reaches sec, so the loop ends on
			// that frame with the volume at 0.
			if (val == 1.0f) {
				break;
			}
			yield return null;
		}

		if (complete_cb != null) {
			complete_cb();
		}		
		
	}

	///////////////////////////////////////////////////////////////////////////////
	private IEnumerator executeSingleFadeIn(int idx, float sec, Action complete_cb = null) {

		ManagerSoundData msd = audioSourceList[idx];
		
		float counter = 0;
		
		// The target is read once at the start, and this loop writes the slot's volume every frame
		// until it ends, overwriting any SetVolume made in between.
		float cur_volume = msd.Volume * ((msd.AudioType == SoundClipData.ClipType.SE) ? currentSEVolume : currentBGMVolume);

		while (true)
		{
			counter += TimeManagerScript.customDeltaTime;
			float val = Mathf.Clamp(counter / sec, 0, 1);
			
			// For example, a target of 0.6 over 1 s reaches 0.3 halfway through.
			msd.Source.volume = cur_volume * val;
			
			if (val == 1.0f) {
				break;
			}
			yield return null;
		}
		
		if (complete_cb != null) {
			complete_cb();
		}		
	}
	
	///////////////////////////////////////////////////////////////////////////////
	public void StopAll(float fade_out_time = 0.0f) {
		// Stops the enabled pool slots, clearing loop so LateUpdate disables them, and every
		// registered source that has a Source. Handle bindings are left in place.
		Action execute = () => {
			foreach(ManagerSoundData slot in audioSourceList) {
				if(slot.Source.enabled) {
					slot.Source.Stop();
					slot.Source.loop = false;
				}
			}
			foreach(SoundClipData slot in soundClipDataList) {
				if (slot.Source != null) {
					slot.Source.Stop();
				}
			}
		};

		if (fade_out_time == 0.0f) {
			execute();
		}else {
			// With a fade, both gains fall to zero first. executeFadeOut then restores the gain
			// fields before the stop runs, so later sounds play at the user's volumes.
			StartCoroutine(executeFadeOut(fade_out_time, () => execute())); 
		}

	}

	///////////////////////////////////////////////////////////////////////////////
	public void StopAllSE()
	{
		// Only slots whose last Play used SE are stopped. The action is built the same way as in
		// StopAll, but it always runs at once.
		Action execute = () => {
			foreach(ManagerSoundData slot in audioSourceList) {
				
				if(slot.AudioType != SoundClipData.ClipType.SE) {
					continue;
				}
				
				if(slot.Source.enabled) {
					slot.Source.Stop();
					slot.Source.loop = false;
				}
			}
			foreach(SoundClipData slot in soundClipDataList) {
				
				if(slot.AudioType != SoundClipData.ClipType.SE) {
					continue;
				}
				
				if (slot.Source != null) {
					slot.Source.Stop();
				}
			}
		};
		
		execute();
	}	

	///////////////////////////////////////////////////////////////////////////////
	public void Mute(SoundClipData.ClipType audio_type, bool isMute = true , bool force_flag = false) {

		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", DateTime.UtcNow.ToString (), GetType ().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), HelperTools.ConsoleColor.WHITE);
		
		// Without force_flag the stored flags stay unchanged. A type that is already muted returns
		// below; otherwise the mute reaches only the current sources, and Play still follows the
		// stored flag for sounds started later.
		if(force_flag) {
			if(audio_type == SoundClipData.ClipType.SE) {
				isSEMute = isMute;
			}else {
				isBGMMute = isMute;
			}
		}else {
			if(audio_type == SoundClipData.ClipType.BGM && isBGMMute) {
				//already muted
				return;
			}else if(audio_type == SoundClipData.ClipType.SE && isSEMute) {
				//already muted
				return;
			}
		}

		foreach(ManagerSoundData slot in audioSourceList) {

			// NONE reaches every type. With force_flag, NONE is stored into the BGM flag, because
			// only SE is tested above.
			if(audio_type != SoundClipData.ClipType.NONE && slot.AudioType != audio_type ) {
				continue;
			}

			// Disabled slots are skipped; Play sets their mute again from the stored flag when it
			// reuses them.
			if(slot.Source.enabled) {
				slot.Source.mute = isMute;
			}
		}
		foreach(SoundClipData slot in soundClipDataList) {
			
			if(audio_type != SoundClipData.ClipType.NONE && slot.AudioType != audio_type ) {
				continue;
			}
			
			if(slot.Source != null) {
				slot.Source.mute = isMute;
			}
		}
		
	}

	///////////////////////////////////////////////////////////////////////////////
	public void Pause(SoundClipData.ClipType audio_type) {
		foreach(ManagerSoundData slot in audioSourceList) {
			if(audio_type != SoundClipData.ClipType.NONE && slot.AudioType != audio_type ) {
				continue;
			}
			
			if(slot.Source.enabled && slot.Source.isPlaying) {
				// Only sources that are playing now get marked, so that Resume restarts paused
				// sounds and not sounds that had already ended.
				slot.IsPausing = true;
				slot.Source.Pause();
			}
		}
		foreach(SoundClipData slot in soundClipDataList) {
			if(audio_type != SoundClipData.ClipType.NONE && slot.AudioType != audio_type ) {
				continue;
			}

			if(slot.Source != null && slot.Source.isPlaying) {
				slot.IsPausing = true;
				slot.Source.Pause();
			}
		}
	}	

	///////////////////////////////////////////////////////////////////////////////
	public void Resume() {		
		// Resume takes no type, so every slot or source marked by any earlier Pause call is
		// restarted.
		foreach(ManagerSoundData slot in audioSourceList) {
			if(slot.Source.enabled && slot.IsPausing) {
				slot.Source.Play();
				slot.IsPausing = false;
			}
		}
		
		foreach(SoundClipData slot in soundClipDataList) {
			if(slot.Source != null && slot.IsPausing) {
				slot.Source.Play();
				slot.IsPausing = false;
			}
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	public void FadeOut(float sec) {
		if (isFadding) {
			return;
		}

		// executeFadeOut restores the gain fields when it ends, which lets a later FadeIn ramp
		// back up to the original volumes.
		StartCoroutine(executeFadeOut(sec, null)); 
	}

	///////////////////////////////////////////////////////////////////////////////
	public void FadeIn(float sec) {
		if (isFadding) {
			return;
		}
		
		// Ramps every source from 0 up to the current gains, as after a FadeOut.
		StartCoroutine(executeFadeIn(sec, null)); 
	}

	///////////////////////////////////////////////////////////////////////////////
	public void SetVolume(float val, SoundClipData.ClipType audio_type = SoundClipData.ClipType.NONE) {

		// NONE sets both gains.
		if (audio_type == SoundClipData.ClipType.SE) {
			currentSEVolume = val;
		} else if (audio_type == SoundClipData.ClipType.BGM) {
			currentBGMVolume = val;
		} else {
			currentSEVolume = val;
			currentBGMVolume = val;
		}

		foreach(ManagerSoundData slot in audioSourceList) {
			if(audio_type != SoundClipData.ClipType.NONE && slot.AudioType != audio_type ) {
				continue;
			}

			if(slot.Source.enabled) {
				// Each enabled slot gets its own Volume times the new gain, for example 0.5 × 0.8
				// = 0.4. With NONE, every slot uses val whatever its type.
				slot.Source.volume = slot.Volume * val;
			}
		}
		
		foreach(SoundClipData slot in soundClipDataList) {
			if(audio_type != SoundClipData.ClipType.NONE && slot.AudioType != audio_type ) {
				continue;
			}
			
			if(slot.Source != null) {
				slot.Source.volume = slot.Volume * val;
			}
		}
	}
	
	///////////////////////////////////////////////////////////////////////////////
	private IEnumerator executeFadeOut(float sec, Action complete_cb = null) {
		
		float counter = 0;
		
		// Each type fades from its own gain, and both gains are put back when the fade ends, so
		// sounds played later keep the user's volumes.
		float cur_volume = currentBGMVolume; 
		float cur_se_volume = currentSEVolume; 
		
		isFadding = true;
		while (true)
		{
			counter += TimeManagerScript.customDeltaTime;
			float val = Mathf.Clamp(counter / sec, 0, 1);
			
			// For example, a BGM gain of 0.6 faded over 2 s is 0.45 after 0.5 s.
			SetVolume(cur_volume * (1- val), SoundClipData.ClipType.BGM);					
			SetVolume(cur_se_volume * (1- val), SoundClipData.ClipType.SE);					

			if (val == 1.0f) {
				break;
			}
			
			yield return null;
		}
		
		currentBGMVolume = cur_volume;
		currentSEVolume = cur_se_volume;
		isFadding = false;
		
		if (complete_cb != null) {
			complete_cb();
		}		
	}
	
	///////////////////////////////////////////////////////////////////////////////
	private IEnumerator executeFadeIn(float sec, Action complete_cb = null) {
		
		
		float counter = 0;
		
		// The targets are read at the start. For example, 0.6 over 1 s gives 0.3 halfway, and the
		// ramp ends exactly at the starting gains, so nothing needs restoring.
		float cur_volume = currentBGMVolume; 
		float cur_se_volume = currentSEVolume; 
		
		isFadding = true;
		while (true)
		{
			counter += TimeManagerScript.customDeltaTime;
			float val = Mathf.Clamp(counter / sec, 0, 1);
			
			SetVolume(cur_volume * (val), SoundClipData.ClipType.BGM);					
			SetVolume(cur_se_volume * (val), SoundClipData.ClipType.SE);					

			if (val == 1.0f) {
				break;
			}
			
			yield return null;
		}
		
		isFadding = false;
		
		if (complete_cb != null) {
			complete_cb();
		}		
	}		

	///////////////////////////////////////////////////////////////////////////////
	private int getAvailableSlot() {

		for(int i = 0; i < audioSourceList.Count; i++) {				
			AudioSource source = audioSourceList[i].Source;
			// A paused source has isPlaying false, so paused slots and slots still bound to a
			// handle are kept for their owners.
			if((!source.isPlaying || !source.enabled) && !audioSourceList[i].IsPausing && !slotKeyHandleList.ContainsValue(i)) {
				// The lowest free index wins, so low slots are reused first.
				return i;
			}
		}

		//no source was available...
		return -1;
	}

	///////////////////////////////////////////////////////////////////////////////
	private void LateUpdate() {
		for(int i = 0; i < audioSourceList.Count; i++) {

			AudioSource slot = audioSourceList[i].Source;

			//check if the audio is started &&
			//check if the audio is not looping &&
			//check if the audio is stopped.
			if(slot.enabled && slot.clip != null && !slot.loop && !slot.isPlaying && !audioSourceList[i].IsPausing) {
				// Disabling a finished slot lets Mute, SetVolume and StopAll skip it. Looping and
				// paused slots stay enabled.
				slot.enabled = false;
			}
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	private void OnDisable() {
		
		for (int i = 0; i < audioSourceList.Count; i++) {
			
			AudioSource source = audioSourceList [i].Source;
			
			// The pool's AudioSource components are destroyed and the list is emptied, so no slot
			// index returned earlier stays valid after this.
			Destroy (source);
		}
		
		audioSourceList.Clear ();
	}
}
