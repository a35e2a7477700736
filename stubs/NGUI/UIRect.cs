// Stand-in of NGUI's UIRect: the common base of widgets and panels (alpha; anchors are not kept, so UpdateAnchors does nothing).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	public void UpdateAnchors() { }
}
