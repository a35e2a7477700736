/*
 * Runs the shop dialogue window: a shopkeeper character types out lines, the item list appears,
 * and a chosen item goes through a funds check, a confirm window and a coin and item update.
 * UpdateUI starts the flow. Every dialogue coroutine types its text through conversationText and
 * playTextAnim. A tap sets bypassAnimation to finish the current line at once. The back button
 * sets forceQuit, which wipes the text and makes the ask-to-buy coroutine stop early. The item id
 * that TryPurchase receives is remembered by shopperAskToBuy for PurchaseConfirmed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using UIHelpers;

public class ShopWindowUIController : DRANETECController {
	public enum UIStateEnum {
		SHOW_NORMAL,
		SHOW_ITEM
	}
	[SerializeField]
	private ShopItemListAsset masterItemList;
	[SerializeField]
	private ShopConversationAsset masterConversationList;
	[SerializeField]
	private DRANETECList listController;
	[SerializeField]
	private UILabel messageText;
	[SerializeField]
	private UI2DSprite messageCharacter;
	[SerializeField]
	private DRANETECSelector uiSelector;
	public UIStateEnum CurrentUIState;
	
	/// <summary>
	/// Shared by the tap handler and the text coroutines. playTextAnim clears it at the start and
	/// end of each line, so a tap skips only the line being typed.
	/// </summary>
	private bool bypassAnimation = false;
	/// <summary>
	/// Stored only after the confirm question has finished typing, and read by PurchaseConfirmed.
	/// </summary>
	private int activeItemIndexToPurchase;
	private bool forceQuit;

	public override void UpdateUI ()
	{
		switch (CurrentUIState) {
		case UIStateEnum.SHOW_NORMAL:
			StartCoroutine(shopperTalk());
			break;
		case UIStateEnum.SHOW_ITEM:
			populateListItem();		
			break;
		}
		// Cleared as soon as the flow starts, not when the greeting finishes; until then
		// BackButtonEvent ignores presses.
		IsNotUpdatedYet = false;
	}

	private IEnumerator conversationText(ShopConversationAsset.ShopConversationEventTypeEnum event_type, int item_id = 0) {
		ShopConversationAsset.ShopConversationData scd = masterConversationList.GetConversationData(event_type);
		string display_text =scd.TextData; 
		switch (event_type) {
		case ShopConversationAsset.ShopConversationEventTypeEnum.SHOP_QUESTION_CONFIRM_TO_BUY:
		case ShopConversationAsset.ShopConversationEventTypeEnum.SHOP_REJECT_NOT_ENOUGH_POINT:
			// Both texts are format strings that take the item's name as {0} and its price as {1};
			// item_id indexes ItemList directly.
			display_text = string.Format(display_text,masterItemList.ItemList[item_id].Name ,masterItemList.ItemList[item_id].Price);
			break;
		}
		messageCharacter.sprite2D = SingletonNode<CharacterAssetManager>.Instance.GetUICharSprite(scd.CharacterID);
		yield return StartCoroutine(playTextAnim(display_text,0.05f));
	}

	private IEnumerator shopperTalk() {
		messageText.text = string.Empty;
		yield return StartCoroutine(conversationText(ShopConversationAsset.ShopConversationEventTypeEnum.SHOP_GREETING_WELCOME,0));
		messageText.text += "\n";
		yield return StartCoroutine(conversationText(ShopConversationAsset.ShopConversationEventTypeEnum.SHOP_QUESTION_WHAT_TO_BUY,0));
		populateListItem();
		yield return null;
	}

	public void ShopperAskMore() {
		messageText.text = string.Empty;
		StartCoroutine(conversationText(ShopConversationAsset.ShopConversationEventTypeEnum.SHOP_QUESTION_WHAT_TO_BUY,0));		
	}


	/// <summary>
	/// Returns after timeout seconds of customDeltaTime, or on the first frame bypassAnimation is
	/// true. With speed 0.05, a plain character waits 0.05 s, and punctuation or a '&gt;' mark
	/// waits 0.4 s.
	/// </summary>
	private IEnumerator waitOnPressed(float timeout) {
		float l_timer= 0;
		while (!bypassAnimation) {
			l_timer += TimeManagerScript.customDeltaTime;
			float timer_percentage = Mathf.Clamp(l_timer/timeout,0,1f);
			if (timer_percentage == 1f) break;
			yield return null;
		}
	}
	
	private IEnumerator playTextAnim(string text, float speed) {
		int i = 0;
		bypassAnimation =false;
		bool bypass_flag = false;
		while (i < text.Length) {
			char ch = text[i];

			// '&' in the source text becomes a line break, and '>' marks a pause that is never
			// displayed.
			if (ch == '&') {
				ch = '\n';
			}
			
			if (ch =='>') {
				yield return StartCoroutine(waitOnPressed(speed * 8));
				i++;
			}
			else {
				messageText.text += ch;
				// Typing keeps its sound and waits only while neither a tap (bypassAnimation) nor
				// quitting (forceQuit) has cut the line short.
				if (!bypassAnimation && !forceQuit ) {					
					SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.TEXT_TYPING);			
					switch (ch) {
					case ',':
					case '.':
					case '、':
					case '。':
					case '…':  
						yield return StartCoroutine(waitOnPressed(speed * 8));
						break;
					default:		
						yield return StartCoroutine(waitOnPressed(speed));
						break;
					}
				} else {
					bypass_flag = true;
				}		
				i++;
			}
		}	
		
		// Resetting here keeps a tap on this line from also skipping the next one; after a back
		// press the text is wiped.
		bypassAnimation = false;
		if (forceQuit)
			messageText.text = string.Empty;
	}

	/// <summary>
	/// item_id is the row's ItemID but is used as a position in ItemList for the price and name, so
	/// ids must match list positions.
	/// </summary>
	public void TryPurchase(int item_id) {
		BypassAnimation();

		// Buttons stay unfocused until shopperReject or shopperAskToBuy re-enables them.
		SingletonNode<ButtonSelectorManager>.Instance.SetFocus(false);
		if (!validatePurchase(item_id)) {
			StartCoroutine(shopperReject(item_id));
			return;
		} 
		StartCoroutine(shopperAskToBuy(item_id));
	}

	public bool validatePurchase(int item_id) {
		if (SingletonNode<UserStatusManager>.Instance.IsUnlimitedMoney) {
			return true;
		}

		// Exact funds are allowed: 100 coins against a price of 100 gives 0 and passes, while a
		// price of 120 gives -20 and fails.
		if (SingletonNode<UserStatusManager>.Instance.GetCurrentCoin() - masterItemList.ItemList[item_id].Price < 0 ){
			return false;
		}
		return true;
	}
	
	public void PurchaseConfirmed() {
		SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_WINDOW_POP);
		
		if(!SingletonNode<UserStatusManager>.Instance.IsUnlimitedMoney) {
			SingletonNode<UserStatusManager>.Instance.AdjustUserCoin(-masterItemList.GetItemData(activeItemIndexToPurchase).Price);
		}
		// The same stored id is cast to ItemIDEnum here and was used above to look up the price.
		SingletonNode<UserStatusManager>.Instance.AdjustUserItem( (ShopItemListAsset.ItemIDEnum) activeItemIndexToPurchase, 1);
		SingletonNode<GameRoot>.Instance.SendInterStateMessage<MyPageState>("UpdateItemStatus");

		ShopConversationAsset.ShopConversationData scd = masterConversationList.GetConversationData(ShopConversationAsset.ShopConversationEventTypeEnum.SHOP_GREETING_THANK_FOR_BUYING);
		// The thank-you text appears at once, with no typing and no change of character sprite.
		messageText.text= scd.TextData;

	}

	public void CancelBuy() {
		messageText.text  = string.Empty;
		ShopConversationAsset.ShopConversationData scd = masterConversationList.GetConversationData(ShopConversationAsset.ShopConversationEventTypeEnum.SHOP_GREETING_THANK_TRY_TO_BUY);
		messageText.text = scd.TextData;
	}
	
	private IEnumerator purchaseGreeting() {
		messageText.text = string.Empty;
		yield return StartCoroutine(conversationText(ShopConversationAsset.ShopConversationEventTypeEnum.SHOP_GREETING_THANK_FOR_BUYING,0));
	}
	
	public void HideConfirmWindow() {
		uiSelector.Hide("ConfirmWindow");
	}
	private IEnumerator shopperReject(int idx) {
		
		uiSelector.Hide("ConfirmWindow");
		
		messageText.text = string.Empty;
		yield return StartCoroutine(conversationText(ShopConversationAsset.ShopConversationEventTypeEnum.SHOP_REJECT_NOT_ENOUGH_POINT,idx));		
		SingletonNode<ButtonSelectorManager>.Instance.SetEnable();
		yield return null;
	}


	private IEnumerator shopperThankForNotToBuy() {
		messageText.text = string.Empty;
		yield return StartCoroutine(conversationText(ShopConversationAsset.ShopConversationEventTypeEnum.SHOP_GREETING_THANK_TRY_TO_BUY,0));
		yield return null;
	}

	private IEnumerator shopperAskToBuy(int idx) {
		uiSelector.Hide("ConfirmWindow");
		
		messageText.text = string.Empty;
		yield return StartCoroutine(conversationText(ShopConversationAsset.ShopConversationEventTypeEnum.SHOP_QUESTION_CONFIRM_TO_BUY,idx));
		messageText.text += "\n";
		// A back press during the question stops here, before the id is stored or the confirm
		// window opens.
		if (forceQuit) yield break;
		
		activeItemIndexToPurchase = idx;
		
		SingletonNode<ButtonSelectorManager>.Instance.SetEnable();
		if (forceQuit) yield break;
		
		uiSelector.SetActive("ConfirmWindow");
		
		yield return null;
	}

	public void CloseShop(Action cb_complete) {
		uiSelector.Hide("ConfirmWindow");
		StartCoroutine(shopperSayThankYou(cb_complete));
	}

	/// <summary>
	/// After the line, waits up to two seconds or for a new tap, since the tap flag was reset when
	/// typing ended. It then restores the buttons and invokes cb_complete, which must not be null.
	/// </summary>
	private IEnumerator shopperSayThankYou(Action cb_complete) {
		uiSelector.Hide("ItemListWindow");	
		SingletonNode<ButtonSelectorManager>.Instance.SetFocus(false);
		messageText.text = string.Empty;
		yield return StartCoroutine(conversationText(ShopConversationAsset.ShopConversationEventTypeEnum.SHOP_GREETING_THANK_YOU,0));
		yield return StartCoroutine(waitOnPressed(2.0f));
		
		SingletonNode<ButtonSelectorManager>.Instance.SetEnable();
		
		cb_complete();
	}
	
	private void populateListItem() {
		SingletonNode<ButtonSelectorManager>.Instance.SetEnable();
		uiSelector.SetActive("ItemListWindow");
		
		listController.ListCount = masterItemList.ItemList.Count;
		// Each row must be a ShopWindowUIListItem; its ItemID comes from the asset, and ListIndex
		// records the row position.
		listController.InitItemList( (int idx, DRANETECListItem cur_item) => {
			(cur_item as ShopWindowUIListItem).ItemName.text = masterItemList.ItemList[idx].Name;
			(cur_item as ShopWindowUIListItem).Price.text	= masterItemList.ItemList[idx].Price.ToString();
			(cur_item as ShopWindowUIListItem).ItemID = masterItemList.ItemList[idx].ItemID;
			cur_item.ListIndex =  idx;
		});
	}

	public void BypassAnimation() {
		bypassAnimation = true;
	}

    public void BackButtonEvent()
    {
		// Once forceQuit is set, further presses do nothing, so the view is removed only once.
		if (forceQuit) return;
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Back Button Triggered!",DateTime.UtcNow,this.GetType().Name,System.Reflection.MethodBase.GetCurrentMethod().Name), 0);
        if (IsNotUpdatedYet)
        {
			HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Preventing Back Button Triggered!",DateTime.UtcNow,this.GetType().Name,System.Reflection.MethodBase.GetCurrentMethod().Name), 1);
            return;
        }

        ShopWindowUIEvent uiEvent = GetComponent<ShopWindowUIEvent>();
		// Set before the view is removed so running dialogue coroutines see it and stop or clear
		// their text.
		forceQuit =true;
        uiEvent.BackButton();
    }
}
