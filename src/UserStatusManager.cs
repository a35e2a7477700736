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

	#region TROPHY

	private Dictionary<int, long> snsTrophyList
	{
		get { return storage.Read<Dictionary<int, long>>(UserStatusSaveKeyEnum.USER_STATUS_SNS_TROPHY.ToString()); }
	}

	public void SetStageClearData(int area_id, int stage_id, StageClearData clear_data)
	{
		List<StageClearData> clear_list = storage.Read<List<StageClearData>>(UserStatusSaveKeyEnum.USER_STATUS_TROPHY.ToString());
		clear_data.AreaId = area_id;
		clear_data.StageId = stage_id;
		clear_list.RemoveAll(x => x.AreaId == area_id && x.StageId == stage_id);
		clear_list.Add(clear_data);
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

	#region CHARACTER

	/// <summary>
	/// Each character's state in the character book.
	/// </summary>
	public IEnumerable<KeyValuePair<int, int>> CharacterCollectionBookStatus
	{
		get { return storage.Read<Dictionary<int, int>>(UserStatusSaveKeyEnum.USER_STATUS_CHARACTER_LIST_BOOK_STATUS.ToString()); }
	}

	public void UpdateCharacterCollection(int character_id, int status)
	{
		storage.Read<Dictionary<int, int>>(UserStatusSaveKeyEnum.USER_STATUS_CHARACTER_LIST_BOOK_STATUS.ToString())[character_id] = status;
	}

	#endregion
}
