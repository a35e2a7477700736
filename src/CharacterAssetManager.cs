/*
 * Looks up per-character data by CharacterNameEnum. A serialized list of CharacterSet records
 * supplies UI sprites, whole records and the villager subset. A separate flat sprite list holds
 * the walking and died sprites, reached by index arithmetic on the enum value. The record lookups
 * return the first record whose Name matches, or null when none does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class CharacterAssetManager : SingletonNode<CharacterAssetManager>
{
	public enum GenderEnum
	{
		MALE   = 0,
		FEMALE = 1,
	}

	public enum CharacterNameEnum
	{
		NONE = -1,
		BIISUTO      = 0,
		MEISA      = 1,
		ZOORU       = 2,
		MAMU        = 3,
		SAIRESU  = 4,
		RIZA        = 5,
		RUUKU   = 6,
		REIRA     = 7,
		KEN       = 8,
		MINA        = 9,
		ZAKKU      = 10,
		CHUGI      = 11,
		BEN        = 12,
		BONII       = 13,
		MOTA      = 14,
		MINTO      = 15,
		RUISU        = 16,
		NIINA        = 17,
		GAASU      = 18,
		JYEEN       = 19,
		BUSA      = 20,
		KUMI       = 21,
		KONGU      = 22,
		AI        = 23,
		MAAKU       = 24,
		EMII        = 25,
		ZEN        = 26,
		JIINA       = 27,
		AASAA       = 28,
		TEENA       = 29,
		REN        = 30,
		SARA       = 31,
		POORU       = 32,
		MARIA       = 33,
		JYOOJI       = 34,
		MAMI       = 35,
		SAKI        = 36,
		TOMU        = 37,
		RIN        = 38,
		MAKI        = 39,
		ROO        = 40,
		MEI         = 41,
		DAN        = 42,
		MIMI         = 43,
		SAMU       = 44,
		MOE        = 45,
		BOBU        = 46,
		JIMU       = 47,
		BURIIZA    = 48,
		KING        = 100,
    }


	public enum DirectionEnum
	{
		DOWN   = 0,
		UP     = 1,
		RIGHT  = 2,
		LEFT   = 3,
		DIED   = 4,
	}


	[Serializable]
	public class CharacterSet
	{
		public string                    Label;
		public string                    Description;
		public GenderEnum                Gender;      
		public int                       Age;     
		public string                    CharacterType; 
		public CharacterNameEnum         Name;           
        public Sprite                    UISprite;
		public AnimationClip			LeftAnim;           
		public AnimationClip			RightAnim;           
		public AnimationClip			UpAnim;           
		public AnimationClip			DownAnim;           
	}


	[SerializeField] private List<CharacterSet> charSetList;

	[SerializeField] private List<Sprite> spriteList;

	public Sprite GetUICharSprite(CharacterNameEnum id)
	{
		// Duplicate entries for the same Name are ignored; only the first one in list order is
		// used.
		CharacterSet setField = charSetList.FirstOrDefault(x => x.Name == id);
		if (setField != null)
			return setField.UISprite;

		return null;
	}


	public CharacterSet GetCharSet(CharacterNameEnum id)
	{
		return charSetList.FirstOrDefault(x => x.Name == id);
	}


	/// <summary>
	/// The characters whose CharacterType is VILLAGER: the ones who walk about the home page.
	/// </summary>
	public List<CharacterSet> GetVilagers()
	{
		// The match is exact and case-sensitive, so "Villager" or a trailing space leaves that
		// character out.
		return charSetList.FindAll(x => x.CharacterType == "VILLAGER");
	}


	public Sprite GetCharacterSprite(CharacterNameEnum id, DirectionEnum dir)
	{
		Sprite sprite = null;
		// A dir value outside the five cases leaves sprite null.
		switch (dir)
		{
			case DirectionEnum.DOWN:
				// Each character owns eight consecutive sprites, and the four directions take
				// offsets 0, 2, 4 and 6 within that block. For example, MEISA (1) facing RIGHT
				// reads index 1*8+4 = 12. NONE (-1) gives a negative index, which the list indexer
				// rejects with an exception.
				sprite = spriteList[(int)id*8];
				break;

			case DirectionEnum.UP:
				sprite = spriteList[(int)id*8+2];
				break;

			case DirectionEnum.RIGHT:
				sprite = spriteList[(int)id*8+4];
				break;

			case DirectionEnum.LEFT:
				sprite = spriteList[(int)id*8+6];
				break;

			case DirectionEnum.DIED:
				// Died sprites sit one per character from index 926 upward, not inside the
				// eight-sprite blocks. For example, ZOORU (2) reads index 928.
				sprite = spriteList[(int)id+926];
				break;
		}

		return sprite;
	}
}
