/*
 * Gameplay overlay that shows the remaining-character count and short in-game notices. Every call
 * updates the count label. After the first call, a count of exactly one also plays a scaled copy
 * of the label through RemainingCharacterAnim, and any other count hides and skips that animation.
 * Notices for potions, bombs and followers share one label. A named coroutine hides that label
 * after a delay. uiDataList is indexed by UIStateEnum value, so its order must match the enum.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GamePlayUIUIController : DRANETECController 
{
	
	public enum UIStateEnum
    {
        REMAINING_CHARACTER = 0,
        REMAINING_CHARACTER_ANIM,
		INGAME_NOTIFICATION,
	}
	
	[System.Serializable]
	public class UIData
	{
		public UIStateEnum StateName;
		
		public List<UILabel> LabelObjectList;
		
		public DRANETECLayoutBase RootLayout;
	}
	
	public UIStateEnum CurrentUIState;
	
	[SerializeField]
	DRANETECSelector curSelector;
	
	[SerializeField]
	List<UIData> uiDataList;
	
	bool isInitialized;

    public GamePlayUIUIController() 
	{
	}

    #region UIEvent

    #endregion

    public override void UpdateUI()
    {
    }

	public void UpdateRemainingCharacterCountText(int count)
	{
        curSelector.SetActive("GamePlayRemainCharacter");
		// The "00" format pads to two digits: 5 becomes "05", and 123 stays "123".
		uiDataList[(int)UIStateEnum.REMAINING_CHARACTER].LabelObjectList[0].text = "あと" + count.ToString("00");
		
		// The first call only sets isInitialized. A game that starts with one remaining therefore
		// shows the count without the animation.
		if(isInitialized && count == 1){
			curSelector.SetActive("RemainingCharAnim");
			uiDataList[(int)UIStateEnum.REMAINING_CHARACTER_ANIM].LabelObjectList[0].text = "あと" + count.ToString("00");
			
			RemainingCharacterAnim anim = this.uiDataList[(int)UIStateEnum.REMAINING_CHARACTER_ANIM].RootLayout.GetComponent<RemainingCharacterAnim>();
			// The hide callback runs when AnimateUI exits. That happens only after SkipAnimation,
			// as on the next count that is not one.
			anim.StartAnimation(1.5f, ()=>{
				curSelector.Hide("RemainingCharAnim");
			});
		}else if(isInitialized && count != 1){
			// Hiding first and then skipping stops the scale loop on its next frame. Its callback
			// then hides the same child again.
			curSelector.Hide("RemainingCharAnim");
			RemainingCharacterAnim anim = this.uiDataList[(int)UIStateEnum.REMAINING_CHARACTER_ANIM].RootLayout.GetComponent<RemainingCharacterAnim>();
			anim.SkipAnimation();
		}else{
			isInitialized = true;
		}
	}

    public void UpdatePotionUsed(float delay = 2.0f)
    {
        curSelector.SetActive("InGameNotification");
        uiDataList[(int)UIStateEnum.INGAME_NOTIFICATION].LabelObjectList[0].text = "ポーションをつかった！";
        // Each notice restarts the hide timer, so an earlier timer cannot hide a newer notice
        // before that notice's delay has passed.
        StopCoroutine("hideInGameNotification");
        // The string form matters: StopCoroutine by name stops only coroutines that were started
        // by that name.
        StartCoroutine("hideInGameNotification", delay);
    }

    public void UpdateBomUsed(float delay = 2.0f)
    {
        curSelector.SetActive("InGameNotification");
        uiDataList[(int)UIStateEnum.INGAME_NOTIFICATION].LabelObjectList[0].text = "ばくだんをつかった！";
        StopCoroutine("hideInGameNotification");
        StartCoroutine("hideInGameNotification", delay);
    }

	public void UpdateFollowerGetStatus(CharacterAssetManager.CharacterNameEnum char_name, float delay = 2.0f)
	{
        curSelector.SetActive("InGameNotification");

        var char_data = SingletonNode<CharacterAssetManager>.Instance.GetCharSet(char_name);
        // The notice text is the character set's Label followed by a fixed suffix.
        uiDataList[(int)UIStateEnum.INGAME_NOTIFICATION].LabelObjectList[0].text = char_data.Label + "がなかまになった！";

        StopCoroutine("hideInGameNotification");
        StartCoroutine("hideInGameNotification", delay);
    }
	
	public void UpdateFollowerLostStatus(CharacterAssetManager.CharacterNameEnum char_name, float delay = 2.0f)
	{
        curSelector.SetActive("InGameNotification");

        var char_data = SingletonNode<CharacterAssetManager>.Instance.GetCharSet(char_name);
        uiDataList[(int)UIStateEnum.INGAME_NOTIFICATION].LabelObjectList[0].text = char_data.Label + "がたおれた！";

        StopCoroutine("hideInGameNotification");
        StartCoroutine("hideInGameNotification", delay);
	}

    IEnumerator hideInGameNotification(float delay)
    {
        // Waits through the nested TimeManagerScript wait coroutine, then hides the notice child.
        yield return StartCoroutine(TimeManagerScript.CustomWaitForSeconds(delay));
        curSelector.Hide("InGameNotification");
    }
}
