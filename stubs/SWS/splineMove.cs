// Stand-in for Simple Waypoint System's splineMove (SWS), not on this machine: moves its object along
// the straight lines between a PathManager's waypoints at `speed` units a second, through a DOTween tween.
using DG.Tweening;
using UnityEngine;

namespace SWS
{
    public class splineMove : MonoBehaviour
    {
        public PathManager pathContainer;
        public float speed = 10;
        /// <summary>The path tween: its fullPosition (seconds, length / speed in all) places the object.</summary>
        public Tweener tween;

        private Vector3[] _points;
        private float[] _distances; // path length from the first waypoint to each waypoint

        public void SetPath(PathManager newPath) {
            Stop();
            pathContainer = newPath;
            StartMove();
        }

        /// <summary>Starts moving from the first waypoint along pathContainer's waypoints (positions read now).</summary>
        public void StartMove() {
            if (pathContainer == null) return;
            _points = pathContainer.GetPathPoints();
            _distances = new float[_points.Length];
            for (int i = 1; i < _points.Length; i++)
                _distances[i] = _distances[i - 1] + Vector3.Distance(_points[i - 1], _points[i]);
            float length = _points.Length > 0 ? _distances[_points.Length - 1] : 0;
            tween = new Tweener { duration = length / speed, target = transform, ease = Ease.Linear };
            tween.apply = t => transform.position = PointAt(t * length);
            DOTween.Add(tween);
        }

        /// <summary>Puts the object on waypoint `index` and the tween at the matching time.</summary>
        public void GoToWaypoint(int index) {
            if (tween == null) return;
            tween.fullPosition = _distances[index] / speed;
        }

        public void Pause() {
            tween.Pause();
        }

        public void Stop() {
            tween.Kill();
            tween = null;
        }

        private Vector3 PointAt(float distance) {
            if (_points.Length == 0) return transform.position;
            for (int i = 1; i < _points.Length; i++) {
                if (distance <= _distances[i]) {
                    float seg = _distances[i] - _distances[i - 1];
                    float f = seg > 0 ? (distance - _distances[i - 1]) / seg : 1;
                    return _points[i - 1] + (_points[i] - _points[i - 1]) * f;
                }
            }
            return _points[_points.Length - 1];
        }
    }
}
