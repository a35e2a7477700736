using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The player's status. Every value lives in DataStorageManager under its UserStatusSaveKeyEnum
/// name, so it is written with the save file and travels in a transfer code; the server calls go
/// through CommunicationManager's addresses.
/// </summary>
public class UserStatusManager : SingletonNode<UserStatusManager>
{
	public enum UserStatusSaveKeyEnum
	{
		USER_STATUS_MAIN_CHARACTER,
		USER_STATUS_CHARACTER_LIST,
		USER_STATUS_OWNED_ITEM_LIST,
		USER_STATUS_TOTAL_COIN,
		USER_STATUS_CURRENT_AREA,
		USER_STATUS_CURRENT_STAGE,
		USER_STATUS_TROPHY,
		USER_STATUS_CHARACTER_LIST_BOOK_STATUS,
		USER_ID,
		USER_GUID,
		USER_STATUS_SNS_TROPHY,
		USER_STATUS_ANNOUNCE_CHECK,
		USER_STATUS_IS_RETRYING_CURENT_STAGE,
		USER_STATUS_IS_GAMEPLAY_TUTORIAL_DONE,
		USER_STATUS_IS_BOSS_TUTORIAL_DONE,
	}

	/// <summary>
	/// The best clear of one stage; Export gives "BestTime;trophy1;trophy2;trophy3", the part after
	/// the area and stage ids that DataStorageManager's import reads.
	/// </summary>
	[Serializable]
	public class StageClearData
	{
		public int AreaId;
		public int StageId;
		public float BestTime;
		public int[] TrophyList = new int[3];

		public string Export()
		{
			return string.Format("{0};{1};{2};{3}", BestTime, TrophyList[0], TrophyList[1], TrophyList[2]);
		}
	}

	/// <summary>
	/// The coins a new player starts with.
	/// </summary>
	private const int START_COIN = 100;

	public bool IsOmotenashiInitialized { get; set; }
	public bool IsOFFLINEMode { get; set; }
	public string RestoredUserRawData { get; set; }

	private DataStorageManager storage
	{
		get { return SingletonNode<DataStorageManager>.Instance; }
	}

