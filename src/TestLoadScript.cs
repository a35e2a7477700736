using UnityEngine;

public class TestLoadScript : MonoBehaviour
{
    public AudioClip TestAudioClip;

    // Use this for initialization
    void Start()
    {
        // Starts a game at once with fixed arguments, for testing a scene directly.
        SingletonNode<GamePlayManager>.Instance.StartGame(0, 0, false, null);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
