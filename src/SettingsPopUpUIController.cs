/*
 * Drives the settings pop-up for BGM and SE on/off, their volumes and the reversed-flick option.
 * UpdateUI wires the two meters' change callbacks, loads all five values from DataStorageManager
 * and redraws. Each toggle or volume method then updates its field, applies sound settings to
 * SoundManager, saves the value under its key and redraws through validateControl. IsNotUpdatedYet
 * stays set until UpdateUI finishes, and BackButtonEvent refuses to close the pop-up before then.
 */
using UnityEngine;
using System.Reflection;

public class SettingsPopUpUIController : DRANETECController
{
	[SerializeField]
	private DRANETECVolumeMeter bgmMeter;
	[SerializeField]
	private DRANETECVolumeMeter seMeter;
	[SerializeField]
	private UILabel bgmEnableLabel;
	[SerializeField]
	private UILabel seEnableLabel;
	[SerializeField]
	private UILabel reverseFlickEnableLabel;

	/// <summary>
	/// Local copies of the saved settings. validateControl draws the controls only from these
	/// fields, so each setter updates its field first.
	/// </summary>
	private bool bgmEnable = false;
	private bool seEnable = false;
	private int bgmVol = 0;
	private int seVol = 0;
	private bool reverseFlickEnable = false;

	private void onBGMVolChanged(int val)
	{
		VolumeBGM(val);
	}
	/// <summary>
	/// Unlike the BGM handler, this also plays the decide clip on each change before it applies the
	/// new level.
	/// </summary>
	private void onSEVolChanged(int val)
	{
		SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE, 0, false, 1, 1, SoundClipData.ClipType.SE);

		VolumeSE(val);
	}

	public override void UpdateUI()
	{
		// Assigned on every UpdateUI; plain assignment replaces any earlier handler instead of
		// adding a second one.
		bgmMeter.OnValueChangedCB = onBGMVolChanged;
		seMeter.OnValueChangedCB = onSEVolChanged;

		bgmEnable = SingletonNode<DataStorageManager>.Instance.Read<bool>(GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_ENABLE.ToString());
		seEnable = SingletonNode<DataStorageManager>.Instance.Read<bool>(GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_ENABLE.ToString());
		bgmVol = SingletonNode<DataStorageManager>.Instance.Read<int>(GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_VOLUME.ToString());
		seVol = SingletonNode<DataStorageManager>.Instance.Read<int>(GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_VOLUME.ToString());
		reverseFlickEnable = SingletonNode<DataStorageManager>.Instance.Read<bool>(GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_OPERATION_REVERSED_FLICK_ENABLE.ToString());
		validateControl();
		// Cleared last, so a back press that arrives while values are still loading is refused by
		// BackButtonEvent.
		IsNotUpdatedYet = false;
	}

	public void ToggleEnableBGM()
	{
		HelperTools.DebugLog(
			string.Format("{0} :p[{1}::{2}]", 
				System.DateTime.UtcNow, 
				GetType().Name, 
				MethodBase.GetCurrentMethod().Name), 
			(int)HelperTools.DebugLogLevel.LEVEL_0);

		bgmEnable = !bgmEnable;

		// Mute takes the inverse of the flag, so enabling BGM unmutes it.
		SingletonNode<SoundManager>.Instance.Mute(SoundClipData.ClipType.BGM, !bgmEnable, true);

		SingletonNode<DataStorageManager>.Instance.Save(GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_ENABLE.ToString(), bgmEnable);

		validateControl();
	}

	public void ToggleEnableSE()
	{
		HelperTools.DebugLog(
			string.Format("{0} :p[{1}::{2}]", 
				System.DateTime.UtcNow, 
				GetType().Name, 
				MethodBase.GetCurrentMethod().Name), 
			(int)HelperTools.DebugLogLevel.LEVEL_0);

		seEnable = !seEnable;

		SingletonNode<SoundManager>.Instance.Mute(SoundClipData.ClipType.SE, !seEnable, true);

		SingletonNode<DataStorageManager>.Instance.Save(GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_ENABLE.ToString(), seEnable);

		validateControl();
	}

	public void VolumeBGM(int value)
	{
		bgmVol = value;

		// The meter's integer step is divided by 5 for SoundManager, so 3 becomes 0.6 and 5
		// becomes 1.0. The undivided integer is what gets saved and later reloaded.
		SingletonNode<SoundManager>.Instance.SetVolume(bgmVol / 5f, SoundClipData.ClipType.BGM);

		SingletonNode<DataStorageManager>.Instance.Save(GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_VOLUME.ToString(), value);

		validateControl();
	}

	public void VolumeSE(int value)
	{
		seVol = value;

		SingletonNode<SoundManager>.Instance.SetVolume(seVol / 5f, SoundClipData.ClipType.SE);

		SingletonNode<DataStorageManager>.Instance.Save(GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_VOLUME.ToString(), value);

		validateControl();
	}

	/// <summary>
	/// Flips and saves the reversed-flick setting; there is no SoundManager call, only storage and
	/// a redraw.
	/// </summary>
	public void ToggleEnableMiniMap()
	{
		reverseFlickEnable = !reverseFlickEnable;

		SingletonNode<DataStorageManager>.Instance.Save(GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_OPERATION_REVERSED_FLICK_ENABLE.ToString(), reverseFlickEnable);

		validateControl();
	}

	private void validateControl()
	{
		HelperTools.DebugLog(
			string.Format("{0} :p[{1}::{2}]BGM Enable:{3} Vol:{4}  SE Enable:{5} Vol:{6}", 
				System.DateTime.UtcNow, 
				GetType().Name, 
				MethodBase.GetCurrentMethod().Name,
				bgmEnable,
				bgmVol,
				seEnable,
				seVol), 
			(int)HelperTools.DebugLogLevel.LEVEL_0);

		// A disabled channel hides its meter's current widget by setting alpha to 0. Its volume
		// value is kept and is still drawn by SetVal below.
		bgmMeter.curWidget.alpha = bgmEnable ? 1 : 0;
		seMeter.curWidget.alpha = seEnable ? 1 : 0;
		bgmEnableLabel.text = bgmEnable ? "ON":"OFF";
		seEnableLabel.text = seEnable ? "ON":"OFF";
		// The reversed-flick label uses localized text, unlike the fixed ON/OFF strings above.
		reverseFlickEnableLabel.text = reverseFlickEnable ? SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.SETTINGS_POPUP_UI_REVERSE_ON_TEXT) : SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.SETTINGS_POPUP_UI_REVERSE_OFF_TEXT);
		bgmMeter.SetVal(bgmVol);
		seMeter.SetVal(seVol);
	}

	public void BackButtonEvent()
	{
		HelperTools.DebugLog(
			string.Format("{0} :p[{1}::{2}]Back Button Triggered!", 
				System.DateTime.UtcNow, 
				GetType().Name, 
				MethodBase.GetCurrentMethod().Name), 
			(int)HelperTools.DebugLogLevel.LEVEL_0);

		if(IsNotUpdatedYet)
		{
			HelperTools.DebugLog(
				string.Format("{0} :p[{1}::{2}]Preventing Back Button Triggered!", 
					System.DateTime.UtcNow, 
					GetType().Name, 
					MethodBase.GetCurrentMethod().Name), 
				(int)HelperTools.DebugLogLevel.LEVEL_1);
			return;
		}

		// Closing is handed to the SettingsPopUpUIEvent on the same GameObject, which pushes
		// OnBack.
		var comp = GetComponent<SettingsPopUpUIEvent>();
		comp.BackButton();
	}
}
