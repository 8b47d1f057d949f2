using UnityEngine;

namespace Weltavex
{
    /// <summary>
    /// Helpers to create and clear child objects.
    /// </summary>
    public static class KTransform
    {
        /// <summary>
        /// New empty child at the parent's origin; a UI child (RectTransform) under a UI parent.
        /// </summary>
        public static GameObject InstantiateGO(string name, Transform parent)
        {
            GameObject go = parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            SetParentKeepLocal(go.transform, parent, Vector3.zero, Quaternion.identity, Vector3.one);
            return go;
        }

        public static void DestroyChildren(Transform trans)
        {
            for (int i = trans.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(trans.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Clones the prefab's object under parent, keeping the prefab's local position, rotation
        /// and scale, and returns the clone's T component.
        /// </summary>
        public static T InstantiateComByPrefabTrans<T>(this Component prefab, Transform parent, bool active) where T : Component
        {
            GameObject go = prefab.gameObject.InstantiateGOByPrefabTrans(parent);
            go.SetActive(active);
            return go.GetComponent<T>();
        }

        public static GameObject InstantiateGOByPrefabTrans(this GameObject prefab, Transform parent)
        {
            GameObject go = Object.Instantiate(prefab);
            Transform trans = prefab.transform;
            SetParentKeepLocal(go.transform, parent, trans.localPosition, trans.localRotation, trans.localScale);
            return go;
        }

        private static void SetParentKeepLocal(Transform trans, Transform parent, Vector3 pos, Quaternion rot, Vector3 scale)
        {
            trans.parent = parent;
            trans.localPosition = pos;
            trans.localRotation = rot;
            trans.localScale = scale;
        }
    }
}
