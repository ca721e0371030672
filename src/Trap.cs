/*
 * A trigger volume that reports Team1 units entering and leaving it to Lua as TrapPunish task
 * data, and destroys itself after a set number of entries. Traps sharing a non-empty chainName
 * register in TrapManager's shared lists at Start. When one of them expires, every trap in that
 * chain is destroyed together.
 */
using System.Collections.Generic;
using UnityEngine;
using PRIRORIO.Battle;

public class Trap : MonoBehaviour 
{
	public int triggerTimes = -1;//-1是无限限制 0是进入即销毁

    public string chainName = string.Empty;

	private void Start ()
	{
        if (string.Empty != chainName)
        {
            List<GameObject> chain;
            if(!TrapManager.Instance.SameTraps.TryGetValue(chainName,out chain))
            {
                TrapManager.Instance.SameTraps[chainName] = new List<GameObject>();

                chain = TrapManager.Instance.SameTraps[chainName];
            }
            
            chain.Add(gameObject);
        }
	}

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer != Layers.Team1.ToInt())
        {
            return;
        }

        // Any collider on the Team1 layer is expected to carry a UnitView whose unit is a Hero.
        var hero = other.gameObject.GetComponent<UnitView>().Unit as Hero;

        Debug.Log(string.Format("<color=yellow>进入陷阱unit.job:{0}</color>", hero.job));

        TaskData taskData = new TaskData((int)MiniGameType.TrapPunish, gameObject.name, hero.job);

        ForLuaHelper.SendMsgToLua(MsgDefine.UPDATE_TASK_DATA, taskData);

        // The report goes out before counting, so the entry that expires the trap is still
        // reported. A value of 0 or 1 destroys on the first entry (0 drops to -1), and 2 destroys
        // on the second.
        if (triggerTimes < 0) { return; }

        --triggerTimes;
        if (triggerTimes <= 0)
        {
            if (string.Empty != chainName)
            {
                var chain = TrapManager.Instance.SameTraps[chainName];
                if (null != chain)
                {
                    foreach(GameObject trap in chain)
                    {
                        Destroy(trap);
                    }

                    // The emptied list stays in the dictionary, so traps with this name that start
                    // later are collected into it again.
                    chain.Clear();

                    return;
                }
            }

            Destroy(gameObject);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer != Layers.Team1.ToInt())
        {
            return;
        }

        var hero = other.gameObject.GetComponent<UnitView>().Unit as Hero;

        TaskData taskData = new TaskData((int)MiniGameType.TrapPunish, gameObject.name, hero.job, true);

        Debug.Log(string.Format("<color=yellow>离开陷阱unit.job:{0}</color>", hero.job));

        ForLuaHelper.SendMsgToLua(MsgDefine.UPDATE_TASK_DATA, taskData);
    }
}
