using UnityEngine;

public class CloudAnimationController : MonoBehaviour {
    [SerializeField] private TweenPosition positionTweener;

    void Start() {
        // Registered once in Start, so a Play issued before Start runs finishes without hiding the
        // cloud.
        positionTweener.AddOnFinished(() => { gameObject.SetActive(false); });
    }

    public void Play() {
        // Enabling resumes the NGUI tween from its current progress rather than restarting it.
        positionTweener.enabled = true;
    }

    public void Stop() {
        positionTweener.enabled = false;
    }
}
