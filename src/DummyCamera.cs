/*
 * Gives a temporary slow-motion effect: enabling it slows Time.timeScale and audio, and disabling
 * it restores both and destroys the object.
 */
using UnityEngine;
using UnityEngine.Audio;

public class DummyCamera : MonoBehaviour
{
    [SerializeField]
    private float _dActivationTime;
    [SerializeField]
    private float _slowTime;
    #region Audio
    [SerializeField]
    private AudioMixerSnapshot _slowMotion;
    [SerializeField]
    private AudioMixerSnapshot _normal;

    #endregion

    private void OnEnable()
    {
        Time.timeScale = _slowTime;
        _slowMotion.TransitionTo(0.01f);
    }
    void Start()
    {
        // Invoke counts scaled time, so with _slowTime 0.2 a 1-second _dActivationTime lasts 5
        // real seconds.
        Invoke("localDisable", _dActivationTime);
    }
    public void localDisable()
    {
        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        Time.timeScale = 1f;
        _normal.TransitionTo(0.01f);
        Destroy(gameObject);
        
    }
}
