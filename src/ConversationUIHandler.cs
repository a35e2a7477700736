/*
 * Shows one line of dialogue: SetText fills the label, and SetCharacter casts the index to a
 * character name to fetch its UI sprite.
 */
using UnityEngine;

public class ConversationUIHandler : MonoBehaviour
{
    [SerializeField]
    private UILabel Text;
    [SerializeField]
    private UI2DSprite Character;
    public void SetCharacter(int idx)
    {
        Character.sprite2D = SingletonNode<CharacterAssetManager>.Instance.GetUICharSprite((CharacterAssetManager.CharacterNameEnum)idx);
    }

    public void SetText(string txt)
    {
        Text.text = txt;
    }
}
