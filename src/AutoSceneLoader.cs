/*
 * Loads the main menu scene once menuLoadDelay seconds have passed since Awake, checking the clock
 * every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AutoSceneLoader : MonoBehaviour
{
    public int menuLoadDelay;
    private float menuLoadTime;

    void Awake()
    {
        this.menuLoadTime = Time.time + menuLoadDelay;
    }

    void Update()
    {
        if (Time.time > menuLoadTime)
        {
            SceneManager.LoadScene(GameController.SCENE_INDEX_MAINMENU);
        }
    }
}
