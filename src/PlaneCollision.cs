using UnityEngine;

namespace Weltavex {
    /// <summary>
    /// One obstacle: a child trigger "Channel" over the gap and a child "Blocks" whose colliders
    /// surround it, so a block's PlaneCollision is two parents up.
    /// </summary>
    public class PlaneCollision : MonoBehaviour {
        /// <summary>
        /// Running index in the round, reported in the end reason ("Coll" + codeName).
        /// </summary>
        public int codeName;
        public bool showThroughFX = true;
    }
}
