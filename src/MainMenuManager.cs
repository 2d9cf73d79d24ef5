/*
 * Runs the main menu panels, moving from main menu to gun selection, scene selection and level
 * selection. Start restores the volume and may jump straight to a level-select panel. Choices are
 * saved in PlayerPrefs under Weapon, Scene and Level before the Gameplay scene loads. The static
 * levelNumber carries the last picked level back into this scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour
{
    #region Private Variables
    [SerializeField]
    private AudioClip _clickClip;
    [SerializeField]
    private Sprite[] _soundIcons;
    [SerializeField]
    private Image _soundButton;
    [SerializeField]
    private GameObject _sceneSelection;
    [SerializeField]
    private GameObject _gunSelection;
    [SerializeField]
    private Button _cityScene;
    [SerializeField]
    private Button _shipScene;
    [SerializeField]
    private GameObject _loading;
    [SerializeField]
    private GameObject _quitDialog;

    private AudioSource _localAudioSource;
    private bool _quitDialogStatus;
    public static int levelNumber = 0;

    [SerializeField] private GameObject[] Levelselect;
    [SerializeField] private GameObject mainmenu;

    #endregion
    /// <summary>
    /// When Gamemanager.isNextbtn is set, the main menu is skipped and the level-select panel for
    /// levelNumber is shown: 0–9 gives panel 0, 10–19 panel 1 and 20–30 panel 2. For example, 14
    /// opens Levelselect[1]; above 30 no panel is shown.
    /// </summary>
    private void NextbtnLogic() {
        if (Gamemanager.isNextbtn) {
            mainmenu.SetActive(false);
            _gunSelection.SetActive(false);
            if (levelNumber < 10) {
                foreach (GameObject a in Levelselect) {
                    a.SetActive(false);
                }
                Levelselect[0].SetActive(true);
                unlockLevels(Levelselect[0].transform);
            } else if (levelNumber >= 10 && levelNumber < 20) {
                foreach (GameObject a in Levelselect) {
                    a.SetActive(false);
                }
                Levelselect[1].SetActive(true);
                unlockLevels(Levelselect[1].transform);
            } else if (levelNumber >= 20 && levelNumber <= 30) {
                foreach (GameObject a in Levelselect) {
                    a.SetActive(false);
                }
                Levelselect[2].SetActive(true);
                unlockLevels(Levelselect[2].transform);
            }
        } else {
            mainmenu.SetActive(true);
        }
    }
    #region Start
    private void Start() {
        Time.timeScale = 1f;
        NextbtnLogic();
        _localAudioSource = gameObject.AddComponent<AudioSource>();
        defaultSettings();
    }
    #endregion


    #region Update
    private void Update() {
        // GetKey is true on every held frame, but _quitDialogStatus lets the dialog open only once
        // until quitNo clears it. It also opens only while the main menu panel is showing.
        if (Input.GetKey(KeyCode.Escape) && !_quitDialogStatus&&mainmenu.activeSelf) {
            AdsManager.Instance.ShowStartApp();
            _localAudioSource.PlayOneShot(_clickClip);
            _quitDialog.SetActive(true);
            _quitDialogStatus = true;
        }
    }
    #endregion

    #region Quit_Functions

    public void quitYes() {
        _localAudioSource.PlayOneShot(_clickClip);
        Application.Quit();
    }

    public void quitNo() {
        _localAudioSource.PlayOneShot(_clickClip);
        _quitDialog.SetActive(false);
        _quitDialogStatus = false;
    }

    #endregion

    #region Default_Settings

    /// <summary>
    /// This function will set scenes and sound to default settings
    /// </summary>
    private void defaultSettings() {
        soundDefaultSettings();
        _cityScene.interactable = true;
        _shipScene.interactable = true;
    }

    /// <summary>
    /// This function sets default sound settings
    /// </summary>
    private void soundDefaultSettings() {
        AudioListener.volume = PlayerPrefs.GetFloat("Sound",1f);
        // Icon 1 means sound on (volume exactly 1) and icon 0 means off, so the array needs two
        // sprites.
        _soundButton.sprite = _soundIcons[PlayerPrefs.GetFloat("Sound", 1f) == 1f ? 1 : 0];
    }
    #endregion

    #region  OnPlay
    public void OnPlay() {
        _localAudioSource.PlayOneShot(_clickClip);
        mainmenu.SetActive(false);
        _gunSelection.SetActive(true);
    }

    public void onGunSelected(int _selected) {
        _localAudioSource.PlayOneShot(_clickClip);
        PlayerPrefs.SetInt("Weapon", _selected);
        _sceneSelection.SetActive(true);
    }
    #endregion

    #region OnSound

    /// <summary>
    /// This function will invert current sound settings
    /// </summary>
    public void OnSound() {
        _localAudioSource.PlayOneShot(_clickClip);
        // A stored 1 becomes 0, and any other stored value becomes 1.
        PlayerPrefs.SetFloat("Sound", PlayerPrefs.GetFloat("Sound",1f)==1f?0f:1f);
        soundDefaultSettings();
    }

    #endregion

    #region OnOnlineApps
    public void OnMoreGames(string _localLink) {
        _localAudioSource.PlayOneShot(_clickClip);
        Application.OpenURL(_localLink);
    }
    #endregion


    #region On Back

    /// <summary>
    /// This function works for back buttons
    /// </summary>
    /// <param name="_currentScene"></param>
    public void OnBack(GameObject _currentScene) {
        _localAudioSource.PlayOneShot(_clickClip);
        _currentScene.SetActive(false);
    }
    #endregion

    #region On Scene Selection

    /// <summary>
    /// This function will enable selected scene panel(city or ship)
    /// </summary>
    /// <param name="_scene"></param>
    public void OnSceneSelection(GameObject _scene) {
        _localAudioSource.PlayOneShot(_clickClip);
        _scene.SetActive(true);
        // The panel's GameObject name becomes the key under which unlockLevels looks up how many
        // levels are open.
        PlayerPrefs.SetString("Scene",_scene.gameObject.name);    
        unlockLevels(_scene.transform);
    }

    #endregion
    /// <summary>
    /// This function will unlock all the locked scene..
    /// </summary>
    /// <param name="_target"></param>
    public void unlockLevels(Transform _target) {
        // Enables the first N child buttons, where N is the integer stored under the key named by
        // the "Scene" preference, default 1. For example, a stored 3 unlocks children 0 to 2. The
        // target needs at least N children.
        for(int i = 0;i<PlayerPrefs.GetInt(PlayerPrefs.GetString("Scene",string.Empty),1);i++) {
            _target.GetChild(i).GetComponent<Button>().interactable = true;
        }
    }


    #region On Level Selection

    /// <summary>
    /// This function will carry indexed level values and update the game scene with the selected level
    /// </summary>
    /// <param name="_level"></param>
    public void OnLevelSelection(int _level) {
        // levelNumber is static, so it survives the scene load and later picks the panel in
        // NextbtnLogic.
        levelNumber = _level;
        AdsManager.Instance.ShowInterstitial();
        _localAudioSource.PlayOneShot(_clickClip);
        _loading.SetActive(true);
        PlayerPrefs.SetInt("Level",_level);
        Application.LoadLevel("Gameplay");
    }

    #endregion

}
