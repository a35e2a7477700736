/*
 * Runs the my-page screen. Each UpdateUI starts ads and background music and gives every slot in
 * charList a character with its walk-down animation. It then shows the layout, sets the treasure
 * box state and fills the coin, potion and bom labels. Going to a stage takes two steps:
 * HideButton activates wallCollider and hides the layout, then animateCharacter sets
 * allowMoveAvatarToGate so Update walks the main hero down to y -530 and runs the finish callback.
 * IsNotUpdatedYet, cleared at the end of UpdateUI, keeps BackButtonEvent from acting before setup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

// 基本UIController Class *Link: DRANETECController
//-----------------------------------------------------------------
public class MyPageScreenUIController : DRANETECController
{
    
	[SerializeField] private DRANETECTransition layoutTransitioner;
	[SerializeField] private DRANETECSelectorAnimator treasureBoxAnimator;
    [SerializeField] private DRANETECSelector treasureBoxSelector;
    private bool allowMoveAvatarToGate = false;
    /// <summary>
    /// Slots are set up in the inspector; UpdateUI overwrites each NameID according to its
    /// CharType.
    /// </summary>
    [SerializeField] private List<CharacterData> charList;
    [System.Serializable]
    public class CharacterData
    {
        public CharacterListEnum CharType = CharacterListEnum.KING;
        public CGAnimCharacterSwitcher CharacterSwitcher;
        public CharacterAssetManager.CharacterNameEnum NameID = 0;
    }
    public enum CharacterListEnum : int
    {
        KING = 0,
        MAIN_HERO,
        MEMBER,
        SHOPPER,
        COLLECTION_KEEPER,
        PET,
    }
    /// <summary>
    /// Set during UpdateUI from the MAIN_HERO slot. moveMainCharToGate reads it, so that slot must
    /// exist before HideButton is used.
    /// </summary>
    private CharacterData mainHeroChar = null;
    /// <summary>
    /// Holds the villager indices already used in this showing of the screen, so MEMBER slots get
    /// distinct characters.
    /// </summary>
    private List<int> randomMemberList;

	[SerializeField] private UILabel coinText;
	[SerializeField] private UILabel potionText;
	[SerializeField] private UILabel bomText;
    [SerializeField] private UI2DSprite wallCollider;


    private void Awake()
    {
        // The list is created once and cleared at each UpdateUI, so only the villagers chosen for
        // the same showing are excluded.
        randomMemberList = new List<int>();
    }

    //---------------------------------------------
    // 継承用関数   ** オーバーライド **
    //---------------------------------------------
    /// <summary>
    ///   [ｵｰﾊﾞｰﾗｲﾄﾞ]ＵＩ内容更新（ＵＩを表示する前処理）
    /// </summary>
    public override void UpdateUI()
    {
        GameRoot gr = SingletonNode<GameRoot>.Instance;
        gr.ShowAdds();
		SingletonNode<SoundManager>.Instance.PlayUIClip("MyPage_BGM",SoundManager.UISoundClipEnum.BGM_MYPAGE ,0,true ,1 ,1 ,SoundClipData.ClipType.BGM);
        randomMemberList.Clear();
        for (int i = 0; i < charList.Count; i++)
        {
            var swc = charList[i].CharacterSwitcher;
            // UnscaledTime keeps these animations running independently of Time.timeScale.
            swc.GetAnimator().updateMode = AnimatorUpdateMode.UnscaledTime;
            switch (charList[i].CharType)
            {
                case CharacterListEnum.SHOPPER:
                    charList[i].NameID = CharacterAssetManager.CharacterNameEnum.RIN;
                    break;
                case CharacterListEnum.COLLECTION_KEEPER:
                    charList[i].NameID = CharacterAssetManager.CharacterNameEnum.MOE;
                    break;
                case CharacterListEnum.PET:
                    charList[i].NameID = CharacterAssetManager.CharacterNameEnum.BURIIZA;
                    break;
                case CharacterListEnum.KING:
                    charList[i].NameID = CharacterAssetManager.CharacterNameEnum.KING;
                    break;
                case CharacterListEnum.MAIN_HERO:
                    mainHeroChar = charList[i];
                    charList[i].NameID = SingletonNode<UserStatusManager>.Instance.GetMainCharacter();
                    break;
                case CharacterListEnum.MEMBER:
                    int randomMember = 2;
                    var villagers = SingletonNode<CharacterAssetManager>.Instance.GetVilagers();
                    // Draws until an index not yet used is found, so the number of MEMBER slots
                    // must not exceed the villager count for this loop to end. With 3 villagers
                    // and indexes 0 and 2 taken, only a draw of 1 exits.
                    while(true)
                    {
                        // Integer Random.Range excludes the maximum, giving a valid index from 0
                        // to villagers.Count - 1.
                        randomMember = UnityEngine.Random.Range(0, villagers.Count);
                        if (!randomMemberList.Contains(randomMember))
                        {
                            randomMemberList.Add(randomMember);
                            break;
                        }
                    }
                    charList[i].NameID = villagers[randomMember].Name;
                    break;

            }
            // Every slot, fixed ones included, starts facing down and walking.
            swc.SetAnimFromCache(CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_DOWN, 0, charList[i].NameID);
            swc.GetAnimator().SetTrigger("DownWalk");
            swc.GetAnimator().SetBool("IsWalking", true);
        }

		layoutTransitioner.Show(null);
		// With no new announcement the box shows its Empty state; otherwise its animation plays.
		if( SingletonNode<UserStatusManager>.Instance.IsNoNewAnnounce() ) 
		{
            treasureBoxSelector.SetActive("Empty");
		} 
		else

		{
			treasureBoxAnimator.Play();
		}
		UpdateUserStatus();
        IsNotUpdatedYet = false;
    }


	public void UpdateUserStatus()
	{
		coinText.text = SingletonNode<UserStatusManager>.Instance.GetCurrentCoin().ToString();
		potionText.text = SingletonNode<UserStatusManager>.Instance.GetCurrentPotion().ToString();
		bomText.text = SingletonNode<UserStatusManager>.Instance.GetCurrentBom().ToString();
	}


    public CharacterData GetCharData(int idx)
    {
        return charList[idx];
    }

    public CharacterData GetCharData(CGAnimCharacterSwitcher acs)
    {
        // List.Find returns null when no slot uses this switcher, and MyPageScreenUIEvent checks
        // for that.
        return charList.Find(x => (x.CharacterSwitcher == acs));
    }


	public void OpenTreasureBox()
	{
		// Called by MyPageScreenUIEvent, which then waits half a second before reporting
		// OnToAnnounceClicked.
		treasureBoxAnimator.Stop();
		treasureBoxAnimator.Show(2);
	}
	
	public void CloseTreasureBox()
	{
		// Makes the same choice as the end of UpdateUI, so the box returns to Empty or resumes its
		// animation.
		if( SingletonNode<UserStatusManager>.Instance.IsNoNewAnnounce() ) 
		{
            treasureBoxSelector.SetActive("Empty" );
		} 
		else
			
		{
			treasureBoxAnimator.Resume();
		}
	}

    public void HideButton(System.Action cb_finish = null)
    {
        // Activated before the layout hides, and not deactivated anywhere in this class.
        wallCollider.gameObject.SetActive(true);
        // The gate walk starts only when the hide transition calls back; the callback ignores its
        // index argument.
        layoutTransitioner.Hide((int idx) =>
        {
            StartCoroutine(animateCharacter(cb_finish));
        });
    }

    /// <summary>
    /// Updates for frame by frame
    /// </summary>
    private void Update()
    {
        if ( allowMoveAvatarToGate )  //Avatar MOVE FUNC
        {
            moveMainCharToGate();
        }
    }

    /// <summary>
    /// AvatarがGateをくぐるように移動させるFUNC
    /// </summary>
    private void moveMainCharToGate()
    {
        var cPos =  mainHeroChar.CharacterSwitcher.transform.localPosition;
        // The hero moves 200 units per unit of customDeltaTime, so 0.02 per frame moves it 4 units
        // down; the walk stops once y is at or below -530.
        cPos.y -= TimeManagerScript.customDeltaTime * 200f ;
        mainHeroChar.CharacterSwitcher.transform.localPosition= cPos;
        mainHeroChar.CharacterSwitcher.GetAnimator().speed = 2.3f;
        if (cPos.y <= -530f)
        {
            allowMoveAvatarToGate = false;
        }
    }

    IEnumerator animateCharacter(System.Action cb_finish)
    {
        SingletonNode<SoundManager>.Instance.PlayUIClip("SE_WALK_LOOP",SoundManager.UISoundClipEnum.STAGE_FOOTPATH ,0,true ,1 ,1 ,SoundClipData.ClipType.SE);
        allowMoveAvatarToGate = true;

        // Polls once per frame until moveMainCharToGate clears the flag.
        while (allowMoveAvatarToGate)
        {
            yield return null;
        }
        if (cb_finish != null)
        {
            // The callback runs before the footstep loop is stopped.
            cb_finish();
        }
        SingletonNode<SoundManager>.Instance.StopUIClip("SE_WALK_LOOP" ,0 );
    }

    public void BackButtonEvent()
    {
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Back Button Triggered!",
            System.DateTime.UtcNow,
            GetType().Name,
            MethodBase.GetCurrentMethod().Name
            ), (int)HelperTools.DebuggingTypeEnum.Hori);

        // Back presses that arrive before UpdateUI finishes are logged and dropped.
        if (IsNotUpdatedYet)
        {
            HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Preventing Back Button Triggered!",
                System.DateTime.UtcNow,
                GetType().Name,
                MethodBase.GetCurrentMethod().Name
                ), (int)HelperTools.DebuggingTypeEnum.Hori);
            return;
        }
        // Stops the footstep loop in case a gate walk is still playing.
        SingletonNode<SoundManager>.Instance.StopUIClip("SE_WALK_LOOP",0);
        var uEvent = GetComponent<MyPageScreenUIEvent>();
        uEvent.ToTitleButtonClick();
    }
}
