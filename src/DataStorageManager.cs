/*
 * Keeps a string-keyed dictionary of game values in memory, fills it from ds.dat under
 * Application.persistentDataPath when Start runs, and writes it back with BinaryFormatter when the
 * app pauses or quits or StoreNow is called. Reads convert the stored object to the requested
 * type, and a missing key yields that type's default. StoreNow adds a _keyinfo array of key names
 * to a copy of the dictionary, and ReStoreNow uses that array to choose which entries to copy
 * back. ImportDataFromJSON and ExportData move a fixed set of user status and game settings values
 * to and from JSON keyed by the hash codes of the enum names, with trophy and character book
 * entries going through UserStatusManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using MiniJSON;

public class DataStorageManager : SingletonNode<DataStorageManager>
{
	/// <summary>
	/// In-memory store keyed by enum names as strings; it stays null until Start runs, so Save,
	/// Read, DeleteKey, ClearCache and Truncate need Start first, while StoreNow checks for null
	/// and returns.
	/// </summary>
	private Dictionary<string, object> storedObject;
	//Save dictionary by serializing
	private BinaryFormatter bf;
	/// <summary>
	/// One MemoryStream is created in Start and reused by every Serialize call rather than made per
	/// call.
	/// </summary>
	private MemoryStream ms;
	/// <summary>
	/// Holds a handle only while StoreNow or ReStoreNow reads or writes ds.dat; both close it
	/// before returning.
	/// </summary>
	private FileStream file;

	public DataStorageManager()
	{
	}

	// Use this for initialization
	void Start () {
		this.storedObject = new Dictionary<string, object> ();

		this.bf = new BinaryFormatter ();
		this.ms = new MemoryStream ();
		// Restoring runs after the empty dictionary exists, because ReStoreNow writes saved
		// entries into it.
		this.ReStoreNow ();
	}

	public void Save(string key, object val){
		// The indexer adds a new key or overwrites an existing one; nothing reaches disk until
		// StoreNow runs.
		storedObject [key] = val;	//Store database
	}

	public T Read<T>(string key){
		//If key exists, then return else return default value
		if (storedObject.ContainsKey (key)) {
			// Convert.ChangeType turns IConvertible values into T, so a long 5 saved by an import
			// reads back as int 5 through Read<int>; a value such as a List<int> is returned only
			// when it already has type T, otherwise the cast throws.
			return (T)Convert.ChangeType (storedObject [key], typeof(T));
		}
		// A missing key gives 0 for int, false for bool and null for lists and other reference
		// types.
		return default(T);
	}
	private byte[] Serialize(object target_obj){
		// BinaryFormatter writes the whole object graph into the shared stream, so every value
		// kept in the dictionary must be of a serializable type.
		this.bf.Serialize (this.ms, target_obj); //Serialize obj into ms
		this.ms.Seek (0, SeekOrigin.Begin);	//point stream to top
		// ToArray copies the stream's entire contents whatever the position set above.
		byte[] ret = this.ms.ToArray (); //Convert stream to byte[]
		this.ms.Flush ();
		return ret;
	}

	private object Deserialize(Stream stm){
		object ret = null;
		// A zero-length stream, which ReStoreNow gets on the first run once OpenOrCreate has made
		// an empty file, yields null instead of reaching the formatter.
		if (stm.Length > 0){
			ret = this.bf.Deserialize(stm);	//read stream
		}
		return ret;
	}

	public void StoreNow(){
		// Covers pause or quit events that arrive before Start has created the dictionary.
		if (this.storedObject == null) {
			//Do nothing if storage is not instantiated yet
			return;
		}
		HelperTools.DebugLog (String.Format ("{0} :p[{1}::{2}] Storing Stored Datas to:{3}",
			DateTime.UtcNow.ToString (), this.GetType ().Name, MethodBase.GetCurrentMethod ().Name,
			Application.persistentDataPath + "/ds.dat"), 0);
		//Duplicate data
		Dictionary<string, object> clone_dict = new Dictionary<string, object>();
		// Copying first means the live dictionary never gains the _keyinfo entry added below.
		foreach (KeyValuePair<string, object> kvp in this.storedObject) {
			clone_dict [kvp.Key] = kvp.Value;
		}
		//Add key info
		var key_info = new string[this.storedObject.Count];
		// Example: with keys A and B stored, the copy becomes {A, B, _keyinfo = ["A", "B"]}, and
		// ReStoreNow later copies back only A and B.
		this.storedObject.Keys.CopyTo (key_info,0);
		clone_dict["_keyinfo"] = key_info;

		//Byte serialization
		var b = Serialize (clone_dict);	//Serialize storedObject
		//Save serialized byte array to file 
		this.file = File.Open(Application.persistentDataPath + "/ds.dat", FileMode.OpenOrCreate);
		// OpenOrCreate above makes ds.dat when it is missing, so the first save needs no existing
		// file.
		this.file.Write(b, 0, b.Length);	//Store 
		this.file.Close ();

		// After writing, the hashed JSON export and the name-to-hash map are both logged through
		// HelperTools.DebugLog.
		HelperTools.DebugLog (String.Format ("{0} :p[{1}::{2}]JSON:{3}\\\nMAP:{4}",
			DateTime.UtcNow.ToString (), this.GetType ().Name, MethodBase.GetCurrentMethod ().Name,
			this.ExportData(), this.ExportDataMap()), 0);
	}

	public void ReStoreNow(){
		HelperTools.DebugLog (String.Format ("{0} :p[{1}::{2}] Restoring Stored Datas from:{3}",
			DateTime.UtcNow.ToString (), this.GetType ().Name, MethodBase.GetCurrentMethod ().Name,
			Application.persistentDataPath + "/ds.dat"), 0);
		//fetch serialized byte data
		this.file = File.Open(Application.persistentDataPath + "/ds.dat", FileMode.OpenOrCreate);
		// The file content is cast to the same dictionary type StoreNow writes; an empty file
		// gives null, which the check below skips.
		Dictionary<string, object> stored_value = (Dictionary<string,object>)this.Deserialize(this.file);//Deserialize
		this.file.Close();
		//store only if data was not null
		if(stored_value != null){
			// The file must come from StoreNow, since a dictionary without _keyinfo makes this
			// indexer throw KeyNotFoundException.
			string[] key_info = (string[])stored_value["_keyinfo"];
			if (key_info != null) {
				foreach (var key in key_info) {
					// Restored entries replace in-memory ones with the same key; keys that exist
					// only in memory stay.
					this.storedObject [key] = stored_value [key]; //override storedObject
				}
			}
		}
	}

	public void ClearCache()
	{
		// Empties the in-memory store only; ds.dat keeps its contents until the next StoreNow
		// writes the emptied dictionary.
		this.storedObject.Clear ();
	}

	public void DeleteKey(string key)
	{
		// Removing an absent key does nothing; the check only guards that case.
		if (this.storedObject.ContainsKey (key)) {
			this.storedObject.Remove (key);
		}
	}

	public void Truncate(){
		// Same effect as ClearCache: memory is cleared, the file is not touched.
		this.storedObject.Clear ();
	}

	void OnApplicationPause(bool pause_status){
		// Unity passes true when the app goes to the background, so saving happens on entering
		// pause, not on resuming.
		if (pause_status == true) {
			this.StoreNow ();
		}
	}

	void OnApplicationQuit(){
		// Quitting is the other automatic save point besides pausing.
		this.StoreNow ();
	}

	/*
	 * Import json string into DataStorage. Some of user settings and status are imported from json to storage.
	 * 
	 * Params
	 *  string in_json
	 *  Action<bool> cb
	 * 
	 * Return(via callback)
	 *  bool representing success/failure
	 */
	public void ImportDataFromJSON(string in_json, Action<bool> cb = null){
		// MiniJSON gives a Dictionary<string, object> for a JSON object, with whole numbers as
		// long and arrays as List<object>; unparsable text or a non-object top level gives null
		// and takes the else branch.
		Dictionary<string,object> obj = Json.Deserialize (in_json) as Dictionary<string,object>;

		if (obj != null) {
			//Unpack Dictionary in dynamic type.
			object v =null;
			// Keys are handled in a fixed order inside one try; a bad value throws, skips every
			// later key and leaves earlier saves in place.
			try{
				// Each JSON key is the decimal text of the enum name's string.GetHashCode,
				// matching the int keys that ExportData writes and Json.Serialize turns into
				// strings.
				string hashed_key;

				//USER_STATUS_MAIN_CHARACTER
				hashed_key = UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_MAIN_CHARACTER.ToString ().GetHashCode ().ToString ();
				if(obj.TryGetValue(hashed_key,out v) == true){
					//json type Integer should be converted to long, but value is integer
					//In this case string should be used for conversion
					if (v is long) {
						// The long is narrowed through its text, so a value above int.MaxValue
						// such as 3000000000 makes int.Parse throw OverflowException, which the
						// catch reports.
						DataStorageManager.Instance.Save (
							UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_MAIN_CHARACTER.ToString (),
							int.Parse(v.ToString ()));
					} else {
						// A present key with the wrong JSON type ends the import through the catch
						// below; absent keys are simply skipped.
						throw new Exception ("Invalid " + UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_MAIN_CHARACTER.ToString () + " json format");
					}
				}

				//USER_STATUS_CHARACTER_LIST
				hashed_key = UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CHARACTER_LIST.ToString ().GetHashCode ().ToString ();
				if(obj.TryGetValue(hashed_key,out v) == true){
					if (v is List<object>) {
						//json type List<object> should be converted to List<int>, but value is each integer
						//In this case string should be used for conversion
						List<int> user_status_character_list = new List<int>();
						// Each element is parsed from its text, so the JSON array [1, 2, 3]
						// becomes List<int> {1, 2, 3}; a non-numeric element throws
						// FormatException.
						foreach (var item in ( v as List<object>)) {
							user_status_character_list.Add (int.Parse(item.ToString ()));
						}
						DataStorageManager.Instance.Save (
							UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CHARACTER_LIST.ToString (),
							user_status_character_list);
					} else {
						throw new Exception ("Invalid " + UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CHARACTER_LIST.ToString () + " json format");
					}
				}
				//USER_STATUS_OWNED_ITEM_LIST
				hashed_key = UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_OWNED_ITEM_LIST.ToString ().GetHashCode ().ToString ();
				if(obj.TryGetValue (hashed_key, out v) == true){
					if (v is List<object>) {
						//json type List<object> should be converted to List<int>, but value is each integer
						//In this case string should be used for conversion
						List<int> owned_item_list = new List<int>();
						// Same element conversion as the character list above.
						foreach (var item in ( v as List<object>)) {
							owned_item_list.Add (int.Parse (item.ToString ()));
						}
						DataStorageManager.Instance.Save (
							UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_OWNED_ITEM_LIST.ToString (),
							owned_item_list);
					} else {
						throw new Exception ("Invalid " + UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_OWNED_ITEM_LIST.ToString () + " json format");
					}
				}
				//USER_STATUS_TOTAL_COIN
				hashed_key = UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_TOTAL_COIN.ToString ().GetHashCode ().ToString ();
				if(obj.TryGetValue(hashed_key, out v) == true){
					//json type Integer should be converted to long, but value is integer
					//In this case string should be used for conversion
					if (v is long) {
						DataStorageManager.Instance.Save (
							UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_TOTAL_COIN.ToString (),
							int.Parse (v.ToString ()));
					} else {
						throw new Exception ("Invalid " + UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_TOTAL_COIN.ToString () + " json format");
					}
				}
				//USER_STATUS_CURRENT_AREA
				hashed_key = UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CURRENT_AREA.ToString ().GetHashCode ().ToString ();
				if(obj.TryGetValue (hashed_key, out v) == true){
					//json type Integer should be converted to long, but value is integer
					//In this case string should be used for conversion
					if (v is long) {
						DataStorageManager.Instance.Save (
							UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CURRENT_AREA.ToString (),
							int.Parse (v.ToString ()));
					} else {
						throw new Exception ("Invalid " + UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CURRENT_AREA.ToString () + " json format");
					}
				}
				//USER_STATUS_CURRENT_STAGE
				hashed_key = UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CURRENT_STAGE.ToString ().GetHashCode ().ToString ();
				if(obj.TryGetValue (hashed_key, out v) == true){
					//json type Integer should be converted to long, but value is integer
					//In this case string should be used for conversion
					if (v is long) {
						DataStorageManager.Instance.Save (
							UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CURRENT_STAGE.ToString (),
							int.Parse (v.ToString ()));
					} else {
						throw new Exception ("Invalid " + UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CURRENT_STAGE.ToString () + " json format");
					}
				}
				//USER_STATUS_TROPHY
				hashed_key = UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_TROPHY.ToString ().GetHashCode ().ToString ();
				if(obj.TryGetValue(hashed_key,out v) == true){
					if (v is List<object>) {
						// Trophy entries are handed one by one to
						// UserStatusManager.SetStageClearData rather than saved in this store.
						List<UserStatusManager.StageClearData> data_list =
							new List<UserStatusManager.StageClearData>();
						foreach (var item in (v as List<object>)) {
							if (item is string) {
								//USER_STATUS TROPHY json format must be string array
								var token = item.ToString ().Split (new char[]{ ';' });
								var data = new UserStatusManager.StageClearData () {
									BestTime = float.Parse (token [2]),
									TrophyList = new int[]{int.Parse(token[3]), int.Parse(token[4]), int.Parse(token[5])}
								};
								UserStatusManager.Instance.SetStageClearData (int.Parse(token [0]), int.Parse(token [1]), data);
							} else {
								throw new Exception ("Invalid " + UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_TROPHY.ToString () + " json format");
							}
						}
					} else {
						throw new Exception ("Invalid " + UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_TROPHY.ToString () + " json format");
					}
				}
				//USER_STATUS_CHARACTER_LIST_BOOK_STATUS
				hashed_key = UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CHARACTER_LIST_BOOK_STATUS.ToString ().GetHashCode ().ToString ();
				if(obj.TryGetValue(hashed_key,out v) == true){
					if (v is List<object>) {
						foreach (var item in (v as List<object>)) {
							if (item is string) {
								//USER_STATUS_CHARACTER_LIST_BOOK_STATUS json format must be string array
								var token = item.ToString ().Split (new char[]{ ';' });
								// Each entry is two ints, "key;value", passed to
								// UpdateCharacterCollection, the same form ExportData writes from
								// CharacterCollectionBookStatus.
								UserStatusManager.Instance.UpdateCharacterCollection (int.Parse (token [0]), int.Parse (token [1]));
							} else {
								throw new Exception ("Invalid " + UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CHARACTER_LIST_BOOK_STATUS.ToString () + " json format");
							}
						}
					} else {
						throw new Exception ("Invalid " + UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CHARACTER_LIST_BOOK_STATUS.ToString () + " json format");
					}
				}
				//USER_ID
				hashed_key = UserStatusManager.UserStatusSaveKeyEnum.USER_ID.ToString ().GetHashCode ().ToString ();
				if(obj.TryGetValue(hashed_key,out v) == true){
					if (v is string) {
						// The user id is kept as a string, with no numeric conversion.
						DataStorageManager.Instance.Save (
							UserStatusManager.UserStatusSaveKeyEnum.USER_ID.ToString (),
							v.ToString ());
					} else {
						throw new Exception ("Invalid " + UserStatusManager.UserStatusSaveKeyEnum.USER_ID.ToString () + " json format");
					}
				}
				/***Game Settings***/
				//GAME_SETTINGS_SOUND_BGM_ENABLE
				hashed_key = GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_ENABLE.ToString ().GetHashCode ().ToString ();
				if(obj.TryGetValue(hashed_key,out v) == true){
					if (v is bool) {
						// bool.Parse of the bool's own text, "True" or "False", gives back the
						// same value.
						DataStorageManager.Instance.Save (
							GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_ENABLE.ToString (),
							bool.Parse (v.ToString ()));
					} else {
						throw new Exception ("Invalid " + GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_ENABLE.ToString () + " json format");
					}
				}
				//GAME_SETTINGS_SOUND_SE_ENABLE
				hashed_key = GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_ENABLE.ToString ().GetHashCode ().ToString ();
				if(obj.TryGetValue(hashed_key,out v) == true){
					if (v is bool) {
						DataStorageManager.Instance.Save (
							GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_ENABLE.ToString (),
							bool.Parse (v.ToString ()));
					} else {
						throw new Exception ("Invalid " + GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_ENABLE.ToString () + " json format");
					}
				}
				//GAME_SETTINGS_SOUND_BGM_VOLUME
				hashed_key = GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_VOLUME.ToString ().GetHashCode ().ToString ();
				if(obj.TryGetValue(hashed_key,out v) == true){
					//json type Integer should be converted to long, but value is integer
					//In this case string should be used for conversion
					if (v is long) {
						// Volumes are saved as long, unlike the int status values; Read<int> in
						// ExportData narrows them again through Convert.ChangeType.
						DataStorageManager.Instance.Save (
							GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_VOLUME.ToString (),
							long.Parse (v.ToString ()));
					} else {
						throw new Exception ("Invalid " + GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_VOLUME.ToString () + " json format");
					}
				}
				//GAME_SETTINGS_SOUND_SE_VOLUME
				hashed_key = GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_VOLUME.ToString ().GetHashCode ().ToString ();
				if(obj.TryGetValue(hashed_key,out v) == true){
					//json type Integer should be converted to long, but value is integer
					//In this case string should be used for conversion
					if (v is long) {
						DataStorageManager.Instance.Save (
							GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_VOLUME.ToString (),
							long.Parse (v.ToString ()));
					} else {
						throw new Exception ("Invalid " + GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_VOLUME.ToString () + " json format");
					}
				}
				//GAME_SETTINGS_OPERATION_REVERSED_FLICK_ENABLE
				hashed_key = GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_OPERATION_REVERSED_FLICK_ENABLE.ToString ().GetHashCode ().ToString ();
				if(obj.TryGetValue(hashed_key,out v) == true){
					if (v is bool) {
						DataStorageManager.Instance.Save (
							GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_OPERATION_REVERSED_FLICK_ENABLE.ToString (),
							bool.Parse (v.ToString ()));
					} else {
						throw new Exception ("Invalid " + GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_OPERATION_REVERSED_FLICK_ENABLE.ToString () + " json format");
					}
				}
			}catch (Exception e){
				// The error is logged and the callback gets true, as it does for unreadable JSON;
				// false is passed only when no present key failed.
				HelperTools.DebugLog (String.Format ("{0} :p[{1}::{2}] ERROR:{3}",
					DateTime.UtcNow.ToString (), this.GetType ().Name, MethodBase.GetCurrentMethod ().Name,
					e.Message), 0);
				if (cb != null) {
					cb (true);
				}
				return;
			}
		} else {
			//obj is not valid dictionary
			if (cb != null) {
				cb (true);
			}
			return;
		}
		if (cb != null) {
			cb (false);
		}
	}
	/*
	 * Export data to json string
	 */
	public string ExportData(){
		// Keys are the int hash codes of the enum names, the same values ImportDataFromJSON looks
		// up as strings.
		Dictionary<int, object> input_dict = new Dictionary<int, object> ();

		//Export game status data
		input_dict [UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_MAIN_CHARACTER.ToString ().GetHashCode ()] =
			DataStorageManager.Instance.Read<int> (
				UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_MAIN_CHARACTER.ToString ());
		input_dict [UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CHARACTER_LIST.ToString ().GetHashCode ()] =
			DataStorageManager.Instance.Read<List<int>> (
				UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CHARACTER_LIST.ToString ());
		input_dict [UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_OWNED_ITEM_LIST.ToString ().GetHashCode ()] =
			DataStorageManager.Instance.Read<List<int>> (
				UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_OWNED_ITEM_LIST.ToString ());
		input_dict [UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_TOTAL_COIN.ToString ().GetHashCode ()] =
			DataStorageManager.Instance.Read<int> (
				UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_TOTAL_COIN.ToString ());
		input_dict [UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CURRENT_AREA.ToString ().GetHashCode ()] =
			DataStorageManager.Instance.Read<int> (
				UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CURRENT_AREA.ToString ());
		input_dict [UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CURRENT_STAGE.ToString ().GetHashCode ()] =
			DataStorageManager.Instance.Read<int> (
				UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CURRENT_STAGE.ToString ());
		// Trophies and book status are flattened to semicolon-joined strings, so these JSON arrays
		// hold only strings.
		var trophy = DataStorageManager.Instance.Read<List<UserStatusManager.StageClearData>> (
			UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_TROPHY.ToString ());
		var trophy_list = new List<string> ();
		foreach (var item in trophy) {
			// Each trophy string starts with area and stage, followed by whatever
			// StageClearData.Export returns.
			trophy_list.Add (string.Format ("{0};{1};{2}", item.AreaId, item.StageId, item.Export ()));
		}
		input_dict [UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_TROPHY.ToString ().GetHashCode ()] =
			trophy_list;
		var character_collection_book_status = new List<string> ();
		// Book status is taken from UserStatusManager, not from this store.
		foreach (var item in UserStatusManager.Instance.CharacterCollectionBookStatus) {
			character_collection_book_status.Add (string.Format ("{0};{1}", item.Key, item.Value));
		}
		input_dict [UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CHARACTER_LIST_BOOK_STATUS.ToString ().GetHashCode ()] =
			character_collection_book_status;

		//Export game settings data
		input_dict [GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_ENABLE.ToString ().GetHashCode ()] =
			DataStorageManager.Instance.Read<bool> (
				GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_ENABLE.ToString ());

		input_dict [GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_ENABLE.ToString ().GetHashCode ()] =
			DataStorageManager.Instance.Read<bool> (
				GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_ENABLE.ToString ());
		// Volume values saved as long by an import are read here as int.
		input_dict [GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_VOLUME.ToString ().GetHashCode ()] =
			DataStorageManager.Instance.Read<int> (
				GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_VOLUME.ToString ());
		input_dict [GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_VOLUME.ToString ().GetHashCode ()] =
			DataStorageManager.Instance.Read<int> (
				GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_VOLUME.ToString ());
		input_dict [GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_OPERATION_REVERSED_FLICK_ENABLE.ToString ().GetHashCode ()] =
			DataStorageManager.Instance.Read<bool> (
				GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_OPERATION_REVERSED_FLICK_ENABLE.ToString ());

		// MiniJSON writes the int keys as JSON strings, which is why the import compares against
		// hash codes converted to text.
		return Json.Serialize (input_dict);
	}
	/*
	 * Export data map to json string
	 */
	public string ExportDataMap(){
		// Maps each listed enum name to the hash used as its key in ExportData, so the hashed JSON
		// can be matched back to names; StoreNow logs both together.
		Dictionary<string, int> input_map = new Dictionary<string, int> ();

		//Export game status data
		input_map [UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_MAIN_CHARACTER.ToString ()] =
			UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_MAIN_CHARACTER.ToString ().GetHashCode ();
		input_map [UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CHARACTER_LIST.ToString ()] =
			UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CHARACTER_LIST.ToString ().GetHashCode ();
		input_map [UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_OWNED_ITEM_LIST.ToString ()] =
			UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_OWNED_ITEM_LIST.ToString ().GetHashCode ();
		input_map [UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_TOTAL_COIN.ToString ()] =
			UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_TOTAL_COIN.ToString ().GetHashCode ();
		input_map [UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CURRENT_AREA.ToString ()] =
			UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CURRENT_AREA.ToString ().GetHashCode ();
		input_map [UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CURRENT_STAGE.ToString ()] =
			UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_CURRENT_STAGE.ToString ().GetHashCode ();
		input_map [UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_TROPHY.ToString ()] =
			UserStatusManager.UserStatusSaveKeyEnum.USER_STATUS_TROPHY.ToString ().GetHashCode ();

		//Export game settings data
		input_map [GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_ENABLE.ToString ()] =
			GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_ENABLE.ToString ().GetHashCode ();
		input_map [GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_ENABLE.ToString ()] =
			GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_ENABLE.ToString ().GetHashCode ();
		input_map [GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_VOLUME.ToString ()] =
			GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_BGM_VOLUME.ToString ().GetHashCode ();
		input_map [GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_VOLUME.ToString ()] =
			GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_SOUND_SE_VOLUME.ToString ().GetHashCode ();
		input_map [GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_OPERATION_REVERSED_FLICK_ENABLE.ToString ()] =
			GameSettingsAsset.GameSettingsSaveKeyEnum.GAME_SETTINGS_OPERATION_REVERSED_FLICK_ENABLE.ToString ().GetHashCode ();

		return Json.Serialize (input_map);
	}
}
