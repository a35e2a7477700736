/*
 * Fills a trophy detail popup and handles its closing. UpdateUI puts three fixed trophy sprites
 * and the three public description strings into the serialized widgets, and it clears the title.
 * OnPopUpClosed runs from TrophyDetailPopUpUIEvent before ViewManager closes the popup.
 */
using UnityEngine;
using System.Collections; // For Coroutine
using System.Collections.Generic; // For Dictionary

public class TrophyDetailPopUpUIController : DRANETECController 
{
    public  int TrophyID1;
    public string Description1;
    public  int TrophyID2;
    public string Description2;
    public  int TrophyID3;
    public string Description3;


    // Local
    [SerializeField]
    private UILabel uiTitle;
    
    /// <summary>
    /// Indices 0 to 2 of both lists are written to directly. Each list needs at least three
    /// entries, or UpdateUI throws an ArgumentOutOfRangeException.
    /// </summary>
    [SerializeField]
    private List<UILabel> uiDescriptionList;

    [SerializeField]
    private List<UI2DSprite> uiCharIconList;

    //--
    public override void UpdateUI()
    {
        uiCharIconList[0].sprite2D = SingletonNode<GameRoot>.Instance.MasterSprite.GetSprite(SpriteAsset.SpriteNameEnum.TROPHY_A);
        uiCharIconList[1].sprite2D = SingletonNode<GameRoot>.Instance.MasterSprite.GetSprite(SpriteAsset.SpriteNameEnum.TROPHY_B);
        uiCharIconList[2].sprite2D = SingletonNode<GameRoot>.Instance.MasterSprite.GetSprite(SpriteAsset.SpriteNameEnum.TROPHY_C);

        // Each description field maps by position to a label: Description1 goes to label 0,
        // Description2 to label 1 and Description3 to label 2.
        uiDescriptionList[0].text = Description1;
        uiDescriptionList[1].text = Description2;
        uiDescriptionList[2].text = Description3;
        uiTitle.text = string.Empty;
    }

    public void OnPopUpClosed()
    {
        // The selector manager is given null here, before the popup container is closed.
        SingletonNode<ButtonSelectorManager>.Instance.SetEnable(null);
    }
}
