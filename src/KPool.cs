using System.Collections.Generic;
using UnityEngine;

namespace Weltavex
{
    /// <summary>
    /// Object pool for prefabs given as a GameObject or as one of its components. Despawn hides an
    /// instance; the next Spawn of the same prefab shows it again instead of cloning a new one.
    /// </summary>
    public static class KPool
    {
        #region Private Property

        /// <summary>
        /// Despawned instances, by the prefab they were cloned from.
        /// </summary>
        private static Dictionary<Object, Stack<Object>> _FreeDic = new Dictionary<Object, Stack<Object>>();
        /// <summary>
        /// The prefab of every instance the pool cloned.
        /// </summary>
        private static Dictionary<Object, Object> _PrefabDic = new Dictionary<Object, Object>();

        #endregion
        #region Public Method

        public static T Spawn<T>(T prefab) where T : Object
        {
            T obj = null;
            Stack<Object> free;
            if (_FreeDic.TryGetValue(prefab, out free))
            {
                // Skips instances destroyed meanwhile, e.g. by a scene load.
                while (obj == null && free.Count > 0) obj = free.Pop() as T;
            }
            if (obj == null)
            {
                obj = Object.Instantiate(prefab);
                _PrefabDic[obj] = prefab;
            }
            GameObjectOf(obj).SetActive(true);
            return obj;
        }

        /// <summary>
        /// Spawns under parent (none: at the root) at the local position and rotation given.
        /// </summary>
        public static T Spawn<T>(T prefab, Vector3 pos, Quaternion rot, Transform parent = null) where T : Object
        {
            T obj = Spawn(prefab);
            Transform trans = GameObjectOf(obj).transform;
            trans.parent = parent;
            trans.localPosition = pos;
            trans.localRotation = rot;
            return obj;
        }

        /// <summary>
        /// Hides a GameObject or a component's GameObject and keeps it for the next Spawn.
        /// </summary>
        public static void Despawn(Object obj)
        {
            GameObjectOf(obj).SetActive(false);
            Object prefab;
            if (_PrefabDic.TryGetValue(obj, out prefab))
            {
                if (!_FreeDic.ContainsKey(prefab)) _FreeDic[prefab] = new Stack<Object>();
                if (!_FreeDic[prefab].Contains(obj)) _FreeDic[prefab].Push(obj);
            }
        }

        #endregion
        #region Private Method

        private static GameObject GameObjectOf(Object obj)
        {
            GameObject go = obj as GameObject;
            return go != null ? go : ((Component)obj).gameObject;
        }

        #endregion
    }
}
