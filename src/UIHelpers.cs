using System;
using System.Collections.Generic;
using UnityEngine;

namespace UIHelpers
{
	/// <summary>
	/// An event a view's receiver pushes to ViewManager for the state node to read; the parameters
	/// are copied, as senders reuse their dictionaries.
	/// </summary>
	public class UIEventData
	{
		public string EventName;
		public Dictionary<string, object> EventParam;

		public UIEventData(string event_name, Dictionary<string, object> event_param = null)
		{
			EventName = event_name;
			EventParam = event_param == null ? new Dictionary<string, object>() : new Dictionary<string, object>(event_param);
		}
	}

	/// <summary>
	/// One screen of a state: its prefab, and the controller of the copy loaded from it.
	/// </summary>
	[Serializable]
	public class UIData
	{
		public string Name;
		public GameObject UIPrefabs;
		public Dictionary<string, object> ParameterData = new Dictionary<string, object>();

		private DRANETECController controllerObject;

		public DRANETECController ControllerObject
		{
			get { return controllerObject; }
		}

		public DRANETECTransition TransitionObject
		{
			get { return controllerObject != null ? controllerObject.TransitionController : null; }
		}

		/// <summary>
		/// A removed view is left inactive and counts as not loaded.
		/// </summary>
		public bool IsLoaded
		{
			get { return controllerObject != null && controllerObject.gameObject.activeSelf; }
		}

		/// <summary>
		/// Loads a fresh copy of the prefab under the layer, in place of a removed one, unless a copy
		/// is loaded.
		/// </summary>
		public void LoadPrefabs(GameObject layer)
		{
			if (IsLoaded)
			{
				return;
			}
			if (controllerObject != null)
			{
				UnityEngine.Object.Destroy(controllerObject.gameObject);
			}
			GameObject ui_object = (GameObject)UnityEngine.Object.Instantiate(UIPrefabs);
			ui_object.name = UIPrefabs.name;
			ui_object.transform.parent = layer.transform;
			ui_object.SetActive(true);
			controllerObject = ui_object.GetComponent<DRANETECController>();
		}
	}

	[Serializable]
	public class UICollection
	{
		public List<UIData> UIDataList = new List<UIData>();

		public UIData GetUIData(string ui_name)
		{
			return UIDataList.Find(x => x.Name == ui_name);
		}
	}
}
