/*
 * Drives a stage-select map. It shows or hides a lock and its collider for each stage, shows one
 * standing character, and walks the main character between stages along named waypoints.
 * AnimateCharacterToNextStage hides the standing characters and collects the waypoints through
 * getWayPointList. It then reads a movement token from each waypoint name and runs either
 * moveCharacter for walking or moveObj for vehicles. Both coroutines interpolate localPosition
 * linearly using TimeManagerScript.customDeltaTime. When all waypoints are done, the walk sound
 * stops and the caller's callback runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
public class StageController : MonoBehaviour {

    /// <summary>
    /// The one character that is moved during stage transitions; every movement coroutine call
    /// targets it.
    /// </summary>
    [SerializeField]
    private CGAnimCharacterSwitcher animationCharacter = null;
    /// <summary>
    /// Standing characters indexed by the idx passed to SetActiveCharacter; HideCharacters disables
    /// all of them.
    /// </summary>
    [SerializeField]
    private List<CGAnimCharacterSwitcher> activeCharacters = null;
    /// <summary>
    /// activeLocks and activeCollider are parallel lists, so SetLock uses the same idx in both.
    /// </summary>
    [SerializeField]
    private List<UI2DSprite> activeLocks = null;
    [SerializeField]
    private List<BoxCollider> activeCollider = null;
	/// <summary>
	/// Waypoint names are dot-separated. Part 0 holds the stage tag matched by getWayPointList,
	/// part 1 the forward token, part 2 the reverse token, and an optional part 3 the duration in
	/// frames.
	/// </summary>
	[SerializeField]
	private List<GameObject> WayPoints = null;
    /// <summary>
    /// Indexed by current_stage - 1, so stages are numbered from 1 here.
    /// </summary>
    [SerializeField]
    private List<GameObject> vehicleList = null;

    /// <summary>
    /// When true, the lock sprite stays visible and shows its locked or unlocked state instead of
    /// being hidden.
    /// </summary>
    [SerializeField]
    public bool SpecialLock = false;

    //##ロック機能
    public void SetLock(int idx, bool val, bool animate_flag = false) {
        // In special mode, true shows sprite 0. False either plays the unlock animation or jumps
        // straight to sprite 2.
        if (this.SpecialLock)
        {
            activeLocks[idx].gameObject.SetActive(true);

            if (val)
            {
                activeLocks[idx].GetComponent<SpriteAnimatorEx2>().SetSprite(0);
            }
            else
            {
                if (animate_flag)
                {
                    activeLocks[idx].GetComponent<SpriteAnimatorEx2>().Play();
                }
                else
                {
                    activeLocks[idx].GetComponent<SpriteAnimatorEx2>().SetSprite(2);
                }
            }
        }
        else
        {
            this.activeLocks[idx].gameObject.SetActive(val);
        }

        // The collider is enabled only for unlocked stages, whichever lock mode is used.
        this.activeCollider[idx].enabled = !val;
    }

    /// <summary>
    /// 開始と終了のステージ番号を元に、それに付いているWayPointを全部足して返す
    /// </summary>
	private List<GameObject> getWayPointList(int start_idx, int end_idx) {

        // 開始位置とゴール位置で歩く距離が違うので、その全ての間の移動を取得する
        IEnumerable<GameObject> enu = null;
        List<GameObject> wp_list = new List<GameObject>();
        // Covers the stages strictly between the two indices, counting upward. For example, start
        // 2 and end 4 give i = 2 and 3, which collect the "S3." and "S4." waypoints. Equal indices
        // give an empty list, so the walk loop does nothing.
        for (int i = System.Math.Min(start_idx,end_idx); i < System.Math.Max(start_idx,end_idx); i++) {
            // Within one stage, waypoints keep their order in the WayPoints list.
            enu = WayPoints.Where(x => x.name.Contains("S" + (i + 1) + "."));
            if (enu != null) {
                wp_list.AddRange(enu);
            }
        }

        if(end_idx < start_idx) {
            // Moving backward reverses the whole forward path, so the same waypoints are walked
            // from the goal back to the start.
            wp_list.Reverse();
        }
        return wp_list;
    }

    //ステージ移動
    public IEnumerator AnimateCharacterToNextStage(int current_stage, int target_stage, System.Action complete_cb) {
        // A backward move reads the reverse token in part 2 of each name. Every waypoint name
        // therefore needs at least three parts.
        bool is_reversed = target_stage < current_stage;

        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]CurrentStage:{3} of Area:{4}", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, current_stage,gameObject.name), 0);

		// Only animationCharacter stays visible while walking.
		HideCharacters ();

		CharacterAssetManager.CharacterNameEnum main_char = SingletonNode<UserStatusManager>.Instance.GetMainCharacter();

        SingletonNode<SoundManager>.Instance.PlayUIClip("SE_WALK_LOOP", SoundManager.UISoundClipEnum.STAGE_FOOTPATH);

        List<GameObject> way_points = getWayPointList(current_stage, target_stage);

        for (int i = 0; i < way_points.Count; i++) {
            var item = way_points[i];
			string[] param_val = item.name.Split ('.');

			// Tokens are uppercased, so they match the switch cases regardless of the case used in
			// the name.
			string direction = param_val [is_reversed ? 2 : 1].ToUpper ();
			// This value is a duration in seconds, not a rate. The movers divide elapsed time by
			// it, so 0.6 means 0.6 s per segment. Part 3 is in frames at 60 per second, so "120"
			// gives 2 s.
			float speed = 0.6f;
			if (param_val.Count() > 3) {
				speed = float.Parse (param_val [3]) / 60;
			}

            HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]CurStage Dir:{3} ItemName:{4}", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, direction,item.name), 0);

            // The path begins by snapping the character onto the first waypoint.
            if (i == 0) {
				animationCharacter.transform.localPosition = item.transform.localPosition;
			}
				
			// U, D, L, R, DVR and AVD walk toward waypoint i + 1. The last waypoint must therefore
			// carry a token that does not read the next entry, such as E. Tokens not listed here
			// are skipped.
			switch (direction) {
				case "U":
                    yield return StartCoroutine(this.moveCharacter(this.animationCharacter.gameObject, main_char, way_points[i + 1].transform.localPosition, speed, CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_UP));
					break;

				case "D":
                    yield return StartCoroutine(this.moveCharacter(this.animationCharacter.gameObject, main_char, way_points[i + 1].transform.localPosition, speed, CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_DOWN));
					break;
				case "L":
                    yield return StartCoroutine(this.moveCharacter(this.animationCharacter.gameObject, main_char, way_points[i + 1].transform.localPosition, speed, CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_LEFT));
					break;
				case "R":
					yield return StartCoroutine(this.moveCharacter(this.animationCharacter.gameObject, main_char,way_points[i+1].transform.localPosition, speed,CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_RIGHT));
					break;
				case "E":
                    // With a duration of 0, the first step divides a positive delta by zero. The
                    // result clamps to 1, so the character ends at this waypoint facing down.
                    yield return StartCoroutine(this.moveCharacter(this.animationCharacter.gameObject,main_char, item.transform.localPosition, 0, CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_DOWN));
					break;
                case "VST":
                    this.animationCharacter.transform.localPosition = item.transform.localPosition;
                    break;
                case "VMS":
                    // The vehicle always belongs to current_stage, even when walking in reverse.
                    this.vehicleList[current_stage - 1].transform.localPosition = item.transform.localPosition;
                    this.vehicleList[current_stage - 1].SetActive(true);
                    break;
				case "VMO":
                    this.vehicleList[current_stage - 1].SetActive(true);
                    yield return StartCoroutine(this.moveObj(this.vehicleList[current_stage - 1].gameObject, item.transform.localPosition, speed));
                    break;

				case "MV02":
                    this.vehicleList[current_stage - 1].SetActive(true);
                    yield return StartCoroutine(this.moveObj(this.vehicleList[current_stage - 1].gameObject, item.transform.localPosition, speed));
					break;
				case "MVU":
                    this.vehicleList[current_stage - 1].SetActive(true);
                    yield return StartCoroutine(this.moveObj(this.vehicleList[current_stage - 1].gameObject, item.transform.localPosition, speed));
					break;

				case "AV":
                    // マシン(ゴーコア)を主人公に紐づける
                    vehicleList[current_stage - 1].transform.parent = animationCharacter.transform;
                    vehicleList[current_stage - 1].transform.localPosition = new Vector3(0, 0, 0);
                    vehicleList[current_stage - 1].SetActive(true);
					break;
				case "DVR":
                    // マシン(ゴーコア)を主人公を外して、外して、ステージの親にする
                    var tmp_world_pos = animationCharacter.transform.TransformPoint(vehicleList[current_stage - 1].transform.localPosition);
                    var new_pos = item.transform.parent.InverseTransformPoint(tmp_world_pos);
                    vehicleList[current_stage - 1].transform.parent = item.transform.parent;
                    vehicleList[current_stage - 1].transform.localPosition = new_pos;

					yield return StartCoroutine(this.moveCharacter(this.animationCharacter.gameObject, main_char, way_points[i + 1].transform.localPosition, speed,CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_RIGHT));
					break;
                case "AVD":
                    // マシン(ゴーコア)を主人公に紐づける
                    vehicleList[current_stage - 1].transform.parent = animationCharacter.transform;
                    vehicleList[current_stage - 1].transform.localPosition = new Vector3(0, 0, 0);
                    vehicleList[current_stage - 1].SetActive(true);

                    yield return StartCoroutine(this.moveCharacter(this.animationCharacter.gameObject, main_char, way_points[i + 1].transform.localPosition, speed, CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_DOWN));
                    break;
            }

			// Waits one frame between waypoints, even after tokens that only set a position.
			yield return null;
		}

        SingletonNode<SoundManager>.Instance.StopUIClip("SE_WALK_LOOP");
        // Runs only after every waypoint has finished.
        complete_cb();
	}

    /// <summary>
    /// Moves linearly from the current localPosition to target_pos over speed seconds, then ends.
    /// </summary>
    private IEnumerator moveObj(GameObject go, Vector3 target_pos, float speed) {

        bool allow_quit = false;
        float anim_counter = 0;
        Vector3 old_pos = go.transform.localPosition;
        Vector3 distance = target_pos - old_pos;
        

        while (!allow_quit) {
            anim_counter += TimeManagerScript.customDeltaTime;

            // Clamping makes val reach exactly 1 once elapsed time reaches the duration, which
            // ends the loop on that frame.
            float val = Mathf.Clamp(anim_counter / speed, 0, 1);
            Vector3 cur_pos = old_pos + distance * val;
            go.transform.localPosition = cur_pos;
            
            if (val == 1f) {
                allow_quit = true;
                break;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Starts the walk animation for the given direction and character, then moves go exactly as
    /// moveObj does.
    /// </summary>
    private IEnumerator moveCharacter(GameObject go, CharacterAssetManager.CharacterNameEnum char_id, Vector3 target_pos, float speed, CGAnimCharacterSwitcher.AnimationCacheTypeEnum dir) {

        bool allow_quit = false;
        float anim_counter = 0;

        CGAnimCharacterSwitcher char_switcher = go.GetComponent<CGAnimCharacterSwitcher>();
        char_switcher.SetAnimFromCache(dir, (int)dir, char_id);

        // The animator rate follows the segment duration, so the default 0.6 s runs the animator
        // at 6.
        char_switcher.GetAnimator().speed = speed * 10;
        // Unscaled time keeps the animation playing when Time.timeScale changes.
        char_switcher.GetAnimator().updateMode = AnimatorUpdateMode.UnscaledTime;

        // Directions other than the four walks set no trigger, but IsWalking is still set.
        switch (dir) {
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

        Vector3 old_pos = go.transform.localPosition;

        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Start moving....", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), 0);

        Vector3 distance = target_pos - old_pos;
        while (!allow_quit) {
            anim_counter += TimeManagerScript.customDeltaTime;

            float val = Mathf.Clamp(anim_counter / speed, 0, 1);
            Vector3 cur_pos = old_pos + distance * val;
            go.transform.localPosition = cur_pos;

            if (val == 1f) {
                allow_quit = true;
                break;
            }

            yield return new WaitForEndOfFrame();
        }
        
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]End moving....", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), 0);
        // After arrival the animator is slowed almost to a stop, while IsWalking is left true.
        char_switcher.GetAnimator().speed = 0.00001f;
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]#1", System.DateTime.UtcNow, this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), 0);

    }

	public void HideCharacters(){
        foreach (var c in activeCharacters) {
            c.gameObject.SetActive(false);
        }
	}

    //##キャラ切り替え機能
    public void SetActiveCharacter(int idx, int char_id) {
        // Hiding all characters first means only the chosen one is visible afterward.
        HideCharacters();
        activeCharacters[idx].gameObject.SetActive(true);
        // char_id is cast directly to the character enum, and the animation uses the down-walk
        // cache with index 0.
        activeCharacters[idx].SetAnimFromCache(CGAnimCharacterSwitcher.AnimationCacheTypeEnum.WALK_DOWN, 0, (CharacterAssetManager.CharacterNameEnum)char_id);
        activeCharacters[idx].GetAnimator().updateMode = AnimatorUpdateMode.UnscaledTime;
        activeCharacters[idx].GetAnimator().SetTrigger("DownWalk");
        activeCharacters[idx].GetAnimator().SetBool("IsWalking", true);
    }
}
