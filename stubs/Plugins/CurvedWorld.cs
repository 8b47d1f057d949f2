// Stand-in for VacuumShaders Curved World's controller (the plug-in is not on this machine): holds the
// bend the game sets; nothing is drawn.
using UnityEngine;

namespace VacuumShaders.CurvedWorld
{
    public class CurvedWorld_Controller : MonoBehaviour
    {
        public Vector3 bendSize;
    }
}
