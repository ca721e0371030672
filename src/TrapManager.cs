/*
 * A lazily created shared instance that holds, per chain name, the trap objects registered by
 * Trap.Start. The private constructor makes Instance the only way to reach it.
 */
using System.Collections.Generic;
using UnityEngine;
using PRIRORIO.Battle;

public class TrapManager
{
    private static TrapManager _instance = null;
    public static TrapManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TrapManager();
            }
            return _instance;
        }
    }

    private TrapManager() { }

    public Dictionary<string, List<GameObject>> SameTraps = new Dictionary<string, List<GameObject>>();
}
