using UnityEngine;

public class GameMain : MonoBehaviour
{
	[SerializeField] private StateMachineManager curStateMachineManager;
	// Use this for initialization
	void Start ()
	{
		// 各種管理をスタンバイ
		if(curStateMachineManager!=null)
			curStateMachineManager.SpawnStateMachine("GameMain") ;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
