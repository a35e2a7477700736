/*
 * Stores the first GameManagerScript and LeaderScript found on this object or its children,
 * inactive ones included, in static fields when PreLoadSettings runs; a type with no match leaves
 * its field unchanged.
 */
using UnityEngine;

public class GamePlay : MonoBehaviour {

	public static GameManagerScript CurrentGameManager;
	public static LeaderScript CurrentLeaderScript;

	public void PreLoadSettings(){
		//set Static variable
		GameManagerScript[] gmls = GetComponentsInChildren<GameManagerScript> (true);
		if (gmls != null && gmls.Length > 0) {
			GamePlay.CurrentGameManager = gmls [0];
		}
		LeaderScript[] lss = GetComponentsInChildren<LeaderScript> (true);
		if (lss != null && lss.Length > 0) {
			GamePlay.CurrentLeaderScript = lss [0];
		}
	}

	// Update is called once per frame
	void Update () {
		
	}
	
}
