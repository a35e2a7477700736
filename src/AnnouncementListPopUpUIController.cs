/*
 * Shows announcements either as a paged list of titles or as one message's title and body, and
 * routes back-button and close requests. UpdateUI draws both views from ActiveState. In list mode
 * it rebuilds MessageList from the announcement data, regroups it into pages of five indices, and
 * fills the list for activePage. ShowDetail, ShowNextPage and ShowPreviousPage change activePage,
 * activeItemIDX or ActiveState and then call UpdateUI again. List rows carry a global index (page
 * * 5 + row) that ShowDetail turns back into a page and row.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AnnouncementListPopUpUIController : DRANETECController
{
	/// <summary>
	/// Page size; the paging split, the global row index written to ListIndex and the page math in
	/// ShowDetail all depend on it.
	/// </summary>
	private const int MAX_ITEM_PER_PAGE	= 5;
	
	/// <summary>
	/// One announcement as read from the announcement data: Title from "title", Description from
	/// "text", ID parsed from "id".
	/// </summary>
	[Serializable]
	public class ItemListData 
	{
		public string Title;
		public string Description;
		public int ID;
	}// class
	
	/// <summary>
	/// LIST_STATE and LIST_STATE_LAST draw the same list and differ only in the back button
	/// variant: "close" for LIST_STATE_LAST, "back" otherwise.
	/// </summary>
	public enum UIStateEnum : int
	{
		LIST_STATE,
		ITEM_STATE,
		LIST_STATE_LAST
	}// enum

	[SerializeField] private DRANETECList		listController;
	[SerializeField] private UILabel		titleLabel;
	[SerializeField] private UILabel		detailLabel;
	
	[SerializeField] private DRANETECSelector	currentSelector;
	
	public string 							DetailText;
	public string 							TitleText;
	
	public UIStateEnum						ActiveState				= UIStateEnum.LIST_STATE;
	public List<ItemListData> 				MessageList;
 	
	/// <summary>
	/// Page shown in list mode; it is kept across UpdateUI calls and is also set by ShowDetail from
	/// the item index.
	/// </summary>
	private int 							activePage;
	/// <summary>
	/// Global index into MessageList of the message shown in detail mode, stepped with wrap-around
	/// by ShowNextPage and ShowPreviousPage.
	/// </summary>
	private int								activeItemIDX;
 	
 	/// <summary>
 	/// Number of pages, never below 1, so list paging lands on page 0 even when there are no
 	/// messages.
 	/// </summary>
 	private int 							totalPage;
	
	[SerializeField] private DRANETECButtonSelectorController	theBackButton;
	[SerializeField] private DRANETECButtonSelectorController	prevButton;
	[SerializeField] private DRANETECButtonSelectorController	nextButton;
	[SerializeField] private DRANETECSelector					backButtonChanger;

	/// <summary>
	/// Pages of MessageList indices, rebuilt on each list-mode UpdateUI; with 12 messages it holds
	/// [0..4], [5..9] and [10, 11].
	/// </summary>
	private List<List<int>> 				messagePaging;
	
	public override void UpdateUI() 
	{
		switch (ActiveState) 
		{
			case UIStateEnum.LIST_STATE:
			case UIStateEnum.LIST_STATE_LAST:
				// MessageList has to be rebuilt before paging, because constructMessagePagination
				// reads its count.
				populateItemList();
				constructMessagePagination();
				currentSelector.SetActive("ListView");
				
				// With no messages no page exists, so the list is left as it was and
				// messagePaging[activePage] is never read.
				if ( messagePaging.Count > 0 ) 
				{
					if ( messagePaging.Count > 1 ) {
						prevButton.gameObject.SetActive(true);
						nextButton.gameObject.SetActive(true);
					}else{
						prevButton.gameObject.SetActive(false);
						nextButton.gameObject.SetActive(false);
					}
					listController.ListCount	= messagePaging[activePage].Count;
					listController.InitItemList((int idx, DRANETECListItem cur_item) =>	{
						HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]activePage:{3} idx:{4} value:{5}", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, activePage, idx, messagePaging[activePage][idx]), 0);
						(cur_item as AnnouncementListPopUpListItem).TitleLabel.text = MessageList[messagePaging[activePage][idx]].Title;
						// Stores the global index so a row can be passed to ShowDetail; page 2,
						// row 3 gives 2 * 5 + 3 = 13.
						cur_item.ListIndex = activePage * MAX_ITEM_PER_PAGE + idx;
					});
				}// if
				
				if ( ActiveState == UIStateEnum.LIST_STATE_LAST )
				{
					backButtonChanger.SetActive("close");
				}
				else
				{	
					backButtonChanger.SetActive("back");
				}
				break;
				
			case UIStateEnum.ITEM_STATE:
				backButtonChanger.SetActive("back");
				currentSelector.SetActive("SelectedView");
				titleLabel.text		= TitleText;
				detailLabel.text	= DetailText;
				SingletonNode<ButtonSelectorManager>.Instance.RequestActive(theBackButton);
				break;
		}// switch
		
		// Marks the first draw as done; BackButtonEvent drops presses while this is still true.
		IsNotUpdatedYet	= false;
	}// void
	
	/// <summary>
	/// Replaces MessageList with fresh entries from GameRoot's announcement data, in the order
	/// given. Each entry is read as strings under "title", "text" and "id", and an "id" that is not
	/// an integer makes int.Parse throw.
	/// </summary>
	private void populateItemList() 
	{
		List<Dictionary<string, object>> msg_list = SingletonNode<GameRoot>.Instance.GetAnnouncementInfoData();
		MessageList.Clear();
		
		foreach ( Dictionary<string, object> dic in msg_list ) {
			ItemListData	tmp				= new ItemListData();
			tmp.Title						= (string)dic["title"];
			tmp.Description					= (string)dic["text"];
			tmp.ID							= int.Parse((string)dic["id"]);
			
			MessageList.Add(tmp);
		}// foreach
	}// void
	
	/// <summary>
	/// Takes a global index as stored in ListIndex. Index 7 gives page 7 / 5 = 1 and row 7 - 5 = 2,
	/// so it reads messagePaging[1][2], which is message 7. The message's ID is passed with true to
	/// UpdateAnnounceCheck before the view switches to detail.
	/// </summary>
	public void ShowDetail(int idx) 
	{
		activePage		= idx / MAX_ITEM_PER_PAGE;
		activeItemIDX	= idx;
		TitleText		= MessageList[messagePaging[activePage][idx - activePage*MAX_ITEM_PER_PAGE]].Title;
		DetailText		= MessageList[messagePaging[activePage][idx - activePage*MAX_ITEM_PER_PAGE]].Description;
		
		SingletonNode<UserStatusManager>.Instance.UpdateAnnounceCheck(MessageList[messagePaging[activePage][idx - activePage*MAX_ITEM_PER_PAGE]].ID, true);

		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Page:{3} idx:{4} global_id:{5}", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, activePage, idx - activePage*MAX_ITEM_PER_PAGE, activeItemIDX), 0);
		
		ActiveState		= UIStateEnum.ITEM_STATE;
		UpdateUI();
	}// void
	
	public void ShowNextPage() 
	{
		switch(ActiveState)
		{
			case UIStateEnum.ITEM_STATE:
				// In detail view the step runs over all messages rather than pages. With 12
				// messages, index 11 goes to 0, and ShowDetail then recomputes activePage.
				if( activeItemIDX < MessageList.Count - 1)
				{
					activeItemIDX++;
				} else {
					activeItemIDX = 0;
				}
				
				ShowDetail(activeItemIDX);
				break;
			case UIStateEnum.LIST_STATE:
			case UIStateEnum.LIST_STATE_LAST:
				// In list view, paging wraps.
				if( activePage < totalPage - 1 )
				{
					activePage++;
				} else {
					activePage = 0;
				}
				
				UpdateUI();
				break;
		}// switch
	}// void
	
	public void ShowPreviousPage() 
	{
		switch(ActiveState)
		{
			case UIStateEnum.ITEM_STATE:
				if( activeItemIDX > 0)
				{
					activeItemIDX--;
				} else {
					// From the first message this wraps to the last one.
					activeItemIDX = MessageList.Count - 1;
				}

				ShowDetail(activeItemIDX);
				break;
			case UIStateEnum.LIST_STATE:
			case UIStateEnum.LIST_STATE_LAST:
				if( activePage > 0 )
				{
					activePage--;
				} else {
					// From page 0 this wraps to the last page.
					activePage = totalPage - 1;
				}

				UpdateUI();
				break;
		}// switch
	}// void
	
	private void constructMessagePagination() 
	{
		messagePaging	= new List<List<int>>();

		for(int i = 0;i < MessageList.Count;i++) 
		{
			// Index i lands on page i / 5, so indices 0 to 4 fill page 0 and index 5 opens page 1.
			int page_idx	= i / MAX_ITEM_PER_PAGE;
			HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]idx:{3} i:{4}", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, page_idx, i), 0);
			if( messagePaging.Count < page_idx + 1 ) 
			{
				messagePaging.Add( new List<int>() );
			}
			messagePaging[page_idx].Add(i);
		}// for

		// Ceiling of count / 5, held at a minimum of 1: 12 messages give (12 + 4) / 5 = 3, and
		// none gives 1.
		totalPage	= Mathf.Max(1, (MessageList.Count + MAX_ITEM_PER_PAGE - 1) / MAX_ITEM_PER_PAGE);
	}// void
	
	public void BackButtonEvent() 
	{
		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Back Button Triggered!", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), 0);
		if(IsNotUpdatedYet)
		{
			HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Preventing Back Button Triggered!", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), 1);
			return;
		}
		
		// Back handling is handed to the AnnouncementListPopUpUIEvent component on the same
		// GameObject.
		AnnouncementListPopUpUIEvent event_handler	= GetComponent<AnnouncementListPopUpUIEvent>();
		event_handler.BackButton(this);
	}// void
	
	/// <summary>
	/// Only "OnClose" is handled; other keys are ignored, and notify_cb is not called for them.
	/// </summary>
	public override void DirectMessageInvoke(string key, Action notify_cb, Dictionary<string, object> param = null)
	{
		switch(key) 
		{
			case "OnClose":
				StartCoroutine(DelayClose(notify_cb));
				break;
		}
	}// void
	
	/// <summary>
	/// Pushes an "OnClose" event to the view manager, then waits until the end of the frame before
	/// calling cb, if one was given.
	/// </summary>
	private IEnumerator DelayClose(Action cb)
	{
		SingletonNode<ViewManager>.Instance.PushEventData(this, new UIHelpers.UIEventData("OnClose"));
		yield return new WaitForEndOfFrame();
		
		if( cb != null ) {
			cb();
		}
	}// IEnumerator
}// class
