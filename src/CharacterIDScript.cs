using UnityEngine;

// Note: 플레이어 본인이나, 팔로어에게 부착해 어떤 캐릭터인지를 구별해주는 스크립트
public class CharacterIDScript : MonoBehaviour {
	// identifying script
	public CharacterAssetManager.CharacterNameEnum CharacterID;
}
