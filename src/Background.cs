using UnityEngine;

namespace Weltavex {
    /// <summary>
    /// Scenery of one theme. RenderManager shows the current theme's background and hides the
    /// rest; the object itself stays active so subclasses keep running their Start and Update.
    /// </summary>
    public class Background : MonoBehaviour {
        protected bool _activeFlag;

        /// <summary>
        /// Shows or hides the child objects.
        /// </summary>
        public virtual void SetBackgroundActive(bool active) {
            _activeFlag = active;
            for (int i = 0; i < transform.childCount; i++) {
                transform.GetChild(i).gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// A plain background keeps its look; subclasses tint their materials.
        /// </summary>
        public virtual void ColorChangeHandler(Color color, float duration) {
        }

        public virtual void Start() {
            RenderManager.ColorChange += ColorChangeHandler;
        }
    }
}
