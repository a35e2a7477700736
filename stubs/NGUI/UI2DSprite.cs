// Stand-in of NGUI's UI2DSprite: keeps its Unity Sprite; a sprite put in nextSprite becomes sprite2D at the end of the frame, as NGUI does on its update.
using UnityEngine;

public class UI2DSprite : UIWidget
{
	[SerializeField] Sprite mSprite;
	[System.NonSerialized] public Sprite nextSprite;

	public Sprite sprite2D
	{
		get { return mSprite; }
		set { if (mSprite != value) { mSprite = value; nextSprite = null; } }
	}

	protected void LateUpdate()
	{
		if (nextSprite != null)
		{
			if (nextSprite != mSprite) sprite2D = nextSprite;
			nextSprite = null;
		}
	}
}
