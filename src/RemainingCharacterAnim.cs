/*
 * Scales a layout from ScaleFrom toward ScaleTo along an animation curve each frame, driven by the
 * custom delta time. The loop ends only when SkipAnimation sets the flag. Then the completion
 * callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RemainingCharacterAnim : MonoBehaviour 
{
	[SerializeField]
	DRANETECLayoutBase targetScaleAnim;
	
	int remainingCount;
	
	bool allowSkip;
	
	[SerializeField]
	AnimationCurve countDownAnimationCurve;
	
	[SerializeField]
	public Vector3 ScaleFrom;
	
	[SerializeField]
	public Vector3 ScaleTo;
	
	
	public void StartAnimation(float duration, Action complete_cb)
	{
		// StartCoroutine runs AnimateUI up to its first yield, so allowSkip is reset before this
		// call returns.
		StartCoroutine(AnimateUI(duration, complete_cb));
	}
	
	public void SkipAnimation()
	{
		allowSkip = true;
	}
	
	IEnumerator AnimateUI(float total_duration, Action cb_complete)
	{
		float count = 0.0f;
		var target_scale = ScaleTo - ScaleFrom;
		var scale_tmp = Vector3.zero;
		// Resetting here throws away any skip requested before the animation started.
		allowSkip = false;
		while(!allowSkip){
			count += TimeManagerScript.customDeltaTime;
			// Not clamped: with a duration of 1.5, at 3 seconds time_pos is 2. From there the
			// curve's own wrap mode decides the scale.
			var time_pos = count/total_duration;

			float cur_pos = countDownAnimationCurve.Evaluate(time_pos);
			
			scale_tmp.x = ScaleFrom.x + target_scale.x * cur_pos;
			scale_tmp.y = ScaleFrom.y + target_scale.y * cur_pos;
			scale_tmp.z = ScaleFrom.z + target_scale.z * cur_pos;

            targetScaleAnim.transform.localScale = scale_tmp;
			
			yield return null;
		}
		cb_complete();
	}
}
