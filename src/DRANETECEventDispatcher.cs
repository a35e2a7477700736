/*
 * Routes gesture and pointer callbacks on this object to the receivers listed in the inspector.
 * Each gesture method fills the shared param dictionary, or passes a bool or this GameObject
 * directly, and then calls ProcessDispatch. ProcessDispatch hands that payload and the entry's
 * EventKey to every entry whose EventType matches. The component registers with the GameRoot
 * singleton on enable and unregisters on disable, but only when the singleton exists. The
 * dictionary is reused, so a receiver that keeps the reference will see it cleared by the next
 * gesture.
 */
using UnityEngine;
using ValraDor.ProjectG.ClientCore;
using System;
using System.Collections.Generic;
using ValraDor.ProjectG.ClientApp;

/// <summary>
/// CG UI 事件派发器
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class DRANETECEventDispatcher : MonoBehaviour {

	//定义需要派发的接收类
	[SerializeField]
	private List<EventData> dispatchList;

	/// <summary>
	/// 派发的参数
	/// </summary>
	Dictionary<string, object> param = new Dictionary<string, object>();

	/// <summary>
	/// 事件的携带参数(需要时再加)
	/// </summary>
	[Serializable]
	public class EventData
	{
		/// <summary>
		/// 事件类型
		/// </summary>
		public DRANETECEventTypeEnum EventType;
		/// <summary>
		/// Receiver whose ReceivedEvent is called when EventType matches the dispatched gesture.
		/// </summary>
		public DRANETECEventReceiver EventReceiver;
		/// <summary>
		/// Passed as the key argument, so one receiver can tell apart several entries that point at
		/// it.
		/// </summary>
		public string EventKey;
	}

	void OnEnable()
	{
		// If GameRoot does not exist yet, this enable registers nothing, and this class does not
		// try again.
		if (SingletonNode<GameRoot>.Instance != null)
			SingletonNode<GameRoot>.Instance.RegisterDispatchers(this);
	}

	void OnDisable()
	{
		if (SingletonNode<GameRoot>.Instance != null)
			SingletonNode<GameRoot>.Instance.UnRegisterDispatchers(this);
	}

	/// <summary>
	/// 轻拍
	/// </summary>
	/// <param name="target">触碰点的坐标</param>
	/// <param name="is_start">轻拍是否开始</param>
	public void Tapping(Vector2 target, bool is_start)
	{
		// Cleared first so keys left by another gesture, such as "is_start_panning", do not appear
		// in a Tap payload.
		param.Clear();
		param["pos"] = target;
		param["is_start_tapping"] = is_start;
		ProcessDispatch(DRANETECEventTypeEnum.Tap, param);
	}

	/// <summary>
	/// 轻扫（移动）
	/// </summary>
	/// <param name="target">拖动点的坐标</param>
	/// <param name="is_start">是否开始拖动</param>
	public void Panning(Vector2 target, bool is_start)
	{
		param.Clear();
		param["pos"] = target;
		param["is_start_panning"] = is_start;
		ProcessDispatch(DRANETECEventTypeEnum.Panning, param);
	}

	/// <summary>
	/// 夹放
	/// </summary>
	/// <param name="zoom_factor">夹放的数值</param>
	/// <param name="center">中心点坐标</param>
	/// <param name="is_start">是否开始夹放</param>
	public void Zooming(float zoom_factor, Vector2 center, bool is_start)
	{
		param.Clear();
		param["zoom_factor"] = zoom_factor;
		param["center"] = center;
		param["is_start_zooming"] = is_start;
		ProcessDispatch(DRANETECEventTypeEnum.Zooming, param);
	}

	/// <summary>
	/// 快速滑动
	/// </summary>
	/// <param name="direction">滑动方向</param>
	public void Swipe(Vector2 direction)
	{
		param.Clear();
		param["direction"] = direction;
		ProcessDispatch(DRANETECEventTypeEnum.Swipe, param);
	}

	/// <summary>
	/// 悬停
	/// </summary>
	public void OnHover(bool isOver)
	{
		// Hover and Press pass the bool itself as data, not the dictionary.
		ProcessDispatch(DRANETECEventTypeEnum.Hover, isOver);
	}

	/// <summary>
	/// 按下
	/// </summary>
	public void OnPress(bool isDown)
	{
		ProcessDispatch(DRANETECEventTypeEnum.Press, isDown);
	}

	/// <summary>
	/// 单击事件
	/// </summary>
	public void OnClick()
	{
		// Click and double click pass this GameObject so the receiver can identify the source.
		ProcessDispatch(DRANETECEventTypeEnum.Click, this.gameObject);
	}

	public void OnDoubleClick()
	{
		ProcessDispatch(DRANETECEventTypeEnum.DoubleClick, this.gameObject);
	}

	/// <summary>
	/// 处理分发
	/// </summary>
	private void ProcessDispatch(DRANETECEventTypeEnum active_type, object data = null)
	{
		// Entries are visited in list order. Several entries may share a type and each one is
		// called, so a duplicate entry receives the event twice.
		foreach (EventData recv in dispatchList)
		{
			if (recv.EventType.Equals(active_type))
			{
				recv.EventReceiver.ReceivedEvent(recv.EventKey, data);//传入参数获取其他需要的值
			}
		}
	}
}
