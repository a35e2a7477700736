/*
 * One character card in the collection list, holding its label, id, walking sprite, state selector
 * and book status; the status names double as selector states.
 */
using UnityEngine;


public class CharacterCollectionScreenUIListItem : DRANETECListItem
{
    public enum BookStatusEnum
    {
        LOCKED,
        NEW,
        OPENED
    }

    public UILabel CharName;

    public int CharID;

    public CGAnimCharacterSwitcher Character;

    public DRANETECSelector UISelector;

    public CharacterCollectionScreenUIListItem.BookStatusEnum BookStatus;

}
