/*
 * When this object wakes, it finds the scene object named GameMusic. If that object's AudioSource
 * has no clip, or a clip whose name differs from NewMusic, it hands NewMusic to the object's
 * GameMusicScript, so a matching track keeps playing uninterrupted.
 */
using UnityEngine;

public class GameMusicManagerScript : MonoBehaviour {

    public AudioClip NewMusic;

    void Awake()
    {
        GameObject goGameMusic;

        goGameMusic = GameObject.Find("GameMusic");
        if(goGameMusic != null)
        {
            if(goGameMusic.audio.clip == null || goGameMusic.audio.clip.name != NewMusic.name)
            {
                var musicScript = goGameMusic.GetComponent<GameMusicScript>();
                if(musicScript != null)
                {
                    musicScript.ChangeAudioTrack(NewMusic);
                }
            }
        }
    }

}
