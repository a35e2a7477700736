/*
 * Animates the loading pop-up: two characters from swcList walk back and forth while it is shown.
 * UpdateUI starts one play coroutine per character. Each picks a random character id and
 * alternates moveCharacter toward x = -310 and then x = 310, keeping the starting y and z.
 * moveCharacter sets the Animator trigger for the direction and slides the local position linearly
 * over a random duration. Both loops and every walk check the shared allowQuit flag, which play
 * resets to false on entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/*-----------------------------------------------------------------
** Functional Description:
--------------------------------------------------------
2. UIControllerの親クラスCGUIControllerのUpdateUIをオーバーライドする
3. 入力法について：自分はタッチしただけでＵＩが消えるように入力法は未実装。
*-----------------------------------------------------------------*/
// 基本UIController Class *Link: DRANETECController
//-----------------------------------------------------------------
public class LoadingStatusPopUpUIController : DRANETECController
{
    /// <summary>
    /// Needs at least two entries, because UpdateUI reads indexes 0 and 1 directly.
    /// </summary>
    [SerializeField] private List<CGAnimCharacterSwitcher> swcList;
    /// <summary>
    /// Shared by both play coroutines and every moveCharacter loop; setting it true ends the walks
    /// at their next check.
    /// </summary>
    private bool allowQuit = false;
    private enum AnimStateEnum : int
    {
        Idle = 0,
        Stop = 1,
        Move = 2,
        MoveLeft = 3,
        MoveRight = 4,
    }
    private AnimStateEnum animState = AnimStateEnum.Idle;

    //---------------------------------------------
    // 継承用関数   ** オーバーライド **
    //---------------------------------------------
    /// <summary>
    ///   [ｵｰﾊﾞｰﾗｲﾄﾞ]ＵＩ内容更新（ＵＩを表示する前処理）
    /// </summary>
    public override void UpdateUI()
    {
        // Random.Range with int bounds excludes the maximum, so the id is 0 to 99; play casts it
        // to CharacterNameEnum.
        StartCoroutine(play(0, UnityEngine.Random.Range(0, 100) , swcList[0].transform.localPosition));
        StartCoroutine(play(1, UnityEngine.Random.Range(0, 100) , swcList[1].transform.localPosition));

    }

    private IEnumerator play(int idx, int char_id , Vector3 orig_pos)
    {
        // Only x differs from the start position, so the character walks on a horizontal line at
        // its original height.
        Vector3 rightPos = new Vector3(310f,orig_pos.y,orig_pos.z);
        Vector3 leftPos = new Vector3(-310f, orig_pos.y, orig_pos.z);
        allowQuit = false;
        while (!allowQuit) 
        {
            // Yielding on each nested coroutine makes the left walk finish before the right one
            // starts.
            yield return StartCoroutine(moveCharacter(swcList[idx].gameObject, (CharacterAssetManager.CharacterNameEnum)char_id , leftPos, UnityEngine.Random.Range(1f, 10f), CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_LEFT));
            yield return StartCoroutine(moveCharacter(swcList[idx].gameObject, (CharacterAssetManager.CharacterNameEnum)char_id, rightPos, UnityEngine.Random.Range(1f, 10f), CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_RIGHT));
            yield return null;
        }
    }

    private IEnumerator moveCharacter(GameObject go, CharacterAssetManager.CharacterNameEnum char_id, Vector3 target_pos, float speed,
        CGAnimCharacterSwitcher.AnimationCacheTypeEnum dir)
    {
        bool allow_quit = false;
        float anim_counter = 0f;
        var char_switcher = go.GetComponent<CGAnimCharacterSwitcher>();

        char_switcher.SetAnimFromCache(dir, (int)dir, char_id);
        char_switcher.GetAnimator().speed = 2;
        // UnscaledTime keeps the walk animation running even when Time.timeScale is changed.
        char_switcher.GetAnimator().updateMode = AnimatorUpdateMode.UnscaledTime;
        switch (dir)
        {
            case CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_DOWN:
                char_switcher.GetAnimator().SetTrigger("DownWalk");
                break;
            case CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_UP:
                char_switcher.GetAnimator().SetTrigger("UpWalk");
                break;
            case CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_LEFT:
                char_switcher.GetAnimator().SetTrigger("LeftWalk");
                break;
            case CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_RIGHT:
                char_switcher.GetAnimator().SetTrigger("RightWalk");
                break;
        }
        char_switcher.GetAnimator().SetBool("IsWalking", true);

        var old_pos = go.transform.localPosition;
        var distance = target_pos - old_pos;

        while (!allow_quit && !allowQuit)
        {
            anim_counter += TimeManagerScript.customDeltaTime;
            // speed works as the walk duration rather than a rate: with speed 4 and anim_counter
            // 1, the ratio is 0.25 and the character is a quarter of the way. Clamp caps the ratio
            // at exactly 1, so the equality test below ends the walk on arrival.
            var ratio = Mathf.Clamp(anim_counter / speed,0f,1f);
            var cur_pos = (old_pos + (distance * ratio));
            go.transform.localPosition = cur_pos;
            if (ratio == 1f)
            {
                allow_quit = true;
                break; 
            }
            //////////////////////////////////////////////
            //　時々処理を返して、次のフレームで実行して貰うための記述
            //////////////////////////////////////////////
            yield return new WaitForEndOfFrame();
        }
        // A near-zero speed holds the animator almost still on its current frame once the walk
        // stops.
        char_switcher.GetAnimator().speed = 0.00001f;
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]#1",
            System.DateTime.UtcNow,
            GetType().Name,
            MethodBase.GetCurrentMethod().Name
            ),(int)HelperTools.DebuggingTypeEnum.GnomeEngine);
    }
}
