/*
 * Two-level dictionary from a first key to an inner dictionary of second keys to values. Reading a
 * first key through the indexer creates its inner dictionary, but the two-key check never creates
 * one.
 */
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    /// <summary>
    /// Hides the base indexer and has no setter, so reading an absent key adds an empty inner
    /// dictionary as a side effect.
    /// </summary>
    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!ContainsKey(key))
            {
                this.Add(key, new Dictionary<T2, T3>());
            }
            Dictionary<T2, T3> value;
            TryGetValue(key, out value);
            return value;
        }
    }

    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> dic;
        TryGetValue(key1, out dic);
        if (dic == null)
        {
            return false;
        }
        return dic.ContainsKey(key2);
    }
}
