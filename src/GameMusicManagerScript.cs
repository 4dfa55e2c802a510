using UnityEngine;

public class GameMusicManagerScript : MonoBehaviour {

    public AudioClip NewMusic;

    void Awake()
    {
        GameObject GameMusic;

        GameMusic = GameObject.Find("GameMusic");
        if(GameMusic != null)
        {
            // Compares clips by name, so a track shared by consecutive scenes keeps playing
            // instead of restarting.
            if(GameMusic.audio.clip == null || GameMusic.audio.clip.name != NewMusic.name)
            {
                var GameMusicScript = GameMusic.GetComponent<GameMusicScript>();
                if(GameMusicScript != null)
                {
                    GameMusicScript.ChangeAudioTrack(NewMusic);
                }
            }
        }
    }

}
