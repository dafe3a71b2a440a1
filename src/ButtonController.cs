/*
 * Handles menu buttons. Each scene load plays the click sound and marks ButtonClickSound and
 * GameMusic with DontDestroyOnLoad, so both survive the change between GameScreen and MainScreen.
 * Close hides the Menu object and Exit calls Application.Quit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ButtonController : MonoBehaviour
{

    public void PlayButtonClicked()
    {
        GameObject.Find("ButtonClickSound").GetComponent<AudioSource>().Play();
        DontDestroyOnLoad(GameObject.Find("ButtonClickSound"));
        DontDestroyOnLoad(GameObject.Find("GameMusic"));
        SceneManager.LoadScene("GameScreen");
    }
    public void HomeButtonClicked()
    {
        GameObject.Find("ButtonClickSound").GetComponent<AudioSource>().Play();
        DontDestroyOnLoad(GameObject.Find("ButtonClickSound"));
        DontDestroyOnLoad(GameObject.Find("GameMusic"));
        SceneManager.LoadScene("MainScreen");
    }
    public void ReplayButtonClicked()
    {
        GameObject.Find("ButtonClickSound").GetComponent<AudioSource>().Play();
        DontDestroyOnLoad(GameObject.Find("ButtonClickSound"));
        DontDestroyOnLoad(GameObject.Find("GameMusic"));
        SceneManager.LoadScene("GameScreen");
    }

    public void ExitButtonClicked()
    {
        Application.Quit();
    }

    public void CloseButtonClicked()
    {
        // GameObject.Find skips inactive objects, so this finds Menu only while it is active.
        GameObject.Find("Menu").SetActive(false);
    }
}
