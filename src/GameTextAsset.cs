/*
 * Stores localized text entries keyed by ID name and language, and converts ASCII digits,
 * uppercase letters and the colon to their full-width forms. GetLocalizationText goes through
 * GetLocalizationData but returns an empty string instead of null when nothing matches. For the
 * conversion, the constructor fills two parallel character lists, and ConvertToBOLD maps each
 * character through them via boldMapConv.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameTextAsset : ScriptableObject
{
	[Serializable]
	public class GameTextData
	{
		public string                     ID;       // name of setting
		public LocalizationTargetEnum     TargetID ;
		public string                     Text;     // Text
	}

	/// <summary>
	/// boldMap and boldMapKey are parallel lists of 37 characters each: ten digits, 26 letters and
	/// the colon. The key at index i converts to the full-width character at the same index. Both
	/// are private and not serialized, so they exist only because the constructor builds them.
	/// </summary>
	List<char> boldMap;
	List<char> boldMapKey;

	[SerializeField]
	private List<GameTextData> gameTextDataList;

	public enum GameTextIDEnum
	{
		STAGE_SCREEN_STARTGAME_MISSION_TEXT                  = 0,
		STAGE_SCREEN_STARTGAME_MISSION_REWARD_TIME_TEXT      = 1,
		STAGE_SCREEN_STARTGAME_MISSION_REWARD_ALLY_DIED_TEXT = 2,
		STAGE_SCREEN_STARTGAME_MISSION_REWARD_ITEM_USED_TEXT = 3,

		STAGE_SCREEN_STARTGAME_MISSION_REWARD_TIME_SHORT_TEXT      = 4,
		STAGE_SCREEN_STARTGAME_MISSION_REWARD_ALLY_DIED_SHORT_TEXT = 5,
		STAGE_SCREEN_STARTGAME_MISSION_REWARD_ITEM_USED_SHORT_TEXT = 6,
		STAGE_SCREEN_CHARACTERSELECT_ITEM_REMAINING_TEXT           = 7,
		STAGE_SCREEN_CLEAR_MISSION_PLAY_AGAIN_QUESTION_TEXT        = 8, 
		STAGE_SCREEN_CLEAR_MISSION_PLAY_NEXT_STAGE_QUESTION_TEXT   = 9,
		HUD_MAIN_GROUP_USER_ID_TEXT                                = 10,
		HUD_MAIN_GROUP_VERSION_TEXT                                = 11,

		// SETTINGS_POPUP_GROUP
		SETTINGS_POPUP_UI_REVERSE_ON_TEXT                          = 12,
		SETTINGS_POPUP_UI_REVERSE_OFF_TEXT                         = 13,
		CHARACTER_COLLECTION_TITLE_TEXT                            = 14,

		// JSON
		TEST_DATA_JSON = 15  ,
		SAVE_DATA_MAPPING_KEY = 16 ,

		// Common
		BUTTON_YES    = 17,
		BUTTON_NO     = 18,
		BUTTON_CANCEL = 19,

		// Quit App
		QUIT_APP_TITLE_TEXT      = 20  ,
		QUIT_APP_DESCRIPTION_TEXT      = 21  ,

		ERROR_DATA_STORE_TITLE_TEXT         = 22 ,
		ERROR_DATA_STORE_SERVER_FAILURE_TEXT  = 23 ,
		ERROR_DATA_RESTORE_TITLE_TEXT       = 24 ,
		ERROR_DATA_RESTORE_SERVER_FAILURE_TEXT = 25 ,
		ERROR_DATA_RESTORE_EMPTY_FIELD_TEXT = 26 ,
		ERROR_DATA_RESTORE_WRONG_PASSWORD   = 27 ,

		SNS_TWITTER_GAME_CLEAR_MESSAGE = 28 ,
		SNS_TWITTER_TITLE_MESSAGE     = 29 ,
	}


	public enum LocalizationTargetEnum
	{
		JP = 0 ,
		US = 1 ,
	}


	public GameTextData GetLocalizationData(GameTextIDEnum id, LocalizationTargetEnum target = LocalizationTargetEnum.JP)
	{
		// Both the ID name and the language must match. JP is used when no target is given, and
		// the first match in list order wins.
		return gameTextDataList.Find(
				x => (x.ID == id.ToString() && x.TargetID == target));
	}

	public string GetLocalizationText(GameTextIDEnum id, LocalizationTargetEnum target = LocalizationTargetEnum.JP)
	{
		GameTextData data = GetLocalizationData( id, target ) ;

		if( data != null )
			return data.Text ;

		// A missing entry comes back as an empty string, so callers can display the result without
		// a null check.
		return string.Empty ;
	}

	public GameTextAsset()
	{
		{
			boldMap = new List<char>();
			boldMap.Add('０');	boldMap.Add('１');	boldMap.Add('２');	boldMap.Add('３');	boldMap.Add('４');
			boldMap.Add('５');	boldMap.Add('６');	boldMap.Add('７');	boldMap.Add('８');	boldMap.Add('９');
			boldMap.Add('Ａ');	boldMap.Add('Ｂ');	boldMap.Add('Ｃ');	boldMap.Add('Ｄ');	boldMap.Add('Ｅ');
			boldMap.Add('Ｆ');	boldMap.Add('Ｇ');	boldMap.Add('Ｈ');	boldMap.Add('Ｉ');	boldMap.Add('Ｊ');
			boldMap.Add('Ｋ');	boldMap.Add('Ｌ');	boldMap.Add('Ｍ');	boldMap.Add('Ｎ');	boldMap.Add('Ｏ');
			boldMap.Add('Ｐ');	boldMap.Add('Ｑ');	boldMap.Add('Ｒ');	boldMap.Add('Ｓ');	boldMap.Add('Ｔ');
			boldMap.Add('Ｕ');	boldMap.Add('Ｖ');	boldMap.Add('Ｗ');	boldMap.Add('Ｘ');	boldMap.Add('Ｙ');
			boldMap.Add('Ｚ');	boldMap.Add('：');
		}
		{
			boldMapKey = new List<char>();
			boldMapKey.Add('0');	boldMapKey.Add('1');	boldMapKey.Add('2');	boldMapKey.Add('3');	boldMapKey.Add('4');
			boldMapKey.Add('5');	boldMapKey.Add('6');	boldMapKey.Add('7');	boldMapKey.Add('8');	boldMapKey.Add('9');
			boldMapKey.Add('A');	boldMapKey.Add('B');	boldMapKey.Add('C');	boldMapKey.Add('D');	boldMapKey.Add('E');
			boldMapKey.Add('F');	boldMapKey.Add('G');	boldMapKey.Add('H');	boldMapKey.Add('I');	boldMapKey.Add('J');
			boldMapKey.Add('K');	boldMapKey.Add('L');	boldMapKey.Add('M');	boldMapKey.Add('N');	boldMapKey.Add('O');
			boldMapKey.Add('P');	boldMapKey.Add('Q');	boldMapKey.Add('R');	boldMapKey.Add('S');	boldMapKey.Add('T');
			boldMapKey.Add('U');	boldMapKey.Add('V');	boldMapKey.Add('W');	boldMapKey.Add('X');	boldMapKey.Add('Y');
			boldMapKey.Add('Z');	boldMapKey.Add(':');
		}
	}

	public string ConvertToBOLD(string str)
	{
		// Each distinct character is collected once, so a string with repeated characters does
		// only one Replace per distinct character.
		Dictionary<char, char> converted = new Dictionary<char, char>();
		foreach (char chr in str)
		{
			if(!converted.ContainsKey(chr))
			converted[chr] = boldMapConv(chr);
		}
		foreach (var item in converted)
		{
			// The replacement outputs are full-width and never appear among the keys, so a later
			// Replace cannot convert an earlier result again. For example, "A1:" becomes "Ａ１：",
			// while lowercase letters stay as they are.
			str = str.Replace(item.Key , item.Value);
		}
		return str;
	}


	private char boldMapConv(char chr_in)
	{
		int idx = boldMapKey.IndexOf(chr_in);
		// A character with no key maps to itself, so its Replace leaves the string unchanged.
		if (idx < 0) return chr_in;
		return boldMap[idx];
	}

}
