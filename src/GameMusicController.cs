using UnityEngine;

public class GameMusicController : MonoBehaviour {

    /// <summary>
    /// Static, so it outlives scene loads: music is started at most once per run even though this
    /// Start runs again in every scene. It works together with DontDestroyOnLoad on "GameMusic".
    /// </summary>
    static bool isGameMusicPlaying = false;

    // Start is called before the first frame update
    void Start() {
        if(!isGameMusicPlaying) {
            GameObject.Find("GameMusic").GetComponent<AudioSource>().Play();
            isGameMusicPlaying = true;
        }
    }
}
