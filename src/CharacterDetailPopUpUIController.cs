/*
 * Fills the character detail pop-up from the public CharacterID and CharacterGetFlag, which must
 * be set before UpdateUI. It looks up the character's data and shows its gender marker, name,
 * description and a walking animation. Back is accepted only after that first update, and it then
 * closes the pop-up through CharacterDetailPopUpUIEvent.
 */
using UnityEngine;
using System.Reflection;
using System;

/// <summary>
/// Character detail pop up user interface controller.
/// </summary>
public class CharacterDetailPopUpUIController : DRANETECController
{
	
    // Serializable fields
    [SerializeField]
    private UILabel uiTitle;

    [SerializeField]
    private UILabel uiDescription;

    [SerializeField]
    private CGAnimCharacterSwitcher uiCharIcon;

    [SerializeField]
    private DRANETECSelector genderSelector;

    [SerializeField]
    private UI2DSprite characterGetFlag;

    public int CharacterID;

    public string Description;

    public bool CharacterGetFlag;
	
    // Use this for update outside
	public override void UpdateUI()
	{
        characterGetFlag.gameObject.SetActive(CharacterGetFlag);

        CharacterAssetManager.CharacterSet cs = SingletonNode<CharacterAssetManager>.Instance.GetCharSet((CharacterAssetManager.CharacterNameEnum)CharacterID);

        // Only MALE shows "M"; any other gender value shows "F".
        if(cs.Gender == CharacterAssetManager.GenderEnum.MALE)
        {
            this.genderSelector.SetActive("M");
        }else{
            this.genderSelector.SetActive("F");
        }

        // Animate the character walking
        animateUICharacter(uiCharIcon, CharacterID);

        uiDescription.text = cs.Description;

        uiTitle.text = cs.Label;

        IsNotUpdatedYet = false;
	}

    /// <summary>
    /// Same walk-down setup as on the collection screen. Unscaled time keeps the character moving
    /// while the game is paused through Time.timeScale.
    /// </summary>
    private void animateUICharacter(CGAnimCharacterSwitcher anim_char_switcher, int char_id)
    {
        anim_char_switcher.SetAnimFromCache(CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_DOWN, 0, (CharacterAssetManager.CharacterNameEnum)char_id);
        anim_char_switcher.GetAnimator().updateMode = AnimatorUpdateMode.UnscaledTime;
        anim_char_switcher.GetAnimator().SetTrigger("DownWalk");
        anim_char_switcher.GetAnimator().SetBool("IsWalking", true);
    }

    /// <summary>
    /// Backs the button event.
    /// </summary>
    public void BackButtonEvent()
    {
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Back Button Triggered!", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name), HelperTools.LogLevel.PRODUCTION);

        // Back is ignored until UpdateUI has cleared IsNotUpdatedYet.
        if(IsNotUpdatedYet)
        {
            HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Preventing Back Button Triggered!", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name), HelperTools.LogLevel.ERROR);
            return;
        }

        // The event component must be on the same GameObject; its CloseButtonClick plays the
        // cancel sound and removes the pop-up.
        CharacterDetailPopUpUIEvent ui_event = GetComponent<CharacterDetailPopUpUIEvent>();
        ui_event.CloseButtonClick();
    }

}
