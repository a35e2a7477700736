/*
 * Holds a stage table and a per-platform trophy key table in a Unity ScriptableObject asset, and
 * answers lookups into both. Each mission entry is keyed by an area and stage number pair and
 * carries trophy limits, a coin reward, an ally count and optional character unlocks. When the
 * serialized mission list is empty on load, OnEnable fills it from the built-in table in
 * InitializeMaster. Trophy keys are found in two steps, first by platform and then by trophy ID.
 * Both lookups return null when nothing matches, and the trophy list has no built-in defaults.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// As a ScriptableObject, an instance is saved as an asset with both lists serialized into it, so
/// edits made in the Inspector persist and are not overwritten by the built-in table on load.
/// </summary>
public class StageSettingsAsset : ScriptableObject {

	/// <summary>
	/// Nothing in this class reads this enum; its numbers are set explicitly, with the last member
	/// placed well apart from the others at 1000.
	/// </summary>
	public enum GameTrophyEnum
	{
		NONE = 0,
		BEST_TIME = 1, //最速クリア
		BEST_SAVIOUR = 2, //アライ一人も死なない
		BEST_TECHNIQUE = 3, //最高記録のトロフィー
		BE_LUCKY_NEXT_TIME = 1000 //奇跡的に生き残った
	}

	/// <summary>
	/// These are the values GetTrophyIDKey matches against TrophyData.ID; since that field is
	/// serialized and Unity stores enums by integer value, renumbering members would remap keys
	/// already saved in the asset.
	/// </summary>
	public enum TrophyIDEnum
	{
		VISIT_DORTEDOR_SITE = 0,
		VISIT_GARVEVIK_SITE = 1,
		CLEAR_AREA1 = 2,
		CLEAR_AREA2 = 3,
		CLEAR_AREA3 = 4,
		CLEAR_AREA4 = 5,
		CLEAR_AREA5 = 6,
		CLEAR_AREA6 = 7,
		CLEAR_AREA7 = 8,
		CLEAR_AREA8 = 9,
		CLEAR_AREA9 = 10,
		BEST_CLEAR_TIME_AREA1to3 = 11,
		BEST_CLEAR_TIME_AREA1to6 = 12,
		BEST_CLEAR_TIME_AREA1to9 = 13,
	}

	/// <summary>
	/// Selects which TrophySettings entry GetTrophyIDKey searches, so each platform can hold its
	/// own key strings for the same TrophyIDEnum values.
	/// </summary>
	public enum TrophyPlatformIDEnum
	{
		PLAY_SERVICE = 0,
		GAME_CENTER = 1
	}
	
	/// <summary>
	/// Serialized so the table lives in the asset; OnEnable rebuilds it from InitializeMaster only
	/// when it has no entries, so edited rows survive later loads.
	/// </summary>
	[SerializeField]
	private List<MissionParameterData> missionParameterData;
	
	/// <summary>
	/// Nothing in this class assigns this list, so its entries come only from the serialized asset;
	/// because lookups take the first entry with a matching PlatformID, a second entry for the same
	/// platform is never reached.
	/// </summary>
	[SerializeField]
	private List<TrophySettings> trophySettingsList;
	
	/// <summary>
	/// One row of the stage table, found by the AreaID and StageID pair that
	/// GetMissionParameterData matches on; both default to 0, so a row that omits them is stage 0
	/// of area 0.
	/// </summary>
	[System.Serializable]
	public class MissionParameterData
	{
		/// <summary>
		/// Defaults to null, but every row built by InitializeMaster sets it.
		/// </summary>
		public RewardConditionData TrophyConditions = null;

		public int AreaID = 0;
		public int StageID = 0;

		public int CoinReward = 0;
		public int NumberOfAllies = 0;
		/// <summary>
		/// Characters granted by the stage; the built-in table leaves it null, not empty, for
		/// stages that grant none.
		/// </summary>
		public List<CharacterAssetManager.CharacterNameEnum> CharacterReward = null;
	}
	
	/// <summary>
	/// Binds one platform to its list of trophy keys; GetTrophyIDKey picks it by PlatformID.
	/// </summary>
	[System.Serializable]
	public class TrophySettings
	{
		public TrophyPlatformIDEnum PlatformID;
		public List<TrophyData> TrophyList = null;
	}
	
	[System.Serializable]
	public class TrophyData
	{
		public TrophyIDEnum ID;
		/// <summary>
		/// The platform-specific key string for this trophy, returned unchanged by GetTrophyIDKey.
		/// </summary>
		public string TROPHYKEY;
	}

	/// <summary>
	/// Per-stage limits named as maximums for time played, allies lost and items used; nothing in
	/// this class compares against them, and any field a row leaves out stays at 0.
	/// </summary>
	[System.Serializable]
	public class RewardConditionData
	{
		public float MaxPlayedTime = 0;
		public int MaxDeadAllies = 0;
		public int MaxUsedItems = 0;
	}
	
	/*****************************************************************************
	/* メソッド
	/*****************************************************************************/
	void OnEnable()
	{
		// Runs when Unity loads or enables the asset; the table is built only when the serialized
		// list holds no entries, so a filled asset keeps its own values.
		if (missionParameterData.Count == 0)
		{
			InitializeMaster();
		}
	}
	/// <summary>
	/// Being public, it can also be called directly; each call drops the current list, including
	/// any Inspector edits, and replaces it with the built-in table.
	/// </summary>
	public void InitializeMaster()
	{
		// Builds 55 rows: areas 0 to 8 each get stages 0 to 5, and area 8 also gets stage 6.
		// Stages 1, 3 and 5, plus area 8 stage 6, each grant one character; the rest leave
		// CharacterReward null. Limits grow with the area: MaxDeadAllies first appears at 1 in
		// area 2 and reaches 10 at area 8 stage 6, while MaxUsedItems is 1 from area 4 stage 3
		// onward.
		missionParameterData = new List<MissionParameterData>()
		{
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 15}, CoinReward = 5, NumberOfAllies = 3},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 15}, StageID = 1, CoinReward = 5, NumberOfAllies = 3, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.RIZA}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 20}, StageID = 2, CoinReward = 10, NumberOfAllies = 4},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 20}, StageID = 3, CoinReward = 8, NumberOfAllies = 4, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.MINA}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 25}, StageID = 4, CoinReward = 8, NumberOfAllies = 5},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 50}, StageID = 5, CoinReward = 30, NumberOfAllies = 5, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.CHUGI}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 30}, AreaID = 1, CoinReward = 12, NumberOfAllies = 6},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 40}, AreaID = 1, StageID = 1, CoinReward = 12, NumberOfAllies = 6, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.ZOORU}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 30}, AreaID = 1, StageID = 2, CoinReward = 25, NumberOfAllies = 7},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 35}, AreaID = 1, StageID = 3, CoinReward = 14, NumberOfAllies = 7, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.KUMI}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 35}, AreaID = 1, StageID = 4, CoinReward = 14, NumberOfAllies = 7},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 55}, AreaID = 1, StageID = 5, CoinReward = 40, NumberOfAllies = 7, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.MAMU}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 45, MaxDeadAllies = 1}, AreaID = 2, CoinReward = 18, NumberOfAllies = 7},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 45, MaxDeadAllies = 1}, AreaID = 2, StageID = 1, CoinReward = 18, NumberOfAllies = 7, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.MINTO}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 45, MaxDeadAllies = 1}, AreaID = 2, StageID = 2, CoinReward = 30, NumberOfAllies = 8},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 40, MaxDeadAllies = 1}, AreaID = 2, StageID = 3, CoinReward = 20, NumberOfAllies = 8, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.MOTA}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 55, MaxDeadAllies = 1}, AreaID = 2, StageID = 4, CoinReward = 20, NumberOfAllies = 8},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 75, MaxDeadAllies = 1}, AreaID = 2, StageID = 5, CoinReward = 60, NumberOfAllies = 8, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.KONGU}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 65, MaxDeadAllies = 1}, AreaID = 3, CoinReward = 25, NumberOfAllies = 9},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 60, MaxDeadAllies = 1}, AreaID = 3, StageID = 1, CoinReward = 25, NumberOfAllies = 9, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.REN}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 55, MaxDeadAllies = 1}, AreaID = 3, StageID = 2, CoinReward = 45, NumberOfAllies = 9},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 60, MaxDeadAllies = 1}, AreaID = 3, StageID = 3, CoinReward = 28, NumberOfAllies = 9, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.SAIRESU}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 55, MaxDeadAllies = 1}, AreaID = 3, StageID = 4, CoinReward = 28, NumberOfAllies = 9},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxPlayedTime = 85, MaxDeadAllies = 1}, AreaID = 3, StageID = 5, CoinReward = 80, NumberOfAllies = 9, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.MAAKU}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 2, MaxPlayedTime = 70}, AreaID = 4, CoinReward = 30, NumberOfAllies = 10},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 2, MaxPlayedTime = 60}, AreaID = 4, StageID = 1, CoinReward = 30, NumberOfAllies = 10, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.REIRA}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 2, MaxPlayedTime = 55}, AreaID = 4, StageID = 2, CoinReward = 55, NumberOfAllies = 10},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 3, MaxPlayedTime = 70, MaxUsedItems = 1}, AreaID = 4, StageID = 3, CoinReward = 35, NumberOfAllies = 10,  CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.NIINA}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 3, MaxPlayedTime = 55, MaxUsedItems = 1}, AreaID = 4, StageID = 4, CoinReward = 35, NumberOfAllies = 10},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 3, MaxPlayedTime = 60, MaxUsedItems = 1}, AreaID = 4, StageID = 5, CoinReward = 100, NumberOfAllies = 10,  CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.SARA}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 4, MaxPlayedTime = 70, MaxUsedItems = 1}, AreaID = 5, CoinReward = 38, NumberOfAllies = 10},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 4, MaxPlayedTime = 60, MaxUsedItems = 1}, AreaID = 5, StageID = 1, CoinReward = 38, NumberOfAllies = 10, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.ZEN}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 4, MaxPlayedTime = 50, MaxUsedItems = 1}, AreaID = 5, StageID = 2, CoinReward = 70, NumberOfAllies = 10},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 4, MaxPlayedTime = 80, MaxUsedItems = 1}, AreaID = 5, StageID = 3, CoinReward = 42, NumberOfAllies = 11, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.KEN}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 4, MaxPlayedTime = 70, MaxUsedItems = 1}, AreaID = 5, StageID = 4, CoinReward = 42, NumberOfAllies = 11},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 4, MaxPlayedTime = 75, MaxUsedItems = 1}, AreaID = 5, StageID = 5, CoinReward = 200, NumberOfAllies = 11, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.ZAKKU}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 4, MaxPlayedTime = 60, MaxUsedItems = 1}, AreaID = 6, CoinReward = 50, NumberOfAllies = 11},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 4, MaxPlayedTime = 55, MaxUsedItems = 1}, AreaID = 6, StageID = 1, CoinReward = 50, NumberOfAllies = 11, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.GAASU}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 4, MaxPlayedTime = 50, MaxUsedItems = 1}, AreaID = 6, StageID = 2, CoinReward = 85, NumberOfAllies = 11},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 4, MaxPlayedTime = 70, MaxUsedItems = 1}, AreaID = 6, StageID = 3, CoinReward = 65, NumberOfAllies = 11, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.JYEEN}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 4, MaxPlayedTime = 60, MaxUsedItems = 1}, AreaID = 6, StageID = 4, CoinReward = 65, NumberOfAllies = 11},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 4, MaxPlayedTime = 75, MaxUsedItems = 1}, AreaID = 6, StageID = 5, CoinReward = 250, NumberOfAllies = 11, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.AI}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 5, MaxPlayedTime = 60, MaxUsedItems = 1}, AreaID = 7, CoinReward = 75, NumberOfAllies = 12},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 5, MaxPlayedTime = 85, MaxUsedItems = 1}, AreaID = 7, StageID = 1, CoinReward = 75, NumberOfAllies = 12, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.AASAA}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 5, MaxPlayedTime = 60, MaxUsedItems = 1}, AreaID = 7, StageID = 2, CoinReward = 100, NumberOfAllies = 12},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 5, MaxPlayedTime = 55, MaxUsedItems = 1}, AreaID = 7, StageID = 3, CoinReward = 88, NumberOfAllies = 12, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.JIINA}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 5, MaxPlayedTime = 55, MaxUsedItems = 1}, AreaID = 7, StageID = 4, CoinReward = 88, NumberOfAllies = 12},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 5, MaxPlayedTime = 75, MaxUsedItems = 1}, AreaID = 7, StageID = 5, CoinReward = 350, NumberOfAllies = 12,  CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.BEN}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 5, MaxPlayedTime = 65, MaxUsedItems = 1}, AreaID = 8, CoinReward = 100, NumberOfAllies = 12},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 5, MaxPlayedTime = 60, MaxUsedItems = 1}, AreaID = 8, StageID = 1, CoinReward = 100, NumberOfAllies = 12,  CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.RUISU}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 5, MaxPlayedTime = 55, MaxUsedItems = 1}, AreaID = 8, StageID = 2, CoinReward = 200, NumberOfAllies = 12},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 6, MaxPlayedTime = 60, MaxUsedItems = 1}, AreaID = 8, StageID = 3, CoinReward = 120, NumberOfAllies = 12, CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.EMII}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 6, MaxPlayedTime = 60, MaxUsedItems = 1}, AreaID = 8, StageID = 4, CoinReward = 120, NumberOfAllies = 13},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 6, MaxPlayedTime = 100, MaxUsedItems = 1}, AreaID = 8, StageID = 5, CoinReward = 500, NumberOfAllies = 14,  CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.BUSA}},
			new MissionParameterData{TrophyConditions = new RewardConditionData{MaxDeadAllies = 10, MaxPlayedTime = 210, MaxUsedItems = 1}, AreaID = 8, StageID = 6, CoinReward = 1000, NumberOfAllies = 30,  CharacterReward = new List<CharacterAssetManager.CharacterNameEnum>{CharacterAssetManager.CharacterNameEnum.MEISA}}
		};
	}

	/// <summary>
	/// List.Find scans in order and returns the first row matching both numbers, or null when none
	/// does; with the built-in table, (1, 0) gives the area 1 row with CoinReward 12 and
	/// NumberOfAllies 6, while (9, 0) gives null.
	/// </summary>
	public MissionParameterData GetMissionParameterData(int area_id, int stage_id)
	{
		return missionParameterData.Find(x => x.AreaID == area_id && x.StageID == stage_id);
	}

	public string GetTrophyIDKey(TrophyPlatformIDEnum platform, TrophyIDEnum id)
	{
		// First match wins; with no entry for the platform, settings is null and the method falls
		// through to return null.
		TrophySettings settings = trophySettingsList.Find(x => x.PlatformID == platform);

		if (settings != null)
		{
			// The same first-match rule applies within the platform's list, so a trophy ID listed
			// twice always resolves to its earlier key.
			TrophyData data = settings.TrophyList.Find(y => y.ID == id);
			
			if (data != null)
			{
				return data.TROPHYKEY;
			}
		}
		
		// Reached when either the platform or the trophy ID has no entry, so a null result means
		// no key is set up for that pair rather than an error.
		return null;
	}
}
