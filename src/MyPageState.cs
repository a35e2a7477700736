/*
 * Runs MyPage as two states, main and shop. Each state method creates, wires and starts its node
 * while CurrentStateNode is null, and calls the node's Update on later calls. Node actions are
 * mapped to SwitchState or ExitState, and AlwaysUpdate passes the smoothed delta time to the
 * current node.
 */
using UnityEngine;


public class MyPageState : StateMachine
{
	[SerializeField]
	public UIHelpers.UICollection ListOfUI;

	public MyPageState()
	{
	}

	protected override void InitState()
	{
		SwitchState(MainState);
	}

	
	protected override void AlwaysUpdate(float smoothDeltaTime)
	{
		if (CurrentStateNode != null)
		{
			CurrentStateNode.UpdatePerFrame(smoothDeltaTime);
		}
	}

	public void MainState()
	{
		// The first branch runs only while no node is current; after that, each call goes to the
		// node's Update.
		if (CurrentStateNode == null)
		{
			CurrentStateNode = new MyPageMainNode();
			CurrentStateNode.TriggerAction = TriggerAction_MyPageMainState;
			CurrentStateNode.Init(this);
		}
		else {
			CurrentStateNode.Update();
		}
	}

	/// <summary>
	/// "GoToShop" switches to ShopState and "Quit" exits; any other message is ignored.
	/// </summary>
	public void TriggerAction_MyPageMainState(string message)
	{
		switch (message)
		{
			case "GoToShop":
				SwitchState(ShopState);
				break;
			case "Quit":
				ExitState();
				break;
		}
	}


	public void ShopState()
	{
		if (CurrentStateNode == null)
		{
			CurrentStateNode = new MyPageShopNode();
			CurrentStateNode.TriggerAction = TriggerAction_MyPageShopState;
			CurrentStateNode.Init(this);
		}
		else
		{
			CurrentStateNode.Update();
		}
	}
	public void TriggerAction_MyPageShopState(string message)
	{
		switch (message)
		{
			case "Main":
				SwitchState(MainState);
				break;
			case "Quit":
				ExitState();
				break;
		}
	}
}
