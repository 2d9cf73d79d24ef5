/*
 * Controls one gameplay session. Awake uses the saved "Level" and "Weapon" values to choose player
 * health, start position, weapon model and level prefab. It also resets time, audio and the static
 * input events. GameDecision, sent for example by CentralMind's broadcast, shows the win or lose
 * dialog only once, and a win saves level progress. Button handlers pause, resume, restart,
 * advance or quit, and the input methods raise static events for gun zoom, shooting and weapon
 * switching.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class Gamemanager : MonoBehaviour 
{

    [SerializeField]
    private GameObject[] _levels;
    [SerializeField]
    private GameObject _dialogsContainer;
    [SerializeField]
    private GameObject _winDialog;
    [SerializeField]
    private GameObject _loseDialog;
    [SerializeField]
    private GameObject _pauseDialog;
    [SerializeField]
    private GameObject _nextButton;
    [SerializeField]
    private AudioMixerSnapshot _resume;
    [SerializeField]
    private AudioMixerSnapshot _pause;
    [SerializeField]
    private AudioClip _buttonClick;
    [SerializeField]
    private GameObject _loading;
    [SerializeField]
    private GameObject _quitDialog;
    private bool _quitDialogStatus;
    [SerializeField]
    private Vector3[] _playerPosition;
    [SerializeField]
    private GameObject[] _weaponContainer;

    [SerializeField]
    private GameObject _addGameObject;

    [SerializeField]
    private float[] _playerHealth;

    
    private AudioSource _localAudioSource;

    private bool _gameDecision;
    public enum GameStatus
    {
        Win,
        Lose
    }

    /// <summary>
    /// Raised directly by gunZoom and the methods after it, so each event needs at least one
    /// subscriber when its button is pressed.
    /// </summary>
    public delegate void gunZooming();
    public static event gunZooming _gunZoomingEvent;
    public delegate void gunShootingPressed();
    public static event gunShootingPressed _gunShootingEventPressed;
    public delegate void gunShootingReleased();
    public static event gunShootingReleased _gunShootingEventReleased;
    public delegate void weaponSwitch();
    public static event weaponSwitch _switchWeapon;



    private Player_Camera_Control _localCameraControl;
    /// <summary>
    /// Set to true only by OnNext and reset in every Awake.
    /// </summary>
    public static bool isNextbtn;

   
    void Awake()
    {
        isNextbtn = false;
        // Health is indexed by level minus one, so Level 1 uses entry 0.
        PlayerPrefs.SetFloat("Health", _playerHealth[PlayerPrefs.GetInt("Level", 1) - 1]);
        // Static events outlive scene loads, so clearing them drops handlers from earlier loads.
        _gunZoomingEvent = null;
        _gunShootingEventPressed = null;
        _gunShootingEventReleased = null;
        _switchWeapon = null;
        _resume.TransitionTo(0);
        // Pause, lose and win set timeScale to 0, and it persists across loads.
        Time.timeScale = 1;
        _localAudioSource = gameObject.AddComponent<AudioSource>();
        _localCameraControl = GameObject.FindGameObjectWithTag("Player").GetComponent<Player_Camera_Control>();
        _weaponContainer[PlayerPrefs.GetInt("Weapon", 1)].SetActive(true);
        OnLoadLevel();
        defaultSettings();
    }

    private void defaultSettings()
    {
        // The Next button is hidden on every tenth level, such as 10 or 20.
        _nextButton.SetActive(PlayerPrefs.GetInt("Level", 1) % 10 == 0 ? false : true);
    }

    private void WinAddshow()
    {
                AdsManager.Instance.ShowUnityaddAndAdmob();
                // Runs 0.25 s after a win, once the ad call is made, so the win dialog appears
                // before time stops.
                Time.timeScale = 0;
    }

    public void GameDecision(GameStatus _localStatus)
    {
        // _gameDecision makes only the first win or lose count.
        if(!_gameDecision)
        {
            if (_localStatus == GameStatus.Win)
            {
                Invoke("WinAddshow", 0.25f);
                OnGameWin();
            }
            else
            {
                AdsManager.Instance.ShowHeyzappadd();
                OnGameLose();
            }
            _gameDecision = true;
        }
        
    }

    void Update()
    {
      if (!_gameDecision)
      {
          // _quitDialogStatus keeps a held Escape key from reopening the dialog every frame.
          if (Input.GetKey(KeyCode.Escape)&&!_quitDialogStatus)
          {
              displayQuitDialog();
          }

      }
        
    }
    //Methods
    public void OnLoadLevel()
    {
        // One start position per block of ten levels: levels 1–10 use index 0, 11–20 use index 1.
        _localCameraControl.transform.position = _playerPosition[(PlayerPrefs.GetInt("Level", 1)-1)/10];
        Instantiate(_levels[PlayerPrefs.GetInt("Level", 1)-1], Vector3.zero, Quaternion.identity);
        
    }

    public void displayQuitDialog()
    {
        _localAudioSource.PlayOneShot(_buttonClick);
        Time.timeScale = 0;
        _pause.TransitionTo(0);
        _quitDialog.SetActive(true);
        _quitDialogStatus = true;
    }


    void OnGameWin()
    {
        _pause.TransitionTo(0);
        _dialogsContainer.SetActive(true);
        _winDialog.SetActive(true);
        if(PlayerPrefs.GetInt("Level",1)%10==0)
        {
            // Progress is stored under the key saved as "Scene"; finishing a tenth level records
            // 10.
            PlayerPrefs.SetInt(PlayerPrefs.GetString("Scene",string.Empty), 10);
        }
        else
        {
            // Stores the larger of Level%10+1 and the saved value. Example: on Level 13 that is 4,
            // so a saved 2 becomes 4 and a saved 6 stays 6.
            PlayerPrefs.SetInt(PlayerPrefs.GetString("Scene", string.Empty), PlayerPrefs.GetInt("Level", 1) % 10 + 1 > PlayerPrefs.GetInt(PlayerPrefs.GetString("Scene", string.Empty), 1) ? PlayerPrefs.GetInt("Level", 1) % 10 + 1 : PlayerPrefs.GetInt(PlayerPrefs.GetString("Scene", string.Empty), 1));
        }
    }
    void OnGameLose()
    {
        // Unlike a win, a loss pauses time immediately.
        Time.timeScale = 0;
        _pause.TransitionTo(0);
        _dialogsContainer.SetActive(true);
        _loseDialog.SetActive(true);
    }

    public void OnPause()
    {
        AdsManager.Instance.ShowUnityaddAndHeyzapp();
        _localAudioSource.PlayOneShot(_buttonClick);
        Time.timeScale = 0;
        _pause.TransitionTo(0);
        _dialogsContainer.SetActive(true);
        _pauseDialog.SetActive(true);
    }
    public void OnResume()
    {
        _localAudioSource.PlayOneShot(_buttonClick);
        Time.timeScale = 1;
        // Audio fades back over 1 second here, against an instant switch elsewhere.
        _resume.TransitionTo(1);
        _pauseDialog.SetActive(false);
        _dialogsContainer.SetActive(false);
    }

    public void OnRestart()
    {
        _localAudioSource.PlayOneShot(_buttonClick);
        _loading.SetActive(true);
        Application.LoadLevel("Gameplay");

    }
    public void OnMainMenu()
    {
        _localAudioSource.PlayOneShot(_buttonClick);
        _loading.SetActive(true);
        Application.LoadLevel("Splash");

    }
         public void OnNext()
         {
             isNextbtn = true;
             _localAudioSource.PlayOneShot(_buttonClick);
             // Increments the saved level before loading scene build index 2, so that scene's
             // Awake reads the new level.
             PlayerPrefs.SetInt("Level", PlayerPrefs.GetInt("Level", 1) + 1);
             _loading.SetActive(true);
             Application.LoadLevel(2);
         }

         public void OnQuit()
         {
             _localAudioSource.PlayOneShot(_buttonClick);
             Application.LoadLevel("Splash");

         }

         /// <summary>
         /// The dialog to close is passed in by the UI button.
         /// </summary>
         public void OnCancelQuit(GameObject _dialog)
         {
             _localAudioSource.PlayOneShot(_buttonClick);
             _dialog.SetActive(false);
             Time.timeScale = 1;
             _resume.TransitionTo(0);
             _quitDialogStatus = false;
}
    public void gunZoom()
        {
            _gunZoomingEvent();
        }

    public void onShootingDown()
    {
        
        _gunShootingEventPressed();
    }
    public void onShootingUp()
    {
        _gunShootingEventReleased();
    }
    public void switchWeapon()
    {
        _switchWeapon();
    }

}
