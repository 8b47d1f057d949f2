// Stand-in for Simple Waypoint System's PathManager (SWS), not on this machine: a list of waypoints.
using UnityEngine;

namespace SWS
{
    public class PathManager : MonoBehaviour
    {
        public Transform[] waypoints;

        /// <summary>Uses these waypoints; makeChildren puts them under this object.</summary>
        public void Create(Transform[] waypoints, bool makeChildren = false) {
            this.waypoints = waypoints;
            if (makeChildren)
                foreach (Transform t in waypoints) t.parent = transform;
        }

        public Vector3[] GetPathPoints() {
            var points = new Vector3[waypoints.Length];
            for (int i = 0; i < points.Length; i++) points[i] = waypoints[i].position;
            return points;
        }
    }
}
