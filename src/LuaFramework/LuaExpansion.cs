/*
 * Extension methods that set a Transform's position, scale and rotation from three separate
 * floats, so callers pass plain numbers instead of building a Vector3. Each GameObject overload
 * does the same work on obj.transform as its Transform twin, so a change to one set must be made
 * in both.
 */
using UnityEngine;

namespace LuaFramework {
    public static class LuaExpansion {
        public static void SetLocalPosition(this GameObject obj, float x, float y, float z) {
            obj.transform.localPosition = new Vector3(x, y, z);
        }

        /// <summary>
        /// Writes world-space position, unlike SetLocalPosition, which is relative to the parent.
        /// </summary>
        public static void SetPostion(this GameObject obj, float x, float y, float z) {
            obj.transform.position = new Vector3(x, y, z);
        }

        /// <summary>
        /// Uses one value for all three axes, so a scale of 2 gives (2, 2, 2).
        /// </summary>
        public static void SetLocalUniscale(this GameObject obj, float scale) {
            SetLocalScale(obj, scale, scale, scale);
        }

        public static void SetLocalScale(this GameObject obj, float x, float y, float z) {
            obj.transform.localScale = new Vector3(x, y, z);
        }

        /// <summary>
        /// Angles are in degrees, as Unity's euler properties use; SetEulerAngles below sets world
        /// rotation instead of rotation relative to the parent.
        /// </summary>
        public static void SetLocalEulerAngles(this GameObject obj, float x, float y, float z) {
            obj.transform.localEulerAngles = new Vector3(x, y, z);
        }

        public static void SetEulerAngles(this GameObject obj, float x, float y, float z) {
            obj.transform.eulerAngles = new Vector3(x, y, z);
        }

        /// <summary>
        /// Restores the identity local transform: zero offset from the parent, no rotation and unit
        /// scale, while world values still follow the parent.
        /// </summary>
        public static void ResetPosition(this GameObject obj) {
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = Vector3.one;
        }

        public static void SetLocalPosition(this Transform trans, float x, float y, float z) {
            trans.localPosition = new Vector3(x, y, z);
        }

        public static void SetPostion(this Transform trans, float x, float y, float z) {
            trans.position = new Vector3(x, y, z);
        }

        public static void SetLocalUniscale(this Transform trans, float scale) {
            SetLocalScale(trans, scale, scale, scale);
        }

        public static void SetLocalScale(this Transform trans, float x, float y, float z) {
            trans.localScale = new Vector3(x, y, z);
        }

        public static void SetLocalEulerAngles(this Transform trans, float x, float y, float z) {
            trans.localEulerAngles = new Vector3(x, y, z);
        }

        public static void SetEulerAngles(this Transform trans, float x, float y, float z) {
            trans.eulerAngles = new Vector3(x, y, z);
        }

        /// <summary>
        /// Same reset as the GameObject overload, applied directly to the Transform.
        /// </summary>
        public static void ResetPosition(this Transform trans) {
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
            trans.localScale = Vector3.one;
        }
    }
}
