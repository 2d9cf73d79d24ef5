/*
 * Makes pooled objects in Start and hands them out on request. Bullets and decals go to the first
 * copy whose availability flag is set. Wall, metal and blood effects rotate through fixed rings,
 * whether or not the last use has finished. Prefabs and counts come from serialized fields, and
 * the fire methods need Start to have run, since the arrays are null before it.
 */
using UnityEngine;

/// <summary>
/// Holds the pooled bullets, bullet decals and hit effects, made at start as inactive objects and
/// handed out when something fires or hits.
/// </summary>
public class Pools : MonoBehaviour
{
    #region Private_Variables
    [SerializeField]
    private GameObject _bulletPrefab;
    [SerializeField]
    private int _bulletCount;
    [SerializeField]
    private GameObject _decalPrefab;
    [SerializeField]
    private int _decalCount;
    [SerializeField]
    private GameObject _wallEffectPrefab;
    [SerializeField]
    private GameObject _metalEffectPrefab;
    [SerializeField]
    private GameObject _bloodEffectPrefab;
    [SerializeField]
    private int _effectCount;

    private Bullet[] _localBullets;
    private BulletDecals[] _localDecals;
    private GameObject[] _wallEffects, _metalEffects, _bloodEffects;
    /// <summary>
    /// Next effect to hand out for each kind; all start at 0.
    /// </summary>
    private int _wallIndex, _metalIndex, _bloodIndex;
    #endregion

    #region Start
    void Start() {
        _localBullets = new Bullet[_bulletCount];
        for (int i = 0; i < _bulletCount; i++) {
            // Each copy must carry a Bullet, or GetComponent leaves null in the array.
            _localBullets[i] = makePooled(_bulletPrefab).GetComponent<Bullet>();
        }
        _localDecals = new BulletDecals[_decalCount];
        for (int i = 0; i < _decalCount; i++) {
            _localDecals[i] = makePooled(_decalPrefab).GetComponent<BulletDecals>();
        }
        _wallEffects = makeEffects(_wallEffectPrefab);
        _metalEffects = makeEffects(_metalEffectPrefab);
        _bloodEffects = makeEffects(_bloodEffectPrefab);
    }

    private GameObject makePooled(GameObject _prefab) {
        // Each copy is switched off at once, so none is active until handed out.
        GameObject _localObject = Instantiate(_prefab, Vector3.zero, Quaternion.identity) as GameObject;
        _localObject.SetActive(false);
        return _localObject;
    }

    private GameObject[] makeEffects(GameObject _prefab) {
        GameObject[] _localEffects = new GameObject[_effectCount];
        for (int i = 0; i < _effectCount; i++) {
            _localEffects[i] = makePooled(_prefab);
        }
        return _localEffects;
    }
    #endregion

    #region Fire
    /// <summary>
    /// Bullet.OnEnable aims and launches the bullet; when every bullet is in flight nothing is fired.
    /// </summary>
    public void fireBullet(Vector3 _target, Vector3 _spawnPoint) {
        // The first free bullet in array order is used; when none is free, the shot is dropped
        // without a message.
        foreach (Bullet _localBullet in _localBullets) {
            if (_localBullet._bulletAvailabilityStatus) {
                // Set before SetActive(true), because activation runs OnEnable, which uses them to
                // aim and launch.
                _localBullet._spwanPoint = _spawnPoint;
                _localBullet._targetPosition = _target;
                _localBullet.gameObject.SetActive(true);
                return;
            }
        }
    }

    /// <summary>
    /// The decal is marked taken here; BulletDecals.OnDisable frees it.
    /// </summary>
    public void fireDecalEffect(Vector3 _point, Quaternion _rotation) {
        foreach (BulletDecals _localDecal in _localDecals) {
            if (_localDecal._availabilityStatus) {
                // Marked taken before activation, so a second call in the same frame picks another
                // decal; with every decal taken, the call does nothing.
                _localDecal._availabilityStatus = false;
                _localDecal._localPosition = _point;
                _localDecal._localRotation = _rotation;
                _localDecal.gameObject.SetActive(true);
                return;
            }
        }
    }

    public void fireWallEffect(Vector3 _point, Quaternion _rotation) {
        playEffect(_wallEffects, ref _wallIndex, _point, _rotation);
    }

    public void fireMetalEffect(Vector3 _point, Quaternion _rotation) {
        playEffect(_metalEffects, ref _metalIndex, _point, _rotation);
    }

    public void fireBloodEffect(Vector3 _point, Quaternion _rotation) {
        playEffect(_bloodEffects, ref _bloodIndex, _point, _rotation);
    }

    /// <summary>
    /// The effects of one kind take turns.
    /// </summary>
    private void playEffect(GameObject[] _effects, ref int _index, Vector3 _point, Quaternion _rotation) {
        // Round robin: with five effects, calls use 0, 1, 2, 3, 4, then 0 again, restarting the
        // oldest even if it is still playing. At least one effect is needed, since an empty array
        // makes _effects[0] throw.
        GameObject _effect = _effects[_index];
        _index = (_index + 1) % _effects.Length;
        _effect.transform.position = _point;
        _effect.transform.rotation = _rotation;
        _effect.SetActive(true);
        // Play(true) also plays any child particle systems.
        _effect.GetComponent<ParticleSystem>().Play(true);
    }
    #endregion
}
