// Stand-in of NGUI's UIToggle: a checkbox that keeps its value.
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	[SerializeField] bool mIsActive;

	public bool value { get { return mIsActive; } set { mIsActive = value; } }
}
