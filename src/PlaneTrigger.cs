/*
 * Sorts what the plane's trigger touches. During Gaming, a collider named "Channel" is a gap that
 * scores and advances CollisionSpawner, a collider on the Wall layer is a wall hit, and anything
 * else is an obstacle hit reported with its code. During Ending, every contact just plays the
 * through sound.
 */
using I2.Loc;
using UnityEngine;

namespace Weltavex {
    public class PlaneTrigger : MonoBehaviour {
        private static int _WallLayer;

        private void OnTriggerEnter(Collider collision) {
            switch (GameManager.CurrStatus) {
                case GameManager.GameStatusEnum.Gaming: {
                    if (collision.name.Equals("Channel")) {
                        PlaneCollision pc = collision.GetComponentInParent<PlaneCollision>();
                        PlaneController.PassThrough(pc.showThroughFX);
                        CollisionSpawner.Instance.RefreshCurrCollision();
                    }
                    else if (collision.gameObject.layer == _WallLayer) {
                        PlaneController.Collision(true);
                    }
                    else {
                        // The obstacle's PlaneCollision is expected two levels above the touched
                        // collider.
                        PlaneController.Collision(false, collision.transform.parent.parent.gameObject.GetComponent<PlaneCollision>().codeName);
                    }
                    break;
                }
                case GameManager.GameStatusEnum.Ending: {
                    AudioManager.PlayThrough();
                    break;
                }
            }
        }

        private void Start() {
            // The layer index is cached once in a static field shared by all instances.
            _WallLayer = LayerMask.NameToLayer("Wall");
        }
    }
}
