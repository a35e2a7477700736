/*
 * Base boss behaviour: on Start it runs an intro cutscene that pauses the stage, pans the camera
 * to the boss and back, and may show a one-time boss tutorial. It then resumes play with boss
 * music and re-enables the pause button. The static isBossBeingSummoned flag is true for the whole
 * cutscene. Death and barrier animations are public virtual hooks. Protected helpers let derived
 * bosses clear the game, mark the death animation done, enable the collider and shake the camera.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// 보스의 기본 클래스.
public class BossScript : MonoBehaviour
{
	protected enum BossAnimationType {
		BOSS_ANIMATION_GROUNDED,
		BOSS_ANIMATION_FLOATING,
	}

    public Camera mainCamera;
	public GameManagerScript gameManagerScript;

	/// <summary>
	/// Static, so every boss shares it and other code can read it without a reference; it turns
	/// false only after play has fully resumed.
	/// </summary>
	public static bool isBossBeingSummoned { get; protected set; } // true while the boss cutscene is playing.
    [HideInInspector]
    public bool isDeathAnimationDone;

    protected Animator animator;
    protected int barrierHash;

    [SerializeField] 
	protected BossAnimationType bossAnimationType;


    /// <summary>
    /// Threshold on squared distance, so a pan counts as arrived within 0.01 units, since the
    /// square root of 0.0001 is 0.01.
    /// </summary>
    protected static float epsilon = 0.0001f;
    protected static float cameraSpeed = 5.0f;
    /// <summary>
    /// Static and overwritten by ShakeCamera, so the last requested duration also applies to later
    /// shakes by any boss.
    /// </summary>
    protected static float cameraShakeTime = 0.75f;
    protected static float cameraShakeInterval = 0.10f;
    protected static float cameraShakeDistance = 0.1f;

    


    private void Start ()
    {
        animator = GetComponent<Animator>();
        // Hashed once so PlayBarrierAnimation can set the trigger without a string lookup each
        // call.
        barrierHash = Animator.StringToHash("isBarrierActivated");
        isDeathAnimationDone = false;
		StartCoroutine(ActivateBossCutscene());
    }
	
	public virtual void PlayDeathAnimation ()
	{
		var param = new Dictionary<string,object>();
		param["key"] = "Update.PauseButton.Enable";
		param["value"] = false; 
		GameRoot.Instance.SendInterStateMessage<StageState>("UpdateGamePlayHudUI", param);

		SoundManager.Instance.StopUIClip("StageSelect_BGM", 0.0f);
		SoundManager.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_BOSS_DEATH, 0.0f, false, 1.0f, 1.0f, SoundClipData.ClipType.SE);
		// Unscaled time lets the death animation advance independently of Time.timeScale.
		animator.updateMode = AnimatorUpdateMode.UnscaledTime;
		animator.SetTrigger("isDead");
	}

    public virtual void PlayBarrierAnimation ()
    {
        SoundManager.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_BOSS_REFLECT, 0.0f, false, 1.0f, 1.0f, SoundClipData.ClipType.SE);
        animator.SetTrigger(barrierHash);
    }

    protected void ClearGame ()
    {
        StartCoroutine(gameManagerScript.ClearGame());
    }

    protected void setDeathAnimationOverFlag ()
    {
        isDeathAnimationDone = true;
    }

    protected void EnableCollider ()
    {
        collider2D.enabled = true;
    }

    protected void ShakeCamera (float shakeTime)
    {
        cameraShakeTime = shakeTime;
        StartCoroutine(ShakeCameraCoroutine());
    }

    protected virtual IEnumerator ActivateBossCutscene ()
    {
		isBossBeingSummoned = true;

		SoundManager.Instance.StopUIClip("StageSelect_BGM", 0.0f);

		// Note: 보스가 등장할 때는 보스 튜토리얼이 나타나기 전까지 Pause Button을 비활성화 시킨다.
		var pauseParam = new Dictionary<string,object>();
		pauseParam["key"] = "Update.PauseButton.Enable";
		pauseParam["value"] = false; 
		GameRoot.Instance.SendInterStateMessage<StageState>("UpdateGamePlayHudUI", pauseParam);

		
		// Note: 첫등장시 스테이지를 정지시킨다.
		GameManagerScript.PauseGame();
		
		// Waits and camera steps in this cutscene use TimeManagerScript timing rather than Unity's
		// scaled delta, because the stage was just paused.
		yield return StartCoroutine(TimeManagerScript.CustomWaitForSeconds(1.0f));

		Vector3 originalCameraPosition = mainCamera.transform.position;
		// Keeps the boss's x and y but forces z to -1 as the camera's depth during the pan.
		Vector3 bossPosition = new Vector3 (transform.position.x, transform.position.y, -1);
		// MoveTowards covers at most cameraSpeed times customDeltaTime per frame; at 5 units per
		// second and a delta of 0.02 s that is 0.1 units, so a 3-unit pan takes about 30 frames.
		while ((mainCamera.transform.position - bossPosition).sqrMagnitude > epsilon) {
			mainCamera.transform.position = Vector3.MoveTowards(mainCamera.transform.position, 
	                                                            bossPosition, 
	                                                            cameraSpeed * TimeManagerScript.customDeltaTime);
			yield return null;
		}

		// From here on the boss's pop animation plays on unscaled time during the pause; it is set
		// back to Normal after unpausing.
		animator.updateMode = AnimatorUpdateMode.UnscaledTime;

		if(bossAnimationType == BossAnimationType.BOSS_ANIMATION_GROUNDED) {
			SoundManager.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_BOSS_POP_01, 0.0f, false, 1.0f, 1.0f, SoundClipData.ClipType.SE);
		} else {
			SoundManager.Instance.PlayUIClip(SoundManager.UISoundClipEnum.SE_BOSS_POP_02, 0.0f, false, 1.0f, 1.0f, SoundClipData.ClipType.SE);
		}

		yield return StartCoroutine(TimeManagerScript.CustomWaitForSeconds(3.0f));

        // 보스 첫 등장 튜토리얼이 표시되지 않았다면 표시
        if (UserStatusManager.Instance.IsBossTutorialFlag == false) {
            yield return StartCoroutine(TimeManagerScript.CustomWaitForSeconds(2.0f));

            bool allowcontinue = false;
            // The flag is set before the popup appears, so the tutorial is shown only once.
            UserStatusManager.Instance.IsBossTutorialFlag = true;

            // param.
            var param = new Dictionary<string,object>();
            // Only this callback sets allowcontinue, so the loop below waits frame by frame until
            // the popup invokes it; it also hides the ads shown just before.
            Action cb = () => { 
                GameRoot.Instance.HideAdds();
                allowcontinue = true;
            };
            param["index"] = "Tutorial.Boss";
            param["cb"] = cb;
            GameRoot.Instance.ShowAdds();
            GameRoot.Instance.SendInterStateMessage<StageState>("ShowTutorialPopUp", param);

            while (allowcontinue == false) {
                yield return null;
            }
        }

		while ((mainCamera.transform.position - originalCameraPosition).sqrMagnitude > epsilon) {
			mainCamera.transform.position = Vector3.MoveTowards(mainCamera.transform.position, 
	                                                            originalCameraPosition, 
	                                                            cameraSpeed * TimeManagerScript.customDeltaTime);
			yield return null;
		}
		// Snapping to the saved position removes the small remainder, up to 0.01 units, that the
		// epsilon loop can leave.
		mainCamera.transform.position = originalCameraPosition;

		yield return StartCoroutine(TimeManagerScript.CustomWaitForSeconds(1.0f));
		GameManagerScript.UnpauseGame();

		animator.updateMode = AnimatorUpdateMode.Normal;

		SoundManager.Instance.PlayUIClip("StageSelect_BGM", SoundManager.UISoundClipEnum.BGM_LAST_STAGE_BOSS, 0.0f, true, 1.0f, 1.0f, SoundClipData.ClipType.BGM);

		// Reuses the dictionary from the cutscene's start to re-enable the pause button that was
		// disabled there.
		pauseParam["key"] = "Update.PauseButton.Enable";
		pauseParam["value"] = true; 
		GameRoot.Instance.SendInterStateMessage<StageState>("UpdateGamePlayHudUI", pauseParam);
		gameManagerScript.chargePoints.SetActive(true);

		isBossBeingSummoned = false;
    }


    protected IEnumerator ShakeCameraCoroutine ()
    {
        Vector3 originalCameraPosition = mainCamera.transform.position;
        // Real time is used so the shake lasts its full duration regardless of time scale.
        float startTime = Time.realtimeSinceStartup;
        // Starting at -100 makes the first interval check pass at once, so the camera moves on the
        // first frame.
        float timeSinceLastShake = -100.0f;
        Vector3 shakeDelta = Vector3.zero;

        while ((Time.realtimeSinceStartup - startTime) < cameraShakeTime) {
            if ((Time.realtimeSinceStartup - timeSinceLastShake) > cameraShakeInterval) {
                // Each offset is a fresh random point within cameraShakeDistance of the original
                // position, picked at most every 0.1 s; offsets never accumulate.
                shakeDelta = UnityEngine.Random.insideUnitCircle * cameraShakeDistance;
                mainCamera.transform.position = originalCameraPosition + shakeDelta;
                timeSinceLastShake = Time.realtimeSinceStartup;
            }
            yield return null;
        }
        // Restores the saved camera position and resets cameraShakeDistance to 0.1 for the next
        // shake.
        mainCamera.transform.position = originalCameraPosition;
        cameraShakeDistance = 0.1f;
    }
}
