// Stand-in of NGUI's UIPanel: keeps its alpha (0 to 1) and depth; nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;

	public override float alpha { get { return mAlpha; } set { mAlpha = value < 0f ? 0f : (value > 1f ? 1f : value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
}
