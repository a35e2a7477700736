/*
 * Maps SpriteNameEnum values to UI sprites through a serialized list of SpriteSet records. A
 * lookup returns the sprite of the first record with that Name, or null when none matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class SpriteAsset : ScriptableObject
{
	public enum SpriteNameEnum
	{
		TROPHY_A = 0,
		TROPHY_B = 1,
		TROPHY_C = 2,
		TROPHY_D = 3,
		TROPHY_E = 4,
	}

	[Serializable]
	public class SpriteSet
	{
		public string                Label;
		public string                Description;
		public SpriteNameEnum        Name;           
		public Sprite                UISprite;
	}


	[SerializeField] private List<SpriteSet> spriteSetList;


	[SerializeField] private List<Sprite> spriteList;

	public Sprite GetSprite(SpriteNameEnum id)
	{
		// Duplicate Names are ignored; only the first record in list order is used.
		SpriteSet setField = spriteSetList.FirstOrDefault(x => x.Name == id);
		if (setField != null)
			return setField.UISprite;

		return null;
	}
}
