// Stand-in for the BlurBehind camera effect (the plug-in is not on this machine): only enabled matters.
using UnityEngine;

public class BlurBehind : MonoBehaviour
{
}
