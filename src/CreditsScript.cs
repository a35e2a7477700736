/*
 * Wraps credits actions in parameterless methods: starting and stopping the stage-select BGM
 * through the sound manager, finishing the game through the game manager, and sending a GameClear
 * message to the stage state.
 */
using UnityEngine;

public class CreditsScript : MonoBehaviour {

    [SerializeField]
    private GameManagerScript gameManagerScript;

    void PlayCreditsBGM() {

        SingletonNode<SoundManager>.Instance.PlayUIClip( "StageSelect_BGM", SoundManager.UISoundClipEnum.BGM_WORLD_MAP, 0f, true, 1f, 1f, SoundClipData.ClipType.BGM );

        return;
    }

    void StopCreditsBGM() {
        SingletonNode<SoundManager>.Instance.StopUIClip( "StageSelect_BGM", 10f );

        return;
    }

    void ClearGameFinal() {
        gameManagerScript.ClearGameFinal();
        
        return;
    }

    void EndGame() {
        SingletonNode<GameRoot>.Instance.SendInterStateMessage< StageState >( "GameClear", null );

        return;
    }
}
