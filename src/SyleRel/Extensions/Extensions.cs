using System.Globalization;
using UnityEngine;

namespace SyleRel.Extensions
{
    public static class VectorExtensions
    {
        /// <summary>The point on the ground, at height 0.</summary>
        public static Vector3 Ground(this Vector3 v)
        {
            return new Vector3(v.x, 0f, v.z);
        }
    }

    public static class TransformExtensions
    {
        public static T GetOrAddComponent<T>(this Transform transform) where T : Component
        {
            T component = transform.GetComponent<T>();
            return component != null ? component : transform.gameObject.AddComponent<T>();
        }

        /// <summary>Puts the transform under the parent with no local offset, turn or scale.</summary>
        public static void ResetParent(this Transform transform, Transform parent)
        {
            transform.SetParent(parent, false);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        public static Transform FindChildByName(this Transform transform, string name)
        {
            return TransformHelper.FindChildByName(transform, name);
        }
    }

    public static class CommonTool
    {
        /// <summary>Reads a vector as the map writes it, e.g. "(1.5, 0.0, -2.0)".</summary>
        public static Vector3 Vec3Parse(string text)
        {
            string[] parts = text.Trim().TrimStart('(').TrimEnd(')').Split(',');
            return new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture),
                float.Parse(parts[1], CultureInfo.InvariantCulture),
                float.Parse(parts[2], CultureInfo.InvariantCulture));
        }

        /// <summary>A random point on the ground within radius of the centre.</summary>
        public static Vector3 GetRandomPos(Vector3 center, float radius)
        {
            Quaternion direction = Quaternion.Euler(0, Random.Range(0f, 360f), 0);
            return (center + direction * Vector3.forward * Random.Range(0f, radius)).Ground();
        }
    }
}
