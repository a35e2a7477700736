// Stand-in of NGUI's UIInput: keeps its value and shows it in its label (the label's first text when the value is empty); typed text passes onValidate character by character.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public delegate char OnValidate(string text, int charIndex, char addedChar);

	public UILabel label;
	public OnValidate onValidate;

	[SerializeField] string mValue = "";
	[System.NonSerialized] string mDefaultText;
	[System.NonSerialized] bool mInitialized;

	public string defaultText { get { Init(); return mDefaultText; } set { Init(); mDefaultText = value ?? ""; UpdateLabel(); } }

	public string value
	{
		get { return mValue; }
		set { Init(); mValue = value ?? ""; UpdateLabel(); }
	}

	/// <summary>Typing: each character goes through onValidate (a returned (char)0 drops it), then the value is updated.</summary>
	public void Insert(string text)
	{
		string s = mValue;
		foreach (char c in text ?? "")
		{
			char ch = onValidate != null ? onValidate(s, s.Length, c) : c;
			if (ch != 0) s += ch;
		}
		value = s;
	}

	protected void Start() { Init(); UpdateLabel(); }

	void Init()
	{
		if (mInitialized || label == null) return;
		mInitialized = true;
		mDefaultText = label.text;
	}

	void UpdateLabel()
	{
		if (label != null) label.text = string.IsNullOrEmpty(mValue) ? (mDefaultText ?? "") : mValue;
	}
}
