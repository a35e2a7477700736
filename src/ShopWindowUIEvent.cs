/*
 * Turns shop window input into calls on the ShopWindowUIController that is set as
 * DefaultController. ReceivedEvent sends "BGClicked" to text skipping and routes "ButtonClick" by
 * the sender's object name. Confirm yes buys the item, and confirm no hides the window and
 * cancels. An item button tries a purchase, and back removes the view.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UIHelpers;

public class ShopWindowUIEvent : DRANETECEventReceiver {
	private Dictionary<string, object> paramData = null;
	public void MenuButtonClick(DRANETECController ui_controller) {
		SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
		SingletonNode<ViewManager>.Instance.PushEventData(ui_controller, new UIHelpers.UIEventData("OnClick"));	
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]",DateTime.UtcNow,GetType().Name,System.Reflection.MethodBase.GetCurrentMethod().Name), 0);
	}

	public void ItemSelected(ShopWindowUIListItem selected_item) {
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]",DateTime.UtcNow,GetType().Name,System.Reflection.MethodBase.GetCurrentMethod().Name), 0);
		// Disabled rows are ignored before any sound plays or any purchase starts.
		if (selected_item.IsDisable) return;

		SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
		
		(this.DefaultController as ShopWindowUIController).TryPurchase(selected_item.ItemID);
	}
	
	public void BGClick() {
		ShopWindowUIController bwCtrl = this.DefaultController as ShopWindowUIController;
		bwCtrl.BypassAnimation();
	}
	
	public void BackButton() {
		// Removes the view directly; the controller's BackButtonEvent sets forceQuit before it
		// gets here.
		SingletonNode<ViewManager>.Instance.RemoveView(this.DefaultController);
	}

	public void PurchaseConfirmed(){
		hideConfirmWindow();
		(this.DefaultController as ShopWindowUIController).PurchaseConfirmed();
	}
	
	private void hideConfirmWindow() {
		(this.DefaultController as ShopWindowUIController).HideConfirmWindow();
		
	}

	public override void ReceivedEvent (string key, object data, params object[] args)
	{
		switch (key) {
		case "BGClicked":
			BGClick();
			break;
		case "ButtonClick":
			// Events whose data is not a DRANETECLayoutBase, and unknown button names, are
			// ignored.
			DRANETECLayoutBase lb = data as DRANETECLayoutBase;
			if (lb != null) {
				switch (lb.name) {
				case "ConfirmYesBtn":
					PurchaseConfirmed();
					break;
				case "ConfirmNoBtn":
					hideConfirmWindow();
					(this.DefaultController as ShopWindowUIController).CancelBuy();
					break;
				case "ItemButton":
					// For item buttons, args[0] carries the pressed list row.
					HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]DetailButtonClick ListIDX:{3}",DateTime.UtcNow,GetType().Name,System.Reflection.MethodBase.GetCurrentMethod().Name,(args[0] as DRANETECListItem).ListIndex), 0);
					ItemSelected(args[0] as ShopWindowUIListItem);
					break;
				case "BackBtn":
					BackButton();
					break;
				}
			}
			break;
		}
	}
}
