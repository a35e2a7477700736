/*
 * Shows every character as a paged grid of up to eight cards, each drawn from the player's
 * collection status. UpdateUI rebuilds the paging from the character enum on every call, sets the
 * "page of total" title and lets the list call back once per card. Each card is then filled a
 * frame later by a coroutine that reads activePage. ShowNextPage, ShowPreviousPage and Swipe
 * change activePage with wrap-around and call UpdateUI again. BackButtonEvent hands over to
 * CharacterCollectionScreenUIEvent once the screen has been drawn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;

/// <summary>
/// Character collection screen user interface controller.
/// </summary>
public class CharacterCollectionScreenUIController : DRANETECController
{
    public enum UIStateEnum
    {
        LIST_STATE,
        ITEM_STATE,
        LIST_STATE_LAST
    }

    // Constant variables
    private const int MAX_ITEM_PER_PAGE = 8;

    // Component Reference
    [SerializeField]
    private DRANETECList listController;

    [SerializeField]
    private UILabel titleText;

    public string DetailText;

    public UIStateEnum ActiveState;

    public List<string> MessageList;

    // Running index
    private int activePage = 0;
    private int activeItemIDX = 0;

    // Total page counter
    private int totalPage = 0;

    // Paging data variable
    // character[][] = list of multiple pages where each page has list of character ids
    private List<List<int>> characterPaging;

    /// <summary>
    /// Runs on first show and on every page turn, so the BGM request and the paging rebuild repeat
    /// each time. The flag is cleared only at the end.
    /// </summary>
    public override void UpdateUI()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip( "MyPage_BGM", SoundManager.UISoundClipEnum.BGM_OPENING01, 0.0f, true, 1.0f, 1.0f, SoundClipData.ClipType.BGM );

        constructMessagePagination();
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]ActivePage:{3} ListCount:{4} TotalPage:{5}", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name, activePage, characterPaging[activePage].Count, totalPage), HelperTools.LogLevel.PRODUCTION);
        //set the title
        titleText.text = string.Format(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(
            GameTextAsset.GameTextIDEnum.CHARACTER_COLLECTION_TITLE_TEXT), (activePage + 1), totalPage);

        // Set up the list item
        listController.ListCount = characterPaging[activePage].Count;
        // The callback gets the card's position on the current page (0 to 7) and starts one
        // coroutine per card.
        listController.InitItemList((idx, cur_item) =>
        {       
            StartCoroutine(delayedShowAnimateCharacter(idx, cur_item));
        });

        // Set the flag
        IsNotUpdatedYet = false;
    }

    /// <summary>
    /// Fills one card after waiting for the end of the frame. It reads activePage when it runs, so
    /// the card shows a character from the page active at that moment.
    /// </summary>
    private IEnumerator delayedShowAnimateCharacter(int idx, DRANETECListItem cur_item)
    {
        yield return new WaitForEndOfFrame();

        // Get the active character id from the paging
        CharacterAssetManager.CharacterSet cs = SingletonNode<CharacterAssetManager>.Instance.GetCharSet((CharacterAssetManager.CharacterNameEnum)characterPaging[activePage][idx]);
        // Get the corresponding character status

        int book_status_val = -1;
        // Characters with no entry in the collection status dictionary appear as "???" and LOCKED.
        // A stored value is cast to BookStatusEnum, and that enum's name becomes the selector
        // state.
        if(SingletonNode<UserStatusManager>.Instance.CharacterCollectionBookStatus.TryGetValue((int)cs.Name, out book_status_val))
        {
            // Set the selector by referring to the status
            CharacterCollectionScreenUIListItem.BookStatusEnum bs = (CharacterCollectionScreenUIListItem.BookStatusEnum)book_status_val;
            (cur_item as CharacterCollectionScreenUIListItem).UISelector.SetActive(bs.ToString());

            (cur_item as CharacterCollectionScreenUIListItem).CharName.text = cs.Label;
            (cur_item as CharacterCollectionScreenUIListItem).CharID = (int)cs.Name;
            (cur_item as CharacterCollectionScreenUIListItem).BookStatus = bs;

            switch (bs)
            {
                case CharacterCollectionScreenUIListItem.BookStatusEnum.NEW:
                    (cur_item as CharacterCollectionScreenUIListItem).UISelector.SetActive("NEW");
                    break;
                case CharacterCollectionScreenUIListItem.BookStatusEnum.OPENED:
                    (cur_item as CharacterCollectionScreenUIListItem).UISelector.SetActive("OPENED");
                    break;                   
            }

            Animator cur_animator = (cur_item as CharacterCollectionScreenUIListItem).Character.GetAnimator();
            animateUICharacter(((cur_item as CharacterCollectionScreenUIListItem).Character), (int)cs.Name);

        }
        else
        {
            (cur_item as CharacterCollectionScreenUIListItem).CharName.text = "???";
            (cur_item as CharacterCollectionScreenUIListItem).BookStatus = CharacterCollectionScreenUIListItem.BookStatusEnum.LOCKED;
            (cur_item as CharacterCollectionScreenUIListItem).UISelector.SetActive("LOCKED");
        }
        // ListIndex is the position across all pages: on the second page (activePage 1), the
        // fourth card (idx 3) gets 1 * 8 + 3 = 11.
        cur_item.ListIndex = (activePage * CharacterCollectionScreenUIController.MAX_ITEM_PER_PAGE) + idx;

    }

    /// <summary>
    /// Sets the cached walk-down animation and uses unscaled time, so the walk keeps playing while
    /// Time.timeScale is 0.
    /// </summary>
    private void animateUICharacter(CGAnimCharacterSwitcher anim_char_switcher, int char_id)
    {
        anim_char_switcher.SetAnimFromCache(CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_DOWN, 0, (CharacterAssetManager.CharacterNameEnum)char_id);
        anim_char_switcher.GetAnimator().updateMode = AnimatorUpdateMode.UnscaledTime;
        anim_char_switcher.GetAnimator().SetTrigger("DownWalk");
        anim_char_switcher.GetAnimator().SetBool("IsWalking", true);
    }


    public void ShowNextPage()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
        // Wraps around: from the last page it goes back to page 0. totalPage comes from the last
        // UpdateUI.
        if(activePage < totalPage - 1)
        {
            activePage += 1;
        }
        else
        {
            activePage = 0;
        }
        UpdateUI();
    }

    public void ShowPreviousPage()
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip(SoundManager.UISoundClipEnum.BUTTON_DECIDE);
        // Wraps the other way: from page 0 it jumps to the last page, totalPage - 1.
        if(activePage > 0)
        {
            activePage -= 1;
        }
        else
        {
            activePage = totalPage - 1;
        }
        UpdateUI();
    }

    /// <summary>
    /// Constructs the message pagination.
    /// </summary>
    private void constructMessagePagination()
    {
        // Builds pages in enum order, skipping NONE. characterPaging[p] ends up holding the
        // characters at running positions 8p to 8p + 7.
        characterPaging = new List<List<int>>();

        int item_idx = 0;
    
        foreach (var character_val in System.Enum.GetValues(typeof(CharacterAssetManager.CharacterNameEnum)))
        {
            if((int)character_val == (int)CharacterAssetManager.CharacterNameEnum.NONE)
            {
                continue;
            }

            // Integer page of the running position: position 13 gives 13 / 8 = 1.625, truncated to
            // page 1.
            int p_idx = (int)((float)item_idx / MAX_ITEM_PER_PAGE);

            if(p_idx % MAX_ITEM_PER_PAGE == 0)
            {
                characterPaging.Add(new List<int>());
            }

            characterPaging[p_idx].Add((int)character_val);
            item_idx++;
        }

        // For example, 20 characters (after NONE is skipped) give (int)(20 / 8) + 1 = 3 pages.
        totalPage = ((int)((float)item_idx / MAX_ITEM_PER_PAGE)) + 1;
    }


    public void Swipe(Dictionary<string, object> param)
    {

        // Throws if the payload has no "direction" entry or that entry isn't a Vector2.
        Vector2 swp_vec = (Vector2)param["direction"];

        // Only mostly horizontal swipes turn the page. A rightward swipe (positive x) goes back, a
        // leftward one goes forward, and vertical swipes are ignored.
        if(Mathf.Abs(swp_vec.x) > Mathf.Abs(swp_vec.y))
        {
            if(swp_vec.x > 0)
            {
                ShowPreviousPage();
            }
            else
            {
                ShowNextPage();
            }
        }
    }


    /// <summary>
    /// Backs the button event.
    /// </summary>
    public void BackButtonEvent()
    {
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Back Button Triggered!", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name), HelperTools.LogLevel.PRODUCTION);

        // Back is ignored until UpdateUI has run and cleared IsNotUpdatedYet.
        if(IsNotUpdatedYet)
        {
            HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Preventing Back Button Triggered!", DateTime.UtcNow, GetType().Name, MethodBase.GetCurrentMethod().Name), HelperTools.LogLevel.ERROR);
            return;
        }

        // The event component must sit on the same GameObject; GoToMyPage pushes "GoToMyPage" to
        // ViewManager.
        CharacterCollectionScreenUIEvent ui_event = GetComponent<CharacterCollectionScreenUIEvent>();
        ui_event.GoToMyPage();

    }

}
