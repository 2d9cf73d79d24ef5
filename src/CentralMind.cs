/*
 * Runs the enemy side of a level: it tracks live enemies, keeps the kill counter up to date,
 * spawns replacements and announces the win. Start collects Enemy components from direct children,
 * plays a random start clip, writes the counter and fills _availablePaths. Each dying Enemy
 * reports through localUnitDeath. That call either schedules the win broadcast to Gamemanager
 * once, or tops the scene back up to _maximumInSceneEnemiesCount without exceeding _enemiesToKill.
 * Spawned enemies take a random free path, which is removed from the pool until the enemy returns
 * it on disable.
 */
using SWS;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CentralMind : MonoBehaviour
{
    [SerializeField]
    private int _enemiesToKill;//total number enemies to kill
    [SerializeField]
    private int _maximumInSceneEnemiesCount;//maximmum allowed enemies in the scene
    [SerializeField]
    private float _gameOverInterval;
    [SerializeField]
    private AudioClip[] _gameStartEnemyClips;
    [SerializeField]
    private AudioClip _enemySighted;
    [SerializeField]
    private PathManager[] _localSpawnPaths;
    [SerializeField]
    private GameObject _terroristGameObject;
    [SerializeField]
    private int _shootingMinWayPointRange;
    [SerializeField]
    private int _shootingMaxWayPointRange;
  
    /// <summary>
    /// Counts every reported death, including enemies that were placed in the scene at start.
    /// </summary>
    private int _localKill;
    [SerializeField]
    private Transform _instantiationPoint;
    private bool _broadCastStatus;//to check wheather game won broadcasted
    
    private Gamemanager _localGamemanager;//Gamemanager script refernece 
    #region Audio
    private AudioSource _localAudioSource;
    #endregion

    /// <summary>
    /// UI text found by the "Kill" tag and shown as kills/target, for example "3/10".
    /// </summary>
    private Text _killCount;

    //assiginig paths with terrorist
    public ArrayList _availablePaths = new ArrayList();
    //store the available enemies into central mind
    private Dictionary<GameObject, Enemy> _localAvailableEnemies = new Dictionary<GameObject, Enemy>(); 

    void Start()
    {


        _killCount = GameObject.FindGameObjectWithTag("Kill").GetComponent<Text>();

        //in the start of the scene check availale enemies and assign local references
        getAvailableEnemies();
        //enemies killed
        _localKill = 0;

        
        _localGamemanager = GameObject.FindGameObjectWithTag("Gamemanager").GetComponent<Gamemanager>();
        #region Audio
        _localAudioSource = GetComponent<AudioSource>();
        // The integer Random.Range excludes its upper bound, so any clip can play; the array must
        // not be empty.
        _localAudioSource.PlayOneShot(_gameStartEnemyClips[Random.Range(0, _gameStartEnemyClips.Length)]);
        #endregion
        _killCount.text = _localKill + "/" + _enemiesToKill;
        fillAvailablePaths();
    }

    private void fillAvailablePaths()
    {
        foreach(PathManager _localPath in _localSpawnPaths)
        {
            // Public because Enemy.OnDisable adds paths back to this list.
            _availablePaths.Add(_localPath);
        }
    }
    //call all the available enemies
    public void alertAvailableUnits()
    {
        #region Audio
        _localAudioSource.PlayOneShot(_enemySighted);

        #endregion
        for (int i = 0; i < _localAvailableEnemies.Count; i++)
        {
            // ElementAt walks the dictionary from its start on each iteration.
            _localAvailableEnemies.ElementAt(i).Value.localAlert();
        }
    }

    private void getAvailableEnemies()
    {
        // Only direct children are scanned; spawned enemies are added in localInstantiate instead.
        for(int i=0;i<this.transform.childCount;i++)
        {
            if (transform.GetChild(i).GetComponent<Enemy>()!=null)
            {
                _localAvailableEnemies.Add(transform.GetChild(i).gameObject, transform.GetChild(i).GetComponent<Enemy>());
            }
        }

    }
    //manage enemes  
    public void localUnitDeath(GameObject _localObjectReference)
    {

        // A death from an untracked object still counts toward the kill total.
        if (_localAvailableEnemies.ContainsKey(_localObjectReference))
        {
            _localAvailableEnemies.Remove(_localObjectReference);
        }

        _localKill++;
        //UI of the kill count
        _killCount.text = _localKill + "/" + _enemiesToKill;

        //if enemies to killed reached boradcast a message 
        if (_localKill >= _enemiesToKill && !_broadCastStatus)
        {
            // _broadCastStatus makes sure only one delayed broadcast is scheduled, even if more
            // deaths follow.
            Invoke("globalBroadCast", _gameOverInterval);
            _broadCastStatus = true;
        }
        
        //else instantiate new enmies
        else if ((_localKill + _localAvailableEnemies.Count) < _enemiesToKill)
        {
            // Mathf.Abs keeps the count positive when the scene is over capacity: 5 tracked with a
            // maximum of 4 gives 1.
            int _spawnCount = Mathf.Abs(_maximumInSceneEnemiesCount - _localAvailableEnemies.Count);
            // Example: maximum 4, 2 tracked, 7 kills, target 10 gives _spawnCount 2. Then 2+7+2 =
            // 11 > 10, so the offset is 1 and one enemy spawns, bringing the total to exactly 10.
            int _newOffset = (_spawnCount + _localKill + _localAvailableEnemies.Count) > _enemiesToKill ? _spawnCount + _localKill + _localAvailableEnemies.Count - _enemiesToKill : 0;
            _spawnCount = _spawnCount - Mathf.Abs(_newOffset);
            for (int _i = 0; _i < _spawnCount; _i++)
            {
                localInstantiate();
            }
        }


    }

    public void globalBroadCast()
    {
        // Sends GameDecision(Win) to the Gamemanager object and its children.
        _localGamemanager.BroadcastMessage("GameDecision", Gamemanager.GameStatus.Win);
    }

    /// <summary>
    /// Does nothing when no path is free, so a wave can come up short of _spawnCount.
    /// </summary>
    public void localInstantiate()
    {
        if (_availablePaths.Count > 0)
        {
            
            GameObject _localRefrnc = Instantiate(_terroristGameObject, _instantiationPoint.position, Quaternion.identity) as GameObject;
            Enemy _centralEnemyReferece = _localRefrnc.GetComponent<Enemy>();
            // Removing the chosen path means no two live spawned enemies share a path until
            // Enemy.OnDisable adds it back.
            _centralEnemyReferece._spawnPath = _availablePaths[Random.Range(0, _availablePaths.Count)] as PathManager;
            _availablePaths.Remove(_centralEnemyReferece._spawnPath);
            _localAvailableEnemies.Add(_localRefrnc, _centralEnemyReferece);
            splineMove _localSplineMove = _localRefrnc.GetComponent<splineMove>();
            _localSplineMove.SetPath(_centralEnemyReferece._spawnPath);
            // At a random waypoint index in [min, max) the enemy goes idle through putEnemyToRest;
            // _shootingMaxWayPointRange must not exceed the number of waypoint events.
            _localSplineMove.events[Random.Range(_shootingMinWayPointRange, _shootingMaxWayPointRange)].AddListener(_centralEnemyReferece.putEnemyToRest);
        }
    }

}