	/// <summary>
	/// Gives every stored value its starting value, once.
	/// </summary>
	public void LoadUserData()
	{
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name));

		if (storage.Read<string>(UserStatusSaveKeyEnum.USER_GUID.ToString()) == null)
		{
			storage.Save(UserStatusSaveKeyEnum.USER_GUID.ToString(), HelperTools.CreateGUID());
		}
		if (storage.Read<List<StageClearData>>(UserStatusSaveKeyEnum.USER_STATUS_TROPHY.ToString()) == null)
		{
			storage.Save(UserStatusSaveKeyEnum.USER_STATUS_TROPHY.ToString(), new List<StageClearData>());
		}
		if (storage.Read<Dictionary<int, int>>(UserStatusSaveKeyEnum.USER_STATUS_CHARACTER_LIST_BOOK_STATUS.ToString()) == null)
		{
			storage.Save(UserStatusSaveKeyEnum.USER_STATUS_CHARACTER_LIST_BOOK_STATUS.ToString(), new Dictionary<int, int>());
		}
		if (storage.Read<Dictionary<int, long>>(UserStatusSaveKeyEnum.USER_STATUS_SNS_TROPHY.ToString()) == null)
		{
			storage.Save(UserStatusSaveKeyEnum.USER_STATUS_SNS_TROPHY.ToString(), new Dictionary<int, long>());
		}
		if (storage.Read<Dictionary<int, bool>>(UserStatusSaveKeyEnum.USER_STATUS_ANNOUNCE_CHECK.ToString()) == null)
		{
			storage.Save(UserStatusSaveKeyEnum.USER_STATUS_ANNOUNCE_CHECK.ToString(), new Dictionary<int, bool>());
		}
		if (storage.Read<object>(UserStatusSaveKeyEnum.USER_STATUS_TOTAL_COIN.ToString()) == null)
		{
			storage.Save(UserStatusSaveKeyEnum.USER_STATUS_TOTAL_COIN.ToString(), START_COIN);
		}
		if (storage.Read<List<int>>(UserStatusSaveKeyEnum.USER_STATUS_OWNED_ITEM_LIST.ToString()) == null)
		{
			storage.Save(UserStatusSaveKeyEnum.USER_STATUS_OWNED_ITEM_LIST.ToString(), new List<int> { 0, 0 });
		}
		if (storage.Read<List<int>>(UserStatusSaveKeyEnum.USER_STATUS_CHARACTER_LIST.ToString()) == null)
		{
			ReInitUserCharacterList();
		}
	}

	public string GetGUID()
	{
		return storage.Read<string>(UserStatusSaveKeyEnum.USER_GUID.ToString());
	}

	/// <summary>
	/// Null until the server has registered this device.
	/// </summary>
	public string GetUserID()
	{
		return storage.Read<string>(UserStatusSaveKeyEnum.USER_ID.ToString());
	}

	#region SERVER

	/// <summary>
	/// Runs the request and hands on the reply's "data" object, or null and the reason when the
	/// request or the server failed.
	/// </summary>
	private void request(string url, Action<Dictionary<string, object>, string> complete_cb)
	{
		CommunicationEngine ce = new CommunicationEngine(this);
		StartCoroutine(ce.PostJsonData(url, null, (string text, bool is_error) => {
			HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Result:{3} is_error:{4}", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name, text, is_error));

			Dictionary<string, object> reply = is_error ? null : MiniJSON.Json.Deserialize(text) as Dictionary<string, object>;
			if (reply != null && reply.ContainsKey("status") && reply["status"].ToString() == "OK")
			{
				complete_cb(reply["data"] as Dictionary<string, object>, null);
			}
			else
			{
				complete_cb(null, (reply != null && reply.ContainsKey("message")) ? reply["message"] as string : null);
			}
		}));
	}

	/// <summary>
	/// Registers this device and stores the user id the server gives.
	/// </summary>
	public void RegisterUser(Action<bool> complete_cb)
	{
		request(SingletonNode<CommunicationManager>.Instance.GetSignUpUrl(GetGUID(), BundleVersion.android_version_code, BundleVersion.version), (data, message) => {
			if (data != null)
			{
				storage.Save(UserStatusSaveKeyEnum.USER_ID.ToString(), data["user_id"].ToString());
			}
			complete_cb(data == null);
		});
	}

	/// <summary>
	/// Asks the server whether it knows this user on this device; on failure the server's message
	/// is handed on when there is one.
	/// </summary>
	public void CheckUser(Action<bool, string> complete_cb)
	{
		request(SingletonNode<CommunicationManager>.Instance.GetCheckUrl(GetGUID(), BundleVersion.android_version_code, BundleVersion.version, GetUserID()), (data, message) => {
			complete_cb(data == null, message);
		});
	}

	/// <summary>
	/// Uploads the exported save data; the server keeps it under a code and password.
	/// </summary>
	public void StoreData(Action<string, string, bool> complete_cb)
	{
		string save_data = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(storage.ExportData()));
		request(SingletonNode<CommunicationManager>.Instance.GetDataStoreUrl(GetGUID(), BundleVersion.version, GetUserID(), WWW.EscapeURL(save_data)), (data, message) => {
			if (data != null)
			{
				complete_cb(data["code"].ToString(), data["password"].ToString(), false);
			}
			else
			{
				complete_cb(null, null, true);
			}
		});
	}

	/// <summary>
	/// Fetches the save data kept under the code and password: the Base64 data, or the server's
	/// message on failure.
	/// </summary>
	public void ReStoreData(string relation_code, string password, Action<string, bool> complete_cb)
	{
		request(SingletonNode<CommunicationManager>.Instance.GetDataReStoreUrl(GetGUID(), WWW.EscapeURL(relation_code), WWW.EscapeURL(password)), (data, message) => {
			if (data != null)
			{
				complete_cb(data["save_data"].ToString(), false);
			}
			else
			{
				complete_cb(message, true);
			}
		});
	}

	#endregion

	#region ANNOUNCEMENT

	private Dictionary<int, bool> announceCheckList
	{
		get { return storage.Read<Dictionary<int, bool>>(UserStatusSaveKeyEnum.USER_STATUS_ANNOUNCE_CHECK.ToString()); }
	}

	/// <summary>
	/// Records an announcement as unread the first time it is seen.
	/// </summary>
	public void AddAnnounceCheckEntry(int announce_id)
	{
		if (!announceCheckList.ContainsKey(announce_id))
		{
			announceCheckList[announce_id] = false;
		}
	}

	public void UpdateAnnounceCheck(int announce_id, bool is_read)
	{
		announceCheckList[announce_id] = is_read;
	}

	public bool IsNoNewAnnounce()
	{
		return !announceCheckList.ContainsValue(false);
	}

	#endregion

	#region STAGE

	private int lastPlayedArea, lastPlayedStage;

	/// <summary>
	/// The furthest area reached, 0-based.
	/// </summary>
	public int CurrentArea
	{
		get { return storage.Read<int>(UserStatusSaveKeyEnum.USER_STATUS_CURRENT_AREA.ToString()); }
		set { storage.Save(UserStatusSaveKeyEnum.USER_STATUS_CURRENT_AREA.ToString(), value); }
	}

	/// <summary>
	/// The furthest stage reached in CurrentArea, 0-based.
	/// </summary>
	public int CurrentStage
	{
		get { return storage.Read<int>(UserStatusSaveKeyEnum.USER_STATUS_CURRENT_STAGE.ToString()); }
		set { storage.Save(UserStatusSaveKeyEnum.USER_STATUS_CURRENT_STAGE.ToString(), value); }
	}

	/// <summary>
	/// Set once the gameplay tutorial has been shown.
	/// </summary>
	public bool IsGamePlayTutorialFlag
	{
		get { return storage.Read<bool>(UserStatusSaveKeyEnum.USER_STATUS_IS_GAMEPLAY_TUTORIAL_DONE.ToString()); }
		set { storage.Save(UserStatusSaveKeyEnum.USER_STATUS_IS_GAMEPLAY_TUTORIAL_DONE.ToString(), value); }
	}

	/// <summary>
	/// Set once the boss tutorial has been shown.
	/// </summary>
	public bool IsBossTutorialFlag
	{
		get { return storage.Read<bool>(UserStatusSaveKeyEnum.USER_STATUS_IS_BOSS_TUTORIAL_DONE.ToString()); }
		set { storage.Save(UserStatusSaveKeyEnum.USER_STATUS_IS_BOSS_TUTORIAL_DONE.ToString(), value); }
	}

	/// <summary>
	/// True once the final stage (area 9, stage 7) has been cleared.
	/// </summary>
	public bool IsGameCompleted
	{
		get { return findStageClearData(8, 6) != null; }
	}

	private StageClearData findStageClearData(int area_id, int stage_id)
	{
		return storage.Read<List<StageClearData>>(UserStatusSaveKeyEnum.USER_STATUS_TROPHY.ToString()).Find(x => x.AreaId == area_id && x.StageId == stage_id);
	}

	/// <summary>
	/// The stage's best clear; an empty record (no time, no trophies) when it was never cleared.
	/// </summary>
	public StageClearData GetStageClearData(int area_id, int stage_id)
	{
		return findStageClearData(area_id, stage_id) ?? new StageClearData() { AreaId = area_id, StageId = stage_id };
	}

	/// <summary>
	/// The best clear of the stage stored last.
	/// </summary>
	public StageClearData GetLastPlayedStageClearData()
	{
		return GetStageClearData(lastPlayedArea, lastPlayedStage);
	}

	/// <summary>
	/// The sum of the best times of every cleared stage up to and including that one.
	/// </summary>
	public float GetTotalBestTimeUntilNow(int area_id, int stage_id)
	{
		float total = 0f;
		foreach (StageClearData clear_data in storage.Read<List<StageClearData>>(UserStatusSaveKeyEnum.USER_STATUS_TROPHY.ToString()))
		{
			if (clear_data.AreaId < area_id || (clear_data.AreaId == area_id && clear_data.StageId <= stage_id))
			{
				total += clear_data.BestTime;
			}
		}
		return total;
	}

	/// <summary>
	/// Gives the stage's coin reward.
	/// </summary>
	public void AddCoinReward(int area_id, int stage_id)
	{
		int coin = SingletonNode<GameRoot>.Instance.MasterStageSettings.GetMissionParameterData(area_id, stage_id).CoinReward;
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Area:{3} Stage:{4} Coin:{5}", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name, area_id, stage_id, coin));
		AdjustUserCoin(coin);
	}

	#endregion

	#region TROPHY

	private Dictionary<int, long> snsTrophyList
	{
		get { return storage.Read<Dictionary<int, long>>(UserStatusSaveKeyEnum.USER_STATUS_SNS_TROPHY.ToString()); }
	}

	/// <summary>
	/// Keeps the best of the stage's clears: the shortest time and every trophy ever earned.
	/// </summary>
	public void SetStageClearData(int area_id, int stage_id, StageClearData clear_data)
	{
		List<StageClearData> clear_list = storage.Read<List<StageClearData>>(UserStatusSaveKeyEnum.USER_STATUS_TROPHY.ToString());
		StageClearData best = clear_list.Find(x => x.AreaId == area_id && x.StageId == stage_id);
		lastPlayedArea = area_id;
		lastPlayedStage = stage_id;
		if (best == null)
		{
			clear_data.AreaId = area_id;
			clear_data.StageId = stage_id;
			clear_list.Add(clear_data);
			return;
		}
		best.BestTime = Math.Min(best.BestTime, clear_data.BestTime);
		for (int i = 0; i < best.TrophyList.Length; i++)
		{
			best.TrophyList[i] = Math.Max(best.TrophyList[i], clear_data.TrophyList[i]);
		}
	}

	/// <summary>
	/// Records a trophy that is unlocked once, and unlocks it on Google Play when signed in.
	/// </summary>
	public void UpdateSnsTrophy(StageSettingsAsset.TrophyIDEnum trophy_id, bool is_unlocked)
	{
		if (!is_unlocked)
		{
			return;
		}
		snsTrophyList[(int)trophy_id] = 1;
		pushSnsTrophy(trophy_id, 1);
	}

	/// <summary>
	/// Records a best time in milliseconds, the lowest one kept, and submits it when signed in.
	/// </summary>
	public void UpdateSnsTrophy(StageSettingsAsset.TrophyIDEnum trophy_id, long score)
	{
		long best;
		if (!snsTrophyList.TryGetValue((int)trophy_id, out best) || score < best)
		{
			snsTrophyList[(int)trophy_id] = score;
		}
		pushSnsTrophy(trophy_id, snsTrophyList[(int)trophy_id]);
	}

	/// <summary>
	/// Sends every recorded trophy to Google Play, once signed in.
	/// </summary>
	public void PushAllSNSThropyStatus()
	{
		foreach (KeyValuePair<int, long> trophy in snsTrophyList)
		{
			pushSnsTrophy((StageSettingsAsset.TrophyIDEnum)trophy.Key, trophy.Value);
		}
	}

	private void pushSnsTrophy(StageSettingsAsset.TrophyIDEnum trophy_id, long value)
	{
		string trophy_key = SingletonNode<GameRoot>.Instance.MasterStageSettings.GetTrophyIDKey(StageSettingsAsset.TrophyPlatformIDEnum.PLAY_SERVICE, trophy_id);
		if (!PlayGameServices.isSignedIn() || trophy_key == null)
		{
			return;
		}
		if (trophy_id >= StageSettingsAsset.TrophyIDEnum.BEST_CLEAR_TIME_AREA1to3)
		{
			PlayGameServices.submitScore(trophy_key, value);
		}
		else
		{
			PlayGameServices.unlockAchievement(trophy_key, false);
		}
	}

	#endregion

	#region ITEM

	/// <summary>
	/// The cheat HUD's switch: while on, the shop neither checks nor takes coins.
	/// </summary>
	public bool IsUnlimitedMoney { get; set; }

	/// <summary>
	/// The items used by themselves in play; kept for this run only.
	/// </summary>
	private List<ShopItemListAsset.ItemIDEnum> autoEquippedItemList = new List<ShopItemListAsset.ItemIDEnum>();

	/// <summary>
	/// The owned count of each item, indexed by ItemIDEnum.
	/// </summary>
	private List<int> ownedItemList
	{
		get { return storage.Read<List<int>>(UserStatusSaveKeyEnum.USER_STATUS_OWNED_ITEM_LIST.ToString()); }
	}

	public int GetCurrentCoin()
	{
		return storage.Read<int>(UserStatusSaveKeyEnum.USER_STATUS_TOTAL_COIN.ToString());
	}

	public void AdjustUserCoin(int amount)
	{
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Coin:{3} Amount:{4}", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name, GetCurrentCoin(), amount));
		storage.Save(UserStatusSaveKeyEnum.USER_STATUS_TOTAL_COIN.ToString(), GetCurrentCoin() + amount);
	}

	public int GetOwnedItemList(ShopItemListAsset.ItemIDEnum item_id)
	{
		return ownedItemList.Count > (int)item_id ? ownedItemList[(int)item_id] : 0;
	}

	public int GetCurrentBom()
	{
		return GetOwnedItemList(ShopItemListAsset.ItemIDEnum.BOM);
	}

	public int GetCurrentPotion()
	{
		return GetOwnedItemList(ShopItemListAsset.ItemIDEnum.POTION);
	}

	public void AdjustUserItem(ShopItemListAsset.ItemIDEnum item_id, int amount)
	{
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Item:{3} Amount:{4}", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name, item_id, amount));
		while (ownedItemList.Count <= (int)item_id)
		{
			ownedItemList.Add(0);
		}
		ownedItemList[(int)item_id] += amount;
	}

	public bool IsAutoEquippedItem(ShopItemListAsset.ItemIDEnum item_id)
	{
		return autoEquippedItemList.Contains(item_id);
	}

	/// <summary>
	/// Switches the item's auto use and returns the new state.
	/// </summary>
	public bool ToggleAutoEquippedItem(ShopItemListAsset.ItemIDEnum item_id)
	{
		if (!autoEquippedItemList.Remove(item_id))
		{
			autoEquippedItemList.Add(item_id);
		}
		return IsAutoEquippedItem(item_id);
	}

	#endregion

	#region CHARACTER

	/// <summary>
	/// The ids of the characters the player has, the starting hero first.
	/// </summary>
	public List<int> UserCharacterList
	{
		get { return storage.Read<List<int>>(UserStatusSaveKeyEnum.USER_STATUS_CHARACTER_LIST.ToString()); }
	}

	public CharacterAssetManager.CharacterNameEnum GetMainCharacter()
	{
		return (CharacterAssetManager.CharacterNameEnum)storage.Read<int>(UserStatusSaveKeyEnum.USER_STATUS_MAIN_CHARACTER.ToString());
	}

	public void SetMainCharacter(CharacterAssetManager.CharacterNameEnum character_id)
	{
		storage.Save(UserStatusSaveKeyEnum.USER_STATUS_MAIN_CHARACTER.ToString(), (int)character_id);
	}

	/// <summary>
	/// Adds the character once, as a new entry of the character book; true when it was new to the player.
	/// </summary>
	public bool AddCharacterList(CharacterAssetManager.CharacterNameEnum character_id)
	{
		if (UserCharacterList.Contains((int)character_id))
		{
			return false;
		}
		UserCharacterList.Add((int)character_id);
		UpdateCharacterCollection((int)character_id, (int)CharacterCollectionScreenUIListItem.BookStatusEnum.NEW);
		return true;
	}

	/// <summary>
	/// Back to the starting hero alone, who becomes the main character again.
	/// </summary>
	public void ReInitUserCharacterList()
	{
		storage.Save(UserStatusSaveKeyEnum.USER_STATUS_CHARACTER_LIST.ToString(), new List<int> { (int)CharacterAssetManager.CharacterNameEnum.BIISUTO });
		SetMainCharacter(CharacterAssetManager.CharacterNameEnum.BIISUTO);
	}

	/// <summary>
	/// Each character's state in the character book, as a BookStatusEnum value; a character with
	/// no entry is locked.
	/// </summary>
	public Dictionary<int, int> CharacterCollectionBookStatus
	{
		get { return storage.Read<Dictionary<int, int>>(UserStatusSaveKeyEnum.USER_STATUS_CHARACTER_LIST_BOOK_STATUS.ToString()); }
	}

	/// <summary>
	/// Moves the character's book entry on to the status; it never goes back, so an opened entry
	/// stays opened.
	/// </summary>
	public void UpdateCharacterCollection(int character_id, int status)
	{
		int current;
		if (!CharacterCollectionBookStatus.TryGetValue(character_id, out current) || current < status)
		{
			CharacterCollectionBookStatus[character_id] = status;
		}
	}

	#endregion
}
