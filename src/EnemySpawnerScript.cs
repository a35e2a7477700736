/*
 * Spawns pooled enemies at random empty grid cells on a self-rescheduling timer, picking each type
 * by weighted chance from the inspector list. Start normalizes the weights and schedules the first
 * SpawnEnemy call after spawnerStartTime. Each spawned enemy is linked back to this spawner and
 * tracked in a list, which KillAllEnemies drains. The static enemy count is shared by every
 * spawner, and Start resets it to 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemySpawnerScript : MonoBehaviour {

	public int maxNumberOfEnemies;
	public float spawnerStartTime;
	public float minTimeUntilNextSpawn;
	public float maxTimeUntilNextSpawn;
	public bool isSpawning;
	public Transform spawnEffect;

	public static int numberOfEnemiesInGrid;

	[SerializeField] private EnemySpawnInfo[] stageEnemies;

	private List<EnemyScript> enemyScriptsList;

	private void Start () {
		enemyScriptsList = new List<EnemyScript> ();
		NormalizeProbabilities ();
		numberOfEnemiesInGrid = 0;
		if (isSpawning) {
			Invoke ("SpawnEnemy", spawnerStartTime);
		}
	}

	public void RemoveEnemyScriptFromList (EnemyScript enemyScript) {
		enemyScriptsList.Remove (enemyScript);
	}

	public void KillAllEnemies () {
		isSpawning = false;
		// Iterates backwards so RemoveAt does not shift entries still to be visited; each entry is
		// removed before Kill, so it is gone from the list before Kill runs.
		for (int i = enemyScriptsList.Count - 1; i >= 0; i--) {
			var enemyScript = enemyScriptsList[i];
			var effectObject = SingletonNode<PoolingManagerScript>.Instance.InstantiatePooledObject (
				spawnEffect.name,
				PoolingManagerScript.ObjectType.EFFECT_OBJECT,
				enemyScript.transform.position);
			// Unscaled time lets the effect animate even when Time.timeScale is 0.
			effectObject.GetComponent<Animator> ().updateMode = AnimatorUpdateMode.UnscaledTime;
			effectObject.transform.parent = transform;
			enemyScriptsList.RemoveAt (i);
			enemyScript.Kill ();
		}
	}
	
	private void SpawnEnemy () {
		// Returning here without calling Invoke ends the spawn chain.
		if (!enabled || !isSpawning) return;

		if (numberOfEnemiesInGrid < maxNumberOfEnemies) {
			int chosenEnemyIndex = ChooseEnemyToSpawn ();
			if (chosenEnemyIndex == -1) {
				Debug.Log ("Could not find enemy to spawn. Remember to set up spawnable enemies in the inspector.");
				return;
			}

			Vector2 spawnPosition = FindEmptyGridPosition ();
			var enemyObject = SingletonNode<PoolingManagerScript>.Instance.InstantiatePooledObject (
				stageEnemies[chosenEnemyIndex].enemyPrefab.name,
				PoolingManagerScript.ObjectType.ENEMY_OBJECT,
				spawnPosition);
			var effectObject = SingletonNode<PoolingManagerScript>.Instance.InstantiatePooledObject (
				spawnEffect.name,
				PoolingManagerScript.ObjectType.EFFECT_OBJECT,
				spawnPosition);

			SingletonNode<SoundManager>.Instance.PlayUIClip (
				SoundManager.UISoundClipEnum.SE_ENEMY_POP,
				0f, false, 1f, 1f,
				SoundClipData.ClipType.SE);

			var enemyScript = enemyObject.GetComponent<EnemyScript>();
			enemyScript.enemySpawnerScript = this;
			enemyScriptsList.Add (enemyScript);
			enemyScript.ActivateInvincibility (3f);

			numberOfEnemiesInGrid++;
		}

		// Rescheduled even when the grid is at its cap, so spawning resumes once the count drops.
		Invoke ("SpawnEnemy", Random.Range (minTimeUntilNextSpawn, maxTimeUntilNextSpawn));
	}

	// Choose random enemy based on spawn probability
	private int ChooseEnemyToSpawn () {
		// Walks cumulative weights until they pass slot. With weights 0.5, 0.5: slot 0.3 stops at
		// i=1 and returns 0; slot 0.7 finishes the loop at i=2 and returns 1. An empty list
		// returns -1.
		var slot = Random.value;
		float max = 0;
		int i = 0;
		for (; i < stageEnemies.Length; i++) {
			if (slot < max) {
				break;
			}
			max += stageEnemies[i].spawnProbability;
		}
		return i - 1;
	}

	// Find random empty grid position
	private Vector2 FindEmptyGridPosition () {
		while (true) {
			// Integer Random.Range excludes the upper bound, giving columns 0–18 and rows 0–17,
			// which map to x = column+1 and y = -(row+1).
			int columnNumber = Random.Range (0, 19);
			int rowNumber = Random.Range (0, 18);
			if (GameManagerScript.grid[rowNumber, columnNumber].SumAllEntities () == 0) {
				int spawnX = columnNumber + 1;
				int spawnY = -rowNumber - 1;
				return new Vector2 (spawnX, spawnY);
			}
		}
	}

	// Normalize probabilities so that they sum up to 1
	private void NormalizeProbabilities () {
		float sum = 0;
		for (int i = 0; i < stageEnemies.Length; i++) {
			sum += stageEnemies[i].spawnProbability;
		}
		if (sum == 1) {
			return;
		}
		if (sum == 0) {
			Debug.Log ("Enemy spawn probabilities sum to 0.");
		}
		for (int i = 0; i < stageEnemies.Length; i++) {
			// Weights 2 and 6 sum to 8 and become 0.25 and 0.75.
			stageEnemies[i].spawnProbability = stageEnemies[i].spawnProbability / sum;
		}
	}

	[System.Serializable]
	private struct EnemySpawnInfo {
		public GameObject enemyPrefab;
		public float spawnProbability;
	}
}
