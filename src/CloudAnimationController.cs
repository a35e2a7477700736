using UnityEngine;

public class CloudAnimationController : MonoBehaviour {
    [SerializeField] private TweenPosition positionTweener;

    void Start() {
        // Registered once in Start, so a Play issued before Start runs finishes without hiding the
        // cloud.
        positionTweener.AddOnFinished(() => { gameObject.SetActive(false); });
    }

    public void Play() {
        // The NGUI tween is rewound first, so a cloud whose tween has finished animates again.
        positionTweener.ResetToBeginning();
        positionTweener.enabled = true;
    }

    public void Stop() {
        positionTweener.enabled = false;
    }
}
