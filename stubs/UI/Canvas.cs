// Stand-in for Unity's UnityEngine.Canvas, UnityEngine.CanvasGroup and UnityEngine.UI.CanvasScaler
// (Unity is not on this machine): the settings the project reads and writes; nothing is drawn.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        /// <summary>The canvas root is laid out in screen pixels (see the engine's UI coordinates), so 1.</summary>
        public float scaleFactor { get; set; } = 1;
    }

    /// <summary>Fades (alpha) and blocks/unblocks input for its object and the children below it.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : MonoBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }
}
