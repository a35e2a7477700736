using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns one follower at a time from the pool, cycling through spawnPositions. A true flag keeps
/// that entry of generalAllies from being picked.
/// </summary>
public class AllySpawnerScript : MonoBehaviour {
	public Transform rootForSpawnedAllies;

	public Transform[] spawnPositions;
	public GameObject[] generalAllies;
	public GameObject spawnEffect;		// Note: Attached and assigned in Unity Editor

	// spawning mechanism
	[HideInInspector]
	public int index;

	public float timeUntilAllySpawns;

	// clears game after subtracting this number
	[HideInInspector]
	public int numberOfAlliesRemaining;

	// Note: general alliesSpawnFlags[i] = false, 일 떄만 해당 member가 스폰이 된다.
	private bool[] generalAlliesSpawnFlags;


	void Start () {
		index = 0;

		// One remaining ally is counted per spawn position.
		numberOfAlliesRemaining = spawnPositions.Length;

		generalAlliesSpawnFlags = new bool[generalAllies.Length];
		// Must run after the flag array is allocated; it marks the main character's slot.
		flagSelectedMainCharacterIfSpawns();

		// Note: allySpawnerScript가 Level갯수 == Sapowaner갯수에 해당된다. 
		UpdateRemainingAlliesUI();

		// Note: 첫챕터에서는 기본캐릭터인 Ben이 다 죽으면 안되니 spawn플래그가 false임을 보장하기 위해 추가함.
		if (generalAlliesSpawnFlags[generalAlliesSpawnFlags.Length-1]) {
			// The last slot is already flagged, so random spawning starts at once; otherwise the
			// last ally is spawned first by SpawnSpecialAlly.
			SpawnAllyAfterSeconds();
		} else {
			Invoke("SpawnSpecialAlly", timeUntilAllySpawns);
		}
	}

	// Note: 플레이어로 현재 선택된 캐릭터만 스폰되도록 하고 나머지는 스폰되지 않도록 한다.
	//		 플레이어가 선택하지 않은 캐릭터를 팔로어로 주우면 에러가 나기 때문.
	public void flagSelectedMainCharacterIfSpawns () {
		if (UserStatusManager.Instance.GetMainCharacter() == CharacterAssetManager.CharacterNameEnum.BEN) {
			generalAlliesSpawnFlags[0] = true;
		} 
		else if (UserStatusManager.Instance.GetMainCharacter() == CharacterAssetManager.CharacterNameEnum.RUUKU) {
			generalAlliesSpawnFlags[1] = true;
		}
		else if (UserStatusManager.Instance.GetMainCharacter() == CharacterAssetManager.CharacterNameEnum.TEENA) {
			generalAlliesSpawnFlags[2] = true;
		} 
		else {
			int rewardedCharInd = GamePlayManager.Instance.GetCharacterReward(UserStatusManager.Instance.GetMainCharacter());
			// -1 means no reward yet, so nothing is flagged.
			if (rewardedCharInd == -1) {	// if the charater has not be rewarded yet
				return;
			}
			// Two reward indices share one slot after the first three: 0 or 1 gives 3, 2 or 3
			// gives 4, 5 gives 5.
			int charIndex = rewardedCharInd / 2 + 3; // finding corresponding index in array 'generalAllies'
			// Slots past the end of generalAllies are left unflagged.
			if (charIndex < generalAllies.Length) {
				generalAlliesSpawnFlags[charIndex] = true;
			}
		}
	}


	// schedules spawning of the next member.
	public void SpawnAllyAfterSeconds ()
	{
		// Invoke looks the method up by name, so renaming SpawnAlly needs this string changed too.
		Invoke("SpawnAlly", timeUntilAllySpawns);
	}

	public void clearSpawnFlag (int spawnFlagsIndex) 
	{
		// Out-of-range indices are logged and ignored.
		if(spawnFlagsIndex > generalAlliesSpawnFlags.Length-1 || spawnFlagsIndex < 0) {
			Debug.Log ("Invalid spawn flags index of " + spawnFlagsIndex);
			return;
		} 

		generalAlliesSpawnFlags[spawnFlagsIndex] = false;
	}

	public void UpdateRemainingAlliesUI()
	{
		// message param. 
		var param = new Dictionary<string,object>();
		param["key"] = "Update.RemainingCharacter.Count";
		param["value"] = numberOfAlliesRemaining;


		GameRoot.Instance.SendInterStateMessage<StageState>("UpdateGamePlayUI", param);

	}


	// Note: 마지막 캐릭터는 소환을 따로 시킨다.
	private void SpawnSpecialAlly ()
	{
		// The last entry of generalAllies is always placed here, never picked by SpawnAlly while
		// this flag is true.
		generalAlliesSpawnFlags[generalAlliesSpawnFlags.Length - 1] = true;
		
		GameObject tSpawnedObject = PoolingManagerScript.Instance.InstantiatePooledObject (generalAllies[generalAllies.Length - 1].name, 
																						   PoolingManagerScript.ObjectType.FOLLOWER_OBJECT, 
																						   spawnPositions[index].position);
		// Note: spawnEffect 추가. 
		PoolingManagerScript.Instance.InstantiatePooledObject (spawnEffect.name, 
		                                                       PoolingManagerScript.ObjectType.EFFECT_OBJECT, 
															   spawnPositions[index].position);
		

		SoundManager.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_FRIEND_POP, 0.0f, false, 1.0f, 1.0f, SoundClipData.ClipType.SE);


		FollowerScript lFollowerScript = tSpawnedObject.GetComponent<FollowerScript>();
		// clearSpawnFlag with this slot makes the ally eligible for SpawnAlly again.
		lFollowerScript.spawnFlagsIndex = generalAlliesSpawnFlags.Length - 1;
		lFollowerScript.allySpawnerScript = this;

		// Advances so the next SpawnAlly uses the following position.
		index++;
	}


	private void SpawnAlly ()
	{
		// Wraps back to the first position after the last one.
		if(index > spawnPositions.Length-1) {
			index = 0;
		}

		// spawning
		int lRandomIndex = 0;
		// Needs at least one false flag; keeps drawing until it hits an unflagged ally.
		do {
			lRandomIndex = Random.Range (0, generalAllies.Length);
		} while (generalAlliesSpawnFlags[lRandomIndex] != false);

		// Set before spawning so the same ally is not drawn again until its flag is cleared.
		generalAlliesSpawnFlags[lRandomIndex] = true;

		GameObject tSpawnedObject = PoolingManagerScript.Instance.InstantiatePooledObject (generalAllies[lRandomIndex].name, 
																						   PoolingManagerScript.ObjectType.FOLLOWER_OBJECT, 
																						   spawnPositions[index].position);

		// Note: spawnEffect 추가. 
		PoolingManagerScript.Instance.InstantiatePooledObject (spawnEffect.name, 
		                                                       PoolingManagerScript.ObjectType.EFFECT_OBJECT, 
															   spawnPositions[index].position);

		SoundManager.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_FRIEND_POP, 0.0f, false, 1.0f, 1.0f, SoundClipData.ClipType.SE);

		FollowerScript lFollowerScript = tSpawnedObject.GetComponent<FollowerScript>();
		lFollowerScript.spawnFlagsIndex = lRandomIndex;
		lFollowerScript.allySpawnerScript = this;

		index++;
	}
}
