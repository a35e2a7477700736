/*
 * Gives scripts a singleton handle whose audio source holds the gameplay footstep sound.
 */
using UnityEngine;

public class GamePlaySoundData : SingletonNode<GamePlaySoundData> {
}
