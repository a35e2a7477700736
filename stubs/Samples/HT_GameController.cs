// Stand-in for HT_GameController of the engine's catch-the-falling-objects sample (outside code, not here):
// the game that HT_StartGame starts. StartGame is the one member its callers call; the rest is the game it
// runs: the hat under the player's control, things falling from above the screen until the time is up,
// then the game-over text and the restart button.
using UnityEngine;
using System.Collections;

public class HT_GameController : MonoBehaviour {

	public Camera cam;
	public GameObject[] balls;
	public float timeLeft;
	public GUIText timerText;
	public GameObject gameOverText;
	public GameObject restartButton;
	public GameObject startButton;
	// The hat's HT_HatController is in the game's assembly, so it is reached by its message.
	public GameObject hat;

	private float maxWidth;
	private float spawnHeight;
	private bool playing;

	void Start () {
		if(cam == null) {
			cam = Camera.main;
		}
		Vector3 upperCorner = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
		maxWidth = upperCorner.x - balls[0].renderer.bounds.extents.x;
		spawnHeight = upperCorner.y + 1f;
		UpdateText();
	}

	void FixedUpdate () {
		if(playing) {
			timeLeft = Mathf.Max(timeLeft - Time.deltaTime, 0f);
			UpdateText();
		}
	}

	public void StartGame () {
		startButton.SetActive(false);
		hat.SendMessage("ToggleControl", true);
		playing = true;
		StartCoroutine(Spawn());
	}

	IEnumerator Spawn () {
		yield return new WaitForSeconds(2f);
		while(timeLeft > 0f) {
			GameObject ball = balls[Random.Range(0, balls.Length)];
			Instantiate(ball, new Vector3(Random.Range(-maxWidth, maxWidth), spawnHeight, 0), Quaternion.identity);
			yield return new WaitForSeconds(Random.Range(1f, 2f));
		}
		yield return new WaitForSeconds(2f);
		playing = false;
		hat.SendMessage("ToggleControl", false);
		gameOverText.SetActive(true);
		yield return new WaitForSeconds(2f);
		restartButton.SetActive(true);
	}

	void UpdateText () {
		timerText.text = "TIME LEFT:\n" + Mathf.RoundToInt(timeLeft);
	}
}
