/*
 * Slides the menu object up by 0.75 per frame from y -155 until it reaches 395.5, about 735
 * frames, and toggles its visibility on each press of M.
 */
using UnityEngine;

public class MenuController : MonoBehaviour {
    float yValue = -155f;
    public GameObject menu;

    void Update() {
        MenuAnimationController();
        MenuVisibilityChecker();
    }

    void MenuAnimationController() {
        if(yValue<396f) {
            menu.transform.position = new Vector3(menu.transform.position.x, yValue, menu.transform.position.z);
            yValue += 0.75f;
        }
    }

    void MenuVisibilityChecker() {
        if(Input.GetKeyDown(KeyCode.M)) {
            menu.SetActive(!menu.activeSelf);
        }
    }
}
