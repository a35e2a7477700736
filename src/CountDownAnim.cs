/*
 * Runs a numbered countdown in which each number shows one child of a selector and scales a layout
 * from ScaleFrom toward ScaleTo along an animation curve, over an equal share of the total
 * duration. StartCountDown does nothing while a run is active. Otherwise it makes the layout
 * visible and starts the coroutine. SkipAnimation sets a flag that both loops check, so the run
 * ends within a frame. Whether the run finishes or is skipped, the countdown sound stops, the
 * layout is hidden, the busy flag clears and the callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CountDownAnim : MonoBehaviour 
{
	[SerializeField]
	DRANETECLayoutBase targetScaleAnim;
	
	[SerializeField]
	DRANETECSelector countSelector;
	
	int remainingCount;
	
	bool allowSkip;
	
	[SerializeField]
	AnimationCurve countDownAnimationCurve;
	
	[SerializeField]
	public Vector3 ScaleFrom;
	
	[SerializeField]
	public Vector3 ScaleTo;
	
	bool isCounting;
	
	void Start()
	{
		remainingCount = 0;
	}
	
	public void StartCountDown(int total, float duration, Action complete_cb)
	{
		if(isCounting){
			return;
		}
		allowSkip = false;
		isCounting = true;
		targetScaleAnim.SetAlpha(1.0f);
		StartCoroutine(AnimateCountDown(total, duration, complete_cb));
	}
	
	public void SkipAnimation()
	{
		allowSkip = true;
	}
	
	IEnumerator AnimateCountDown(int total, float total_duration, Action cb_complete)
	{
		// Each number gets an equal slice: a total of 3 over 3.0 seconds gives 1.0 second per
		// number. A total of zero or less skips the outer loop and goes straight to cleanup.
		float item_duration = total_duration / total;

		SingletonNode<SoundManager>.Instance.PlayUIClip("SE_COUNTDOWN", SoundManager.UISoundClipEnum.SE_COUNT_DOWN);
		
		while(total > 0 && !allowSkip){
			float count = 0.0f;
			var target_scale = ScaleTo - ScaleFrom;
			var scale_tmp = Vector3.zero;
			// Selector index is total-1, so a total of 3 shows indices 2, 1 and 0 in turn.
			countSelector.SetActive(total-1);
			while(!allowSkip){
				count += TimeManagerScript.customDeltaTime;
				// Clamping keeps the curve input within 0 to 1 and makes the last frame land
				// exactly on 1.0, which is the value that ends this step.
				float time_pos = Mathf.Clamp(count/item_duration, 0.0f, 1.0f);

				float cur_pos = countDownAnimationCurve.Evaluate(time_pos);
				scale_tmp.x = ScaleFrom.x + target_scale.x * cur_pos;
				scale_tmp.y = ScaleFrom.y + target_scale.y * cur_pos;
				scale_tmp.z = ScaleFrom.z + target_scale.z * cur_pos;
				
				targetScaleAnim.transform.localScale = scale_tmp;
				
				// The break comes after the final scale is written, so each number ends on the
				// curve's end value. The next number starts in the same frame, because there is no
				// yield before it.
				if(time_pos == 1.0f)
				{
					break;
				}
				yield return null;
			}
			total--;
		}

		SingletonNode<SoundManager>.Instance.StopUIClip("SE_COUNTDOWN", 0.0f);
		
		targetScaleAnim.SetAlpha(0.0f);
		isCounting = false;
		cb_complete();
	}
}
