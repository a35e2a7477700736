using UnityEngine;

/// <summary>
/// Starts the state machines that sit under GameRoot, by the name of their object.
/// </summary>
public class StateMachineManager : MonoBehaviour
{
	public void SpawnStateMachine(string machine_name)
	{
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]{3}", System.DateTime.UtcNow, GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, machine_name));

		foreach (StateMachine sm in SingletonNode<GameRoot>.Instance.GetComponentsInChildren<StateMachine>(true))
		{
			if (sm.name == machine_name)
			{
				sm.gameObject.SetActive(true);
				sm.StartMachine();
			}
		}
	}
}
