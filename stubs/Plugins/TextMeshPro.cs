// Stand-in for TextMesh Pro's world-space text (the package is not on this machine): holds the text only.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text { get; set; } = string.Empty;
    }
}
