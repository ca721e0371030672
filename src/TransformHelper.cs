/*
 * Searches the tree depth first. Each child is checked and then its whole subtree before the next
 * sibling, so a deep match under an earlier child wins. The parent itself is never compared.
 */
using UnityEngine;

public static class TransformHelper
{
    /// <summary>The first descendant of that name, depth first, or null.</summary>
    public static Transform FindChildByName(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = FindChildByName(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
