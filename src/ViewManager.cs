using System;
using System.Collections.Generic;
using UnityEngine;
using UIHelpers;

/// <summary>
/// Keeps the open views, top last, and a queue of UI events per controller. Showing a view makes it
/// visible and calls its UpdateUI on the next frame, after its Start; removing one hides it through
/// its transition, deactivates it for the next show, then calls back. A popup shown with
/// ShowPopUp closes on its own OnClose or OnOK. The back key goes to the top view.
/// </summary>
public class ViewManager : SingletonNode<ViewManager>
{
	public enum ConfirmButtonTypeEnum
	{
		BUTTON_TYPE_BUY_PRESENT,
		YES_CANCEL,
		YesNo,
	}

	/// <summary>
	/// The value a confirm popup's callback gets for each button.
	/// </summary>
	public enum ConfirmButtonIndexEnum
	{
		NO,
		YES,
	}

	public GameObject SplashLayer;
	public GameObject WindowLayer;
	public GameObject PopUpLayer;
	public GameObject NotificationLayer;
	public GameObject GamePlayUILayer;

	[SerializeField]
	private PopUpWindowContainerUIController popUpContainer;

	private List<DRANETECController> viewList = new List<DRANETECController>();
	private List<DRANETECController> updateList = new List<DRANETECController>();
	private List<DRANETECController> popUpList = new List<DRANETECController>();
	private Dictionary<DRANETECController, Queue<UIEventData>> eventQueueList = new Dictionary<DRANETECController, Queue<UIEventData>>();

	/// <summary>
	/// The open views, bottom first.
	/// </summary>
	public List<DRANETECController> OpenViews
	{
		get { return viewList.FindAll(x => x != null); }
	}

	private void Update()
	{
		viewList.RemoveAll(x => x == null);

		List<DRANETECController> update_list = updateList;
		updateList = new List<DRANETECController>();
		foreach (DRANETECController ctrl in update_list)
		{
			if (ctrl != null && viewList.Contains(ctrl))
			{
				ctrl.UpdateUI();
			}
		}

		UIEventData event_data;
		while (GetEventData(popUpContainer, out event_data))
		{
			if (event_data.EventName == "OnClose" && popUpContainer.EnableBackgroundClick)
			{
				ClosePopUpWithContainer();
			}
		}

		if (Input.GetKeyDown(KeyCode.Escape) && viewList.Count > 0)
		{
			viewList[viewList.Count - 1].SendMessage("BackButtonEvent", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void PushEventData(DRANETECController ctrl, UIEventData event_data)
	{
		if (ctrl == null)
		{
			return;
		}
		if (popUpList.Contains(ctrl) && (event_data.EventName == "OnClose" || event_data.EventName == "OnOK"))
		{
			RemovePopUp(ctrl);
			return;
		}
		if (!eventQueueList.ContainsKey(ctrl))
		{
			eventQueueList[ctrl] = new Queue<UIEventData>();
		}
		eventQueueList[ctrl].Enqueue(event_data);
	}

	public bool GetEventData(DRANETECController ctrl, out UIEventData event_data)
	{
		event_data = null;
		Queue<UIEventData> queue;
		if (ctrl == null || !eventQueueList.TryGetValue(ctrl, out queue) || queue.Count == 0)
		{
			return false;
		}
		event_data = queue.Dequeue();
		return true;
	}

	/// <summary>
	/// Shows the view on top of the open ones.
	/// </summary>
	public void AppendView(DRANETECController ctrl)
	{
		if (ctrl == null)
		{
			return;
		}
		viewList.Remove(ctrl);
		viewList.Add(ctrl);
		ctrl.gameObject.SetActive(true);
		ctrl.TargetLayout.SetAlpha(1f);
		updateList.Add(ctrl);
	}

	/// <summary>
	/// Shows the view in place of every open one.
	/// </summary>
	public void ChangeView(DRANETECController ctrl)
	{
		foreach (DRANETECController view in viewList.ToArray())
		{
			if (view == popUpContainer)
			{
				ClosePopUpWithContainer();
			}
			else if (view != ctrl)
			{
				RemoveView(view);
			}
		}
		AppendView(ctrl);
	}

	public void RemoveView(DRANETECController ctrl, Action complete_cb = null)
	{
		if (ctrl == null)
		{
			if (complete_cb != null)
			{
				complete_cb();
			}
			return;
		}
		viewList.Remove(ctrl);
		popUpList.Remove(ctrl);
		eventQueueList.Remove(ctrl);

		Action hide_view = () => {
			ctrl.gameObject.SetActive(false);
			if (complete_cb != null)
			{
				complete_cb();
			}
		};

		if (ctrl.TransitionController != null && ctrl.TransitionController.TransitionList.Count > 0 && ctrl.gameObject.activeInHierarchy)
		{
			ctrl.TransitionController.Hide((int idx) => hide_view());
		}
		else
		{
			hide_view();
		}
	}

	public void ShowPopUp(DRANETECController ctrl)
	{
		AppendView(ctrl);
		if (ctrl != null && !popUpList.Contains(ctrl))
		{
			popUpList.Add(ctrl);
		}
	}

	public void RemovePopUp(DRANETECController ctrl)
	{
		RemoveView(ctrl);
	}

	/// <summary>
	/// Shows the popup in the shared container, in place of the one it held.
	/// </summary>
	public void ChangePopUpWithContainer(DRANETECController ctrl, bool enable_background_click = false)
	{
		if (popUpContainer.ActivePopUp != null && popUpContainer.ActivePopUp != ctrl)
		{
			RemoveView(popUpContainer.ActivePopUp);
		}
		popUpContainer.ActivePopUp = ctrl;
		popUpContainer.EnableBackgroundClick = enable_background_click;
		if (!viewList.Contains(popUpContainer))
		{
			AppendView(popUpContainer);
		}
		AppendView(ctrl);
	}

	public void ClosePopUpWithContainer()
	{
		RemoveView(popUpContainer.ActivePopUp);
		popUpContainer.ActivePopUp = null;
		RemoveView(popUpContainer);
	}

	/// <summary>
	/// Asks the game's main state to show its shared notification popup.
	/// </summary>
	public void ShowErrorPopUp(string title, string message, Action callback = null)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["title"] = title;
		param["message"] = message;
		param["callback"] = callback;
		SingletonNode<GameRoot>.Instance.SendInterStateMessage<GameMainState>("ShowErrorPopUp", param);
	}

	/// <summary>
	/// Asks the game's main state to show its shared confirm popup; the callback gets a
	/// ConfirmButtonIndexEnum value.
	/// </summary>
	public void ShowConfirmPopUp(string title, string message, ConfirmButtonTypeEnum confirm_type, Action<int> callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["title"] = title;
		param["message"] = message;
		param["confirm_type"] = (int)confirm_type;
		param["callback"] = callback;
		SingletonNode<GameRoot>.Instance.SendInterStateMessage<GameMainState>("ShowConfirmPopUp", param);
	}
}
