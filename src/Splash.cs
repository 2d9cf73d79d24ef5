/*
 * Keeps the screen awake, calls the empty loadAdd after 2 seconds and, after _levelLoadDelay,
 * stops its AudioSource and loads the Main Menu scene.
 */
using UnityEngine;

public class Splash : MonoBehaviour
{
    #region Private_Variables
    [SerializeField]
    private float _levelLoadDelay;

    AudioSource _localAudioSource;
    #endregion

    #region Awake
    void Awake() {
    }
    #endregion

    #region Start
    private void Start() {
        Time.timeScale = 1f;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // An AudioSource on this object is required for loadLevel.
        _localAudioSource = GetComponent<AudioSource>();
        Invoke("loadAdd", 2f);
        Invoke("loadLevel", _levelLoadDelay);
    }
    #endregion

    #region Load_Level
    public void loadLevel() {        
        _localAudioSource.Stop();
        Application.LoadLevel("Main Menu");
    }

    #endregion


    public void loadAdd() {
    }
}
