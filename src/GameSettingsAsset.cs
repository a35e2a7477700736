/*
 * Stores string settings entered in the inspector as ID/Text pairs and looks them up by
 * GameSettingEnum. A lookup returns the Text of the first entry whose ID equals the enum member's
 * name, or null when no entry matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameSettingsAsset : ScriptableObject
{
	public enum GameSettingEnum
	{
        PROJECT_NAME               = 0,
        SUB_PROJECT_NAME               = 1,
	    SERVER_PROTOCOL = 2,
	    USER_CREATE_URL = 3,
	    USER_CREATE_PARAM = 4,
	    USER_CHECK_URL = 5,
	    USER_CHECK_PARAM = 6,
	    COM_INFO_URL = 7,
	    COM_INFO_URL_PARAM = 8,
		CONFIG_DNS_DEV = 9,
		CONFIG_DNS_STG = 10,
		CONFIG_DNS_PROD = 11,

		USER_DATA_RESTORE_URL = 12,
	    USER_DATA_RESTORE_PARAM = 13,

		USER_DATA_STORE_URL = 14,
		USER_DATA_STORE_PARAM = 15,

		USER_AGREEMENT_URL = 16 ,

	    CUSTOMER_SUPPORT_URL = 17 ,
	}


	/// <summary>
	/// Only the first member has an explicit value, so the rest follow as 1 through 4 in
	/// declaration order.
	/// </summary>
	public enum GameSettingsSaveKeyEnum
	{
		// Sound Settings
		GAME_SETTINGS_SOUND_BGM_ENABLE = 0,
		GAME_SETTINGS_SOUND_SE_ENABLE,
		GAME_SETTINGS_SOUND_BGM_VOLUME,
		GAME_SETTINGS_SOUND_SE_VOLUME,

		// Operation Settings
		GAME_SETTINGS_OPERATION_REVERSED_FLICK_ENABLE,
	}

	[Serializable]
	public class GameSettingData
	{
		public string     ID;     // name of setting
		public string     Text;   // Text
	}

	[SerializeField]
	private List<GameSettingData> gameSettingList;

	public string GetSettingData( GameSettingEnum id )
	{
		string retText = null ;
		GameSettingData data =
			gameSettingList.Find(
				x => x.ID == id.ToString() );

		if( data != null )
			retText = data.Text ;

		return retText;
	}
}
