/*
 * Loads and tears down stage prefabs, and answers which character each stage rewards. Start seeds
 * the selected area and stage from UserStatusManager and fills the reward table, which the lookup
 * methods filter by area and stage pairs. StartGame is the entry point for play. It hides ads and,
 * when a stage is already active, runs the KillGamePlay coroutine. Only after that teardown calls
 * back does loadGame instantiate the next stage under GamePlayIncubator. CurrentActiveGamePlay is
 * the shared state that links loading and teardown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GamePlayManager : SingletonNode<GamePlayManager> {

	[SerializeField]
	private GameObject GamePlayIncubator;

	/// <summary>
	/// Set by loadGame to the GamePlay on the newly instantiated stage. StartGame and
	/// KillActiveGame test it to decide whether a teardown must run first.
	/// </summary>
	public GamePlay CurrentActiveGamePlay;
	public int CurrentSelectedAreaID;
	public int CurrentSelectedStageID;
	public int OldSelectedAreaID;
	public int OldSelectedStageID;

	// GAME LEVEL RELATED (NGA)
	public bool IsGetNewCharacter = false;
	/// <summary>
	/// Serialized, but Start replaces it with the hard-coded table, so inspector contents do not
	/// survive into play.
	/// </summary>
	[SerializeField]
	private List<CharacterRewardData> CharacterRewardDataList;
	/// <summary>
	/// loadGame indexes this by area_id, then each entry's StageList by stage_id, so both ids act
	/// as zero-based list positions when a stage is loaded.
	/// </summary>
	[SerializeField]
	private List<AreaData> AreaList;
	public bool IsFirstAdventure;

	/// <summary>
	/// One table row: the character unlocked at an area and stage pair. Lookups compare AreaID and
	/// StageID together, so each pair should appear once.
	/// </summary>
	[System.Serializable]
	public class CharacterRewardData{
		public int AreaID;
		public int StageID;
		public CharacterAssetManager.CharacterNameEnum CharName;
	}

	[System.Serializable]
	public class AreaData {

		public string AreaName;
		public List<GamePlay> StageList;

	}

	// GAME LEVEL RELATED (NGA)

	void Start(){

		// Setting Up Rewards
		this.CurrentSelectedAreaID = SingletonNode<UserStatusManager>.Instance.CurrentArea;
		this.CurrentSelectedStageID = SingletonNode<UserStatusManager>.Instance.CurrentStage;


		// **WARNING** THIS INDEX IS NOT ZERO BASED
		this.CharacterRewardDataList = new List<CharacterRewardData>(){
			new CharacterRewardData(){
				// AreaID and StageID are omitted and default to 0, which places this row at area
				// 0, stage 0. The other area 0 rows omit only AreaID.
				CharName = CharacterAssetManager.CharacterNameEnum.BEN
			},

			new CharacterRewardData(){
				StageID = 1,
				CharName = CharacterAssetManager.CharacterNameEnum.RIZA
			},
			new CharacterRewardData(){
				StageID = 2,
				CharName = CharacterAssetManager.CharacterNameEnum.RUUKU
			},
			new CharacterRewardData(){
				StageID = 3,
				CharName = CharacterAssetManager.CharacterNameEnum.MINA
			},
			new CharacterRewardData(){
				StageID = 4,
				CharName = CharacterAssetManager.CharacterNameEnum.TEENA
			},
			new CharacterRewardData(){
				StageID = 5,
				CharName = CharacterAssetManager.CharacterNameEnum.CHUGI
			},

			new CharacterRewardData(){
				AreaID = 1,
				StageID = 1,
				CharName = CharacterAssetManager.CharacterNameEnum.ZOORU
			},
			new CharacterRewardData(){
				AreaID = 1,
				StageID = 3,
				CharName = CharacterAssetManager.CharacterNameEnum.KUMI
			},
			new CharacterRewardData(){
				AreaID = 1,
				StageID = 5,
				CharName = CharacterAssetManager.CharacterNameEnum.MAMU
			},

			new CharacterRewardData(){
				AreaID = 2,
				StageID = 1,
				CharName = CharacterAssetManager.CharacterNameEnum.MINTO
			},
			new CharacterRewardData(){
				AreaID = 2,
				StageID = 3,
				CharName = CharacterAssetManager.CharacterNameEnum.MOTA
			},
			new CharacterRewardData(){
				AreaID = 2,
				StageID = 5,
				CharName = CharacterAssetManager.CharacterNameEnum.KONGU
			},

			new CharacterRewardData(){
				AreaID = 3,
				StageID = 1,
				CharName = CharacterAssetManager.CharacterNameEnum.REN
			},
			new CharacterRewardData(){
				AreaID = 3,
				StageID = 3,
				CharName = CharacterAssetManager.CharacterNameEnum.SAIRESU
			},
			new CharacterRewardData(){
				AreaID = 3,
				StageID = 5,
				CharName = CharacterAssetManager.CharacterNameEnum.MAAKU
			},

			new CharacterRewardData(){
				AreaID = 4,
				StageID = 1,
				CharName = CharacterAssetManager.CharacterNameEnum.REIRA
			},
			new CharacterRewardData(){
				AreaID = 4,
				StageID = 3,
				CharName = CharacterAssetManager.CharacterNameEnum.NIINA
			},
			new CharacterRewardData(){
				AreaID = 4,
				StageID = 5,
				CharName = CharacterAssetManager.CharacterNameEnum.SARA
			},

			new CharacterRewardData(){
				AreaID = 5,
				StageID = 1,
				CharName = CharacterAssetManager.CharacterNameEnum.ZEN
			},
			new CharacterRewardData(){
				AreaID = 5,
				StageID = 3,
				CharName = CharacterAssetManager.CharacterNameEnum.KEN
			},
			new CharacterRewardData(){
				AreaID = 5,
				StageID = 5,
				CharName = CharacterAssetManager.CharacterNameEnum.ZAKKU
			},

			new CharacterRewardData(){
				AreaID = 6,
				StageID = 1,
				CharName = CharacterAssetManager.CharacterNameEnum.GAASU
			},
			new CharacterRewardData(){
				AreaID = 6,
				StageID = 3,
				CharName = CharacterAssetManager.CharacterNameEnum.JYEEN
			},
			new CharacterRewardData(){
				AreaID = 6,
				StageID = 5,
				CharName = CharacterAssetManager.CharacterNameEnum.AI
			},

			new CharacterRewardData(){
				AreaID = 7,
				StageID = 1,
				CharName = CharacterAssetManager.CharacterNameEnum.JIINA
			},
			new CharacterRewardData(){
				AreaID = 7,
				StageID = 3,
				CharName = CharacterAssetManager.CharacterNameEnum.AASAA
			},
			new CharacterRewardData(){
				AreaID = 7,
				StageID = 5,
				CharName = CharacterAssetManager.CharacterNameEnum.BONII
			},

			new CharacterRewardData(){
				AreaID = 8,
				StageID = 1,
				CharName = CharacterAssetManager.CharacterNameEnum.RUISU
			},
			new CharacterRewardData(){
				AreaID = 8,
				StageID = 3,
				CharName = CharacterAssetManager.CharacterNameEnum.EMII
			},
			new CharacterRewardData(){
				AreaID = 8,
				StageID = 5,
				CharName = CharacterAssetManager.CharacterNameEnum.BUSA
			},
			new CharacterRewardData(){
				AreaID = 8,
				StageID = 6,
				CharName = CharacterAssetManager.CharacterNameEnum.MEISA
			},


			new CharacterRewardData(){
				AreaID = 9
			}

		};

		if(SingletonNode<PoolingManagerScript>.Instance != null){
		}

		if(SingletonNode<ItemSpawnerScript>.Instance != null){
		}
	}
		

	/// <summary>
	/// Keeps every row at or before the given stage, comparing area first and then stage. For area
	/// 1, stage 3 it keeps the six area 0 rows plus area 1 stages 1 and 3, eight rows in all. A new
	/// list is built on each call, so callers may modify it.
	/// </summary>
	public List<CharacterRewardData> GetCharacterRewardsUntilNow(int area_id, int stage_id){

		return(
			new List<CharacterRewardData>(
				CharacterRewardDataList.Where((x)=>{
					return (
						(x.AreaID < area_id) ||
						((x.AreaID == area_id) &&
						(x.StageID <= stage_id))
					);
				})
			)
		);
	}

	// According To Character ID (as in the CharacterID)
	public int GetCharacterReward(CharacterAssetManager.CharacterNameEnum charid){

		CharacterRewardData found = CharacterRewardDataList.FirstOrDefault((x)=>{
			return (x.CharName == charid);
		});

		if(found == null){
			return -1;
		}

		// Flattens the pair into one number: the stage plus six per area. KUMI at area 1, stage 3
		// gives 3 + 6 = 9. BEN at area 0, stage 0 gives 0. A character with no row gets -1 above.
		return (found.StageID + (found.AreaID * 6));

	}

	// According To World and Area
	public CharacterRewardData GetCharacterReward(int area_id, int stage_id){
		// Matches both ids exactly and returns null for a pair without a reward, such as area 1,
		// stage 2.
		return(
			CharacterRewardDataList.FirstOrDefault((x)=>{
				return (x.AreaID == area_id && x.StageID == stage_id);
			})
		);
	}

	public AreaData GetAreaData(int area_id){
		// The List indexer throws ArgumentOutOfRangeException for an id outside AreaList.
		return(AreaList[area_id]);
	}

	// LESSONS LEARNED!
	// When Using Enumerators, do NOT rely on cached results as the instance values CHANGE on each goNext call
	// That's the main reason for IEnumerator Behavior
	public void StartGame(int area_id, int stage_id, bool start_paused = false, System.Action complete_cb = null){

		SingletonNode<GameRoot>.Instance.HideAdds();

		// With a stage already loaded, the next one loads only from the teardown callback, which
		// runs after the old object is destroyed. The two stages therefore never coexist in the
		// incubator.
		if(CurrentActiveGamePlay != null){
			StartCoroutine(KillGamePlay( 
				()=>{
					this.loadGame(area_id, stage_id, start_paused, complete_cb);
				}
			));
		}else{
			// No stage is loaded, so loading is synchronous and complete_cb runs before StartGame
			// returns.
			this.loadGame(area_id, stage_id, start_paused, complete_cb);
		}
	}

	/// <summary>
	/// Tears down the active stage without loading another. complete_cb may be null, and it is
	/// called at once when nothing is loaded.
	/// </summary>
	public void KillActiveGame(System.Action complete_cb){
		if(CurrentActiveGamePlay != null){
			StartCoroutine(KillGamePlay( 
				()=>{
					if(complete_cb != null){
						complete_cb();
					}
				}
			));	
		}else{

			if(complete_cb != null){
				complete_cb();
			}

		}
	}

	// Keep in mind that it is the responsibility of the GamePlayManager to remove the Cloned version of the prefab
	private IEnumerator enumLoadGame(int area_id, int stage_id, bool start_paused = false, System.Action complete_cb = null){

		GameObject runtime_prefab = AreaList[area_id].StageList[stage_id].gameObject;
		GameObject go = Instantiate(runtime_prefab) as GameObject;
		// We have to wait a little longer while the character data and areas are being instantiated.
		yield return new WaitForSeconds(0.1f);
		if(go != null && GamePlayIncubator != null){
			Transform t = go.transform;
			t.parent = GamePlayIncubator.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = GamePlayIncubator.layer;
		}
		CurrentActiveGamePlay = go.GetComponent<GamePlay>();
		CurrentActiveGamePlay.PreLoadSettings();
		// Allow the loaded game play to set-up its variables before proceeding
		yield return new WaitForSeconds(0.1f);

		CurrentActiveGamePlay.gameObject.SetActive(true);
		// Allow the loaded game play to set-up its initial process (collection) before allowing the player to play (drop the tapled character in the application)
		yield return new WaitForSeconds(0.1f);
		if(start_paused){
			GameManagerScript.PauseGame();	
		}else{
			GameManagerScript.UnpauseGame();
		}
		yield return new WaitForSeconds(0.1f);
		SingletonNode<ItemSpawnerScript>.Instance.enabled = true;

		if(complete_cb != null){
			complete_cb();
		}
	}

	private void loadGame(int area_id, int stage_id, bool start_paused = false, System.Action complete_cb = null){

		// The instantiated copy belongs to this class and is destroyed in KillGamePlay.
		GameObject runtime_prefab = AreaList[area_id].StageList[stage_id].gameObject;
		GameObject go = Instantiate(runtime_prefab) as GameObject;
		// Parenting under the incubator with an identity local transform and the incubator's layer
		// puts the stage at the incubator's origin, rendered on that layer. Without an incubator,
		// the copy keeps the prefab's own transform at the scene root.
		if(go != null && GamePlayIncubator != null){
			Transform t = go.transform;
			t.parent = GamePlayIncubator.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = GamePlayIncubator.layer;
		}
		CurrentActiveGamePlay = go.GetComponent<GamePlay>();
		// PreLoadSettings runs before the stage object is activated on the next line.
		CurrentActiveGamePlay.PreLoadSettings();

		CurrentActiveGamePlay.gameObject.SetActive(true);
		// start_paused decides whether the stage opens frozen. In either case the item spawner is
		// enabled afterwards.
		if(start_paused){
			GameManagerScript.PauseGame();	
		}else{
			GameManagerScript.UnpauseGame();	
		}
		SingletonNode<ItemSpawnerScript>.Instance.enabled = true;

		if(complete_cb != null){
			complete_cb();
		}

	}

	/// <summary>
	/// Order matters here. Pooled objects are reset and UI views removed while the stage still
	/// exists, and children and spawners are stopped before the root is destroyed. The callback
	/// then waits for the end of the frame. complete_cb is invoked without a null check, so callers
	/// must pass a delegate; both callers here pass a lambda.
	/// </summary>
	private IEnumerator KillGamePlay(System.Action complete_cb){
		// 0. Reset Everything To Its Original State
		SingletonNode<PoolingManagerScript>.Instance.ResetAllPooledObjects();

		// 1. Remove All GamePlayViews
		DRANETECController[] controller_arr = SingletonNode<ViewManager>.Instance.GamePlayUILayer.GetComponentsInChildren<DRANETECController>();
		// Removes every DRANETECController found under the gameplay UI layer, passing no
		// completion callback.
		foreach(DRANETECController controller in controller_arr){
			SingletonNode<ViewManager>.Instance.RemoveView(controller, null);
		}

		// 2. Deactivate All GameObjects
		for(int i=0; i<CurrentActiveGamePlay.transform.childCount; ++i){
			// Only direct children are deactivated here. Deeper objects go inactive along with
			// their parent.
			CurrentActiveGamePlay.transform.GetChild(i).gameObject.SetActive(false);
		}

		// 4. Turn off Any Spawners
		EnemySpawnerScript[] es_arr = CurrentActiveGamePlay.GetComponentsInChildren<EnemySpawnerScript>(true);
		// The children were just deactivated, so the lookup above passes true to still find
		// spawners on inactive objects.
		foreach(EnemySpawnerScript es in es_arr){
			es.enabled = false;
		}

		// 5. Turn Off any Item Spawners that are turned ON.
		SingletonNode<ItemSpawnerScript>.Instance.enabled = false;

		// 6. Deactivate the GamePlay Object
		CurrentActiveGamePlay.gameObject.SetActive(false);

		// 7. Finally Destroy The GamePlay Object
		Destroy(CurrentActiveGamePlay.gameObject);

		// 8. Wait until the end of the frame
		yield return new WaitForEndOfFrame();

		// 8. Execute Callback
		complete_cb();

		yield return null;
	}
}
