// Stand-in for SWS, the waypoint system (outside code that can't be had here): a small working
// replacement written from how the game calls it. A PathManager holds a path's waypoints; a
// splineMove walks its object along the path it is given, straight from waypoint to waypoint.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace SWS
{
    public class PathManager : MonoBehaviour
    {
        public Transform[] waypoints = new Transform[0];
    }

    public class splineMove : MonoBehaviour
    {
        public float speed;
        /// <summary>
        /// One event per waypoint, invoked when the object reaches it.
        /// </summary>
        public List<UnityEvent> events = new List<UnityEvent>();
        PathManager _path;
        int _next;
        float _pause;

        /// <summary>
        /// Starts moving from where the object stands towards waypoint 0 and on.
        /// </summary>
        public void SetPath(PathManager newPath)
        {
            _path = newPath;
            _next = 0;
            _pause = 0f;
            events = new List<UnityEvent>();
            foreach (Transform _waypoint in newPath.waypoints) events.Add(new UnityEvent());
        }

        public void Pause(float seconds)
        {
            _pause = seconds;
        }

        public void Resume()
        {
            _pause = 0f;
        }

        void Update()
        {
            if (_path == null || _next >= _path.waypoints.Length) return;
            if (_pause > 0f) {
                _pause -= Time.deltaTime;
                return;
            }
            Vector3 _way = _path.waypoints[_next].position - transform.position;
            float _step = speed * Time.deltaTime;
            if (_way.magnitude <= _step) {
                transform.position = _path.waypoints[_next].position;
                events[_next++].Invoke();
            } else {
                transform.position += _way.normalized * _step;
                transform.rotation = Quaternion.LookRotation(_way);
            }
        }
    }
}
