// Stand-in of NGUI's UILabel: a widget that keeps its text (null becomes empty, as in NGUI).
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }
}
