using UnityEngine;

namespace valriren
{
    /// <summary>
    /// Helpers for game objects: loading and instantiating prefabs and textures, finding
    /// components, and a few unit shortcuts.
    /// </summary>
    public static class UtilGO
    {
        public const string UnitTexturePath = "Texture/Unit/";

        /// <summary>
        /// The prefab itself, not a copy; null when there is no such resource.
        /// </summary>
        public static Object LoadPrefab(string path)
        {
            return AssetsMgr.Load(path);
        }

        /// <summary>
        /// A new copy of the prefab at path, named like the prefab; null when there is no such
        /// prefab.
        /// </summary>
        public static GameObject Load(string path)
        {
            GameObject prefab = LoadPrefab(path) as GameObject;
            if (prefab == null)
            {
                UniLog.LogError("UtilGO.Load: no prefab at " + path);
                return null;
            }
            GameObject go = Object.Instantiate(prefab) as GameObject;
            go.name = prefab.name;
            return go;
        }

        /// <summary>
        /// Whether the object carries the local player's tag.
        /// </summary>
        public static bool IsLocalPlayerObject(this GameObject go)
        {
            return PlayerManager.localPlayer != null && go.tag == PlayerManager.localPlayer.playerTagStr;
        }

        /// <summary>
        /// A new copy of the prefab at path, as a child of parent.
        /// </summary>
        public static GameObject Load(string path, Transform parent)
        {
            GameObject go = Load(path);
            if (go != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        /// <summary>
        /// Loads a copy of the prefab and returns its component T.
        /// </summary>
        public static T Load<T>(string path) where T : Component
        {
            GameObject go = Load(path);
            return go != null ? go.GetComponent<T>() : null;
        }

        public static Texture LoadTexture(string path)
        {
            return AssetsMgr.Load<Texture2D>(path);
        }

        /// <summary>
        /// The portrait of a unit, by its UnitIDEnum name.
        /// </summary>
        public static Texture LoadUnitTexture(string unitName)
        {
            return LoadTexture(UnitTexturePath + unitName);
        }

        public static GameObject NewGameObject(string name)
        {
            return new GameObject(name);
        }

        /// <summary>
        /// A copy of the prefab at prefabPath, named name, put under parent with its local
        /// transform reset; returns its component T.
        /// </summary>
        public static T CreateCell<T>(GameObject parent, string name, string prefabPath) where T : Component
        {
            GameObject go = Load(prefabPath);
            if (go == null)
            {
                return null;
            }
            go.name = name;
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
            return go.GetComponent<T>();
        }

        /// <summary>
        /// The component T on the first child (at any depth) named name; null when there is none.
        /// </summary>
        public static T GetComponentInChildren<T>(GameObject go, string name) where T : Component
        {
            T[] components = go.GetComponentsInChildren<T>(true);
            for (int i = 0; i < components.Length; ++i)
            {
                if (components[i].gameObject.name == name)
                {
                    return components[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The component T on the active object named name; null when there is none.
        /// </summary>
        public static T FindComponent<T>(string name) where T : Component
        {
            GameObject go = GameObject.Find(name);
            return go != null ? go.GetComponent<T>() : null;
        }

        public static void SetScale(Transform t, Vector3 scale)
        {
            t.localScale = scale;
        }

        /// <summary>
        /// Multiplies the scale of target by the world scale of source, so a control that is moved
        /// under target keeps the size it had under source's parents.
        /// </summary>
        public static void LocalScale(Transform source, Transform target)
        {
            target.localScale = Vector3.Scale(target.localScale, source.lossyScale);
        }

        /// <summary>
        /// The position of t in the logic (path finding) space, flattened to the ground.
        /// </summary>
        public static Vector3 LogicPosition(Transform t)
        {
            return AstarUtil.Logic2DPos(AstarUtil.GameToLogicPos(t.position));
        }

        /// <summary>
        /// A new object that clears the fog of war around it, with the given inner and outer
        /// radius; the caller places it and destroys it.
        /// </summary>
        public static GameObject CreateLocalFowRevealer(Vector2 range)
        {
            GameObject go = new GameObject("LocalFowRevealer");
            FOWRevealer revealer = go.AddComponent<FOWRevealer>();
            revealer.range = range;
            return go;
        }

        /// <summary>
        /// A unit that exists and is not dead.
        /// </summary>
        public static bool isValid(BaseUnit unit)
        {
            return unit != null && !unit.isDead;
        }

        /// <summary>
        /// The player that owns the unit on go; null when go carries no unit.
        /// </summary>
        public static Player GetPlayerOwner(GameObject go)
        {
            BaseUnit unit = UnitManager.GetUnit(go);
            return unit != null ? unit.playerOwner : null;
        }

        /// <summary>
        /// Adds the buff to the unit on target, sent by sender; null when target carries no unit.
        /// </summary>
        public static Buff AddBuff(GameObject target, Buff buff, GameObject sender)
        {
            BaseUnit unit = UnitManager.GetUnit(target);
            if (unit == null)
            {
                return null;
            }
            return unit.AddBuff(buff, sender);
        }

        /// <summary>
        /// The text shown in a unit's info box: its localised description.
        /// </summary>
        public static string DisplayInfo(BaseUnit unit)
        {
            return UtilLocalization.GetDisplayDesc(unit.unitID);
        }
    }
}
