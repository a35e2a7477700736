/*
 * Holds the master asset references and relays input and messages. Each frame, Update turns one or
 * two touches into tap, pan, zoom and swipe events and broadcasts them to every registered
 * DRANETECEventDispatcher. SendInterStateMessage forwards a keyed message to the child
 * StateMachines of a given type, one per frame. The class also tracks at most one banner ad
 * through OmotePlugin and downloads the announcement list. Awake creates the dispatcher list, so
 * it must run before any dispatcher registers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Stores all static reference resources as a MasterAsset Resource. As most resources will be
/// serialized into a string, most of the recurring uses of resources is by ID. Does not control
/// high level States but may forward state change message to components which reference it.
/// </summary>
public class GameRoot : SingletonNode<GameRoot> {

	#region PUBLIC_PROPERTIES

	//
	// Master Asset Definitions
	//

	public CharacterAssetManager MasterCharacter;
	public GameSettingsAsset MasterGameSettings;
	public GameTextAsset MasterGameText;
	public ShopConversationAsset MasterShopConversation;
	public ShopItemListAsset MasterShopItemList;
	public StageSettingsAsset MasterStageSettings;
	public SpriteAsset MasterSprite;

	#endregion
	#region PRIVATE_PROPERTIES

	// For Inter-State Communication
	private StateMachine[] listOfStates;

	// For Promotional Info
	private List<Dictionary<string, object>> infoListData;

	private List<DRANETECEventDispatcher> dispatcherList;

	/// <summary>
	/// Finger spacing and midpoint captured when the second touch begins. Every zoom factor in that
	/// gesture is relative to them.
	/// </summary>
	private float origTapDistance = 0f;
	private Vector2 origCenterTapPos = Vector2.zero;

	private Vector2 pivotPoint = Vector2.zero;
	/// <summary>
	/// Set once the first finger moves. On release it decides whether the touch counts as a tap or
	/// a swipe.
	/// </summary>
	private bool isPanned = false;

	/// <summary>
	/// Single slot for the live banner handle, so ShowAdds can remove the previous banner before
	/// creating a new one.
	/// </summary>
	private AdViewPromise[] promise = new AdViewPromise[1];

	/// <summary>
	/// Start positions of up to two fingers, matching the two-touch limit in Update.
	/// </summary>
	private Vector2[] oldTapPos = new Vector2[2];

	#endregion

	#region MONOBEHAVIOUR_METHOD

	void Awake(){

		dispatcherList = new List<DRANETECEventDispatcher>();
		// Passing true includes inactive children. The array is collected once, so state machines
		// added later are not reached.
		listOfStates = GetComponentsInChildren<StateMachine>(true);
	}
		
	// Inter-State Communication
	public void RegisterDispatchers(DRANETECEventDispatcher cur_dispatcher){
		if(!dispatcherList.Contains(cur_dispatcher)){
			dispatcherList.Add(cur_dispatcher);
		}
	}

	public void UnRegisterDispatchers(DRANETECEventDispatcher cur_dispatcher){
		if(dispatcherList.Contains(cur_dispatcher)){
			dispatcherList.Remove(cur_dispatcher);
		}
	}

	/// <summary>
	/// Yields a frame after each matching machine, so three matches take three frames to deliver.
	/// Machines not of type T are skipped without waiting.
	/// </summary>
	private IEnumerator enumSendInterStateMessage<T>(string key, object data){
		foreach(StateMachine sm in listOfStates){
			if(sm is T){
				sm.MessageCurrentState<T>(key, data);
				yield return null;
			}
		}
	}

	public void SendInterStateMessage<T>(string key, object data = null) where T : StateMachine {
		StartCoroutine(enumSendInterStateMessage<T>(key, data));
	}

	public void Update(){

		// Ignores gestures with no fingers or with three or more.
		if(Input.touchCount > 2 || Input.touchCount <= 0){
			// Don't Do Anything
			return;
		}

		for(int i=0; i<Input.touchCount; ++i){
			// Records each finger's start position when it begins. Only the first finger sends the
			// tap and pan start events and clears isPanned.
			if(Input.touches[i].phase == TouchPhase.Began){
				this.oldTapPos[i] = Input.touches[i].position;
				if(i==0){
					this.SendTapping(this.oldTapPos[0], true);
					this.SendPanning(this.oldTapPos[0], true);
					isPanned = false;
				}
			}
		}

		// Double Touch Indicates Zooming
		if(Input.touchCount == 2){

			// Spacing and midpoint come from the recorded start positions of both fingers. A zoom
			// factor of 1 marks the start of the gesture.
			if(Input.touches[1].phase == TouchPhase.Began){
				this.origTapDistance = Vector2.Distance(oldTapPos[0], oldTapPos[1]);	
				this.origCenterTapPos = (oldTapPos[0] + oldTapPos[1])/2f;
				SendZooming(1f, this.origCenterTapPos, true);
			}

			// A factor is sent only while both fingers move. Fingers that started 100 pixels apart
			// and are now 150 apart give 1.5, always around the original midpoint.
			if(Input.touches[0].phase == TouchPhase.Moved && Input.touches[1].phase == TouchPhase.Moved){
				float newTpDist = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
				if(newTpDist != origTapDistance){
					SendZooming((newTpDist/this.origTapDistance), this.origCenterTapPos, false);
				}
			}

		}else{

			// Sends the total offset from the start position, not the per-frame delta. A finger
			// that started at (100,200) and is now at (130,200) sends (30,0).
			if(Input.touches[0].phase == TouchPhase.Moved){
				this.SendPanning(Input.touches[0].position - oldTapPos[0], false);
				isPanned = true;
			}else if(Input.touches[0].phase == TouchPhase.Ended){
				// A release without movement is a tap at the release point. Otherwise the whole
				// displacement since the start is sent as a swipe.
				if(!isPanned){
					this.SendTapping(Input.touches[0].position, false);
				}else{
					SendSwipe(Input.touches[0].position - oldTapPos[0]);
				}

			}

		}

	}

	public void SendTapping(Vector2 target, bool is_start){
		foreach(DRANETECEventDispatcher ced in this.dispatcherList){
			ced.Tapping(target, is_start);
		}
	}

	public void SendPanning(Vector2 target, bool is_start){
		foreach(DRANETECEventDispatcher ced in this.dispatcherList){
			ced.Panning(target, is_start);
		}
	}

	// center is the center point of the original two-touch in pixels
	public void SendZooming(float zoom_factor, Vector2 center, bool is_start){
		foreach(DRANETECEventDispatcher ced in this.dispatcherList){
			ced.Zooming(zoom_factor, center, is_start);
		}
	}

	public void SendSwipe(Vector2 target){
		foreach(DRANETECEventDispatcher ced in this.dispatcherList){
			ced.Swipe(target);
		}
	}

	public void ShowAdds(){

		if(SingletonNode<UserStatusManager>.Instance.GetUserID() == null){
			return;
		}

		// On success, InitOmotenashi calls ShowAdds, which shows a banner. Control then returns
		// here, and the code below removes that banner and replaces it.
		if(!SingletonNode<UserStatusManager>.Instance.IsOmotenashiInitialized){
			InitOmotenashi();
		}

		if(this.promise[0] != null){
			this.promise[0].remove();
		}
		this.promise[0] = OmotePlugin.ShowAdAutoSize("BANNER", "BOTTOM", 3, 1);

	}

	public void HideAdds(){

		if(this.promise[0] != null){
			this.promise[0].remove();
			this.promise[0] = null;
		}

	}

	/// <summary>
	/// The Announcement Data
	/// </summary>
	/// <returns>The announcement info data.</returns>
	public List<Dictionary<string, object>> GetAnnouncementInfoData(){
		// Null until the first fetch callback runs. After that it holds the list from the latest
		// attempt, which is empty after a failure.
		return(infoListData);
	}

	/// We will try to announce the list of info regardless if we fetched something successfully in a prior try
	/// This will not affect the onNotifying.. as per the main assumption.
	public void FetchAnnouncementInfoData(System.Action<bool> complete_cb){
		
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]************************GET ANNOUNCE INFO********************************", 
			System.DateTime.UtcNow,
			GetType().Name,
			System.Reflection.MethodBase.GetCurrentMethod().Name
		));

		CommunicationEngine ce = new CommunicationEngine(this);

		var ss_data = new Dictionary<string,object>();

		// The request body carries the project name from settings, page 1 and 20 entries.
		// GetInfoUrl receives the same page and limit.
		ss_data["api"] = SingletonNode<GameRoot>.Instance.MasterGameSettings.GetSettingData(GameSettingsAsset.GameSettingEnum.SUB_PROJECT_NAME);
		ss_data["page"] = 1;
		ss_data["limit"] = 20;

		StartCoroutine(
			ce.PostJsonData(
				// From Source Code
				SingletonNode<CommunicationManager>.Instance.GetInfoUrl(1, 20),
				// Read from user's account
				MiniJSON.Json.Serialize(ss_data),
				// Complete Callback
				(string data, bool is_error)=>{
					HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Result:{3} is_error:{4}", 
						System.DateTime.UtcNow,
						GetType().Name,
						System.Reflection.MethodBase.GetCurrentMethod().Name,
						data,
						is_error
					));

					infoListData = new List<Dictionary<string, object>>();

					if(!is_error){

						try{

							// Given To Us already in a List
							is_error = true;

							// Expects a JSON array whose first element is an object with status
							// "OK" and a data list. is_error was set to true just before, so a
							// wrong status or missing data reports failure.
							var deserialized_data = MiniJSON.Json.Deserialize(data) as List<object>;
							var real_data = deserialized_data[0] as Dictionary<string,object>;

							if(real_data != null && real_data.ContainsKey("status") && real_data["status"].ToString() == "OK" && real_data.ContainsKey("data")){
								var d_container = real_data["data"] as List<object>;

								foreach(var d in d_container){
									
									HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Type:{3}", 
										System.DateTime.UtcNow,
										GetType().Name,
										System.Reflection.MethodBase.GetCurrentMethod().Name,
										d.GetType()
									));

									// Each item's id must be a JSON string of digits. A numeric or
									// missing id throws inside the try and the whole result
									// becomes an error, but items handled before it stay in
									// infoListData and in the check entries.
									SingletonNode<UserStatusManager>.Instance.AddAnnounceCheckEntry(
										int.Parse((string)(d as Dictionary<string, object>)["id"])
									);

									infoListData.Add(d as Dictionary<string,object>);
								}

								is_error = false;
							}

						}catch(Exception){
							is_error = true;
						}
					}

					if( complete_cb != null ){
						// complete_cb receives true on failure and false on success.
						complete_cb(is_error);
					}
					
				}
			)			
		);

	}


	public void InitOmotenashi(){

		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]************************Initializing Omotenash..........", 
			System.DateTime.UtcNow,
			GetType().Name,
			System.Reflection.MethodBase.GetCurrentMethod().Name
		));
		// The flag is cleared first, so it ends true only after the conversion is sent for a known
		// user.
		SingletonNode<UserStatusManager>.Instance.IsOmotenashiInitialized = false;
		if(SingletonNode<UserStatusManager>.Instance.GetUserID() != null){

			HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]************************INIT OMOTENASHI For USER:{3}********************************", 
				System.DateTime.UtcNow,
				GetType().Name,
				System.Reflection.MethodBase.GetCurrentMethod().Name,
				SingletonNode<UserStatusManager>.Instance.GetUserID()
			));
			OmotePlugin.SendConversion(SingletonNode<UserStatusManager>.Instance.GetUserID());	
			SingletonNode<UserStatusManager>.Instance.IsOmotenashiInitialized = true;
			SingletonNode<GameRoot>.Instance.ShowAdds();

		}else{
			// Without a user id, the viewer id is deleted and the flag stays false.
			OmotePlugin.DeleteAppViewerId();		
		}
	}


	#endregion
}
