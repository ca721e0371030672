/*
 * Builds and tracks the battle scene's unit views and drives the follow camera. Awake stores the
 * static Instance, finds the two Cinemachine virtual cameras and subscribes to hero selection.
 * Start clears the static hero and monster lists, then spawns one view per unit of the battle.
 * Selection from the world or from the UI goes through ChangeCamera, which alternates between the
 * two cameras. The same object loops background music and passes pause state down to every view it
 * spawned.
 */
using UnityEngine;
using PRIRORIO.Battle;
using System.Collections.Generic;
using CoreSystem;
using System;
using Buffs;
using Cinemachine;
using LuaFramework;
using SyleRel.Notifications;
using SyleRel.Extensions;

public class BattleGroundView : MonoBehaviour
{
    /// <summary>
    /// Every view spawned by Start or CallMachinePatrols; OnPause walks this list.
    /// </summary>
    private List<UnitView> m_unitViews = new List<UnitView>();
    private CinemachineVirtualCamera _cvCamera1;
    private CinemachineVirtualCamera _cvCamera2;
    /// <summary>
    /// Whichever of the two virtual cameras is live; ChangeCamera swaps it with the other.
    /// </summary>
    private CinemachineVirtualCamera _curCamera;

    private Battle battle;
    static BattleGroundView _instance;
    public bool isPause;
    public HeroView curHeroView;
    public static BattleGroundView Instance
    {
        get { return _instance; }
    }
    public static SoundManager soundMgr = LuaHelper.GetSoundManager();    // 获取声音管理器
    void Awake() {
        _instance=this;
        _cvCamera1 = GameObject.Find("CMvcam1").GetComponent<CinemachineVirtualCamera>();
        _cvCamera2 = GameObject.Find("CMVcam2").GetComponent<CinemachineVirtualCamera>();
        _curCamera = _cvCamera2;
        this.AddObserver(OnPlayerSelected, "PlayerSelected");
        this.AddObserver(OnPlayerSelectedByUI, "OnPlayerSelectedByUI");
    }

    void PlayBgMusic()
    {
        if (isPause)
        {
            // Looks again in a second, so the music goes on once the pause ends.
            Invoke("PlayBgMusic", 1);
            return;
        }
        // The integer overload excludes the upper bound, so index is 1 or 2.
        int index = UnityEngine.Random.Range(1, 3);
        float playTime=soundMgr.PlayBacksound("Sounds/combatBgm" + index);
        // The next track waits for the current one plus a gap: index 2 with a 60-second track
        // gives 8 + 60 = 68 seconds.
        float wait = 4 * index + playTime;
        Invoke("PlayBgMusic", wait);
    }
    void Start () {
        PlayBgMusic();
        // Clears the static lists before any view registers itself, so views from an earlier
        // battle never count; HeroView derives its UI index from the list size.
        if (0 < HeroView.heroViews.Count)
        {
            HeroView.heroViews.Clear();
        }
        if (0 < MonsterView.monsterViews.Count)
        {
            MonsterView.monsterViews.Clear();
        }

        battle =GetComponentInParent<BattleManager>().Container.GetBattle();
        foreach (Team team in battle.teams)
        {
            foreach (Unit unit in team.units)
            {
                GameObject unitObj = Instantiate(Resources.Load(unit.resource)) as GameObject;
                unitObj.transform.ResetParent(this.transform);
                unitObj.transform.localPosition = unit.position;
                unitObj.transform.eulerAngles = unit.eulerAngles;
                unitObj.gameObject.name =string.Empty+ unit.Id;

                UnitView unitView=null;
                // Unit mode is checked before team mode, so a Computer unit becomes a MonsterView
                // even inside a Machine or Player team.
                if (unit.mode == ControlModes.Computer)
                {
                    unitView = unitObj.transform.GetOrAddComponent<MonsterView>();
                }
                else if (team.mode==ControlModes.Machine)
                {
                    unitView = unitObj.transform.GetOrAddComponent<MachineView>();
                }
                else if (team.mode == ControlModes.Player)
                {
                    unitView = unitObj.transform.GetOrAddComponent<HeroView>();
                }
                unitView.Init(unit);
                m_unitViews.Add(unitView);
            }
        }
    }
    /// <summary>
    /// 在某个位置生成多个战斗任务
    /// </summary>
    /// <param name="units"></param>
    public void CallMachinePatrols(List<Unit> units, Vector3 checkPos)
    {
        foreach (Unit unit in units)
        {
            GameObject unitObj = Instantiate(Resources.Load(unit.resource)) as GameObject;
            unitObj.transform.ResetParent(this.transform);
            unitObj.transform.localPosition = unit.position;
            unitObj.gameObject.name =string.Empty+ unit.Id;

            MonsterView unitView = unitObj.transform.GetOrAddComponent<MonsterView>();
            unitView.Init(unit);
            m_unitViews.Add(unitView);
            StartCoroutine(unitView.SetNoisePosDirectly(checkPos));
        }
    }

    public List<UnitView> GetAllUnitViews()
    {
        return m_unitViews;
    }
    protected void OnPlayerSelectedByUI(object sender, object args)
    {
        HeroView target=null;
        // The argument is a hero's 1-based heroUIIndex, set in HeroView.Init from the list size
        // when it registered.
        int index = int.Parse(args.ToString());
        try
        {
            foreach (var heroView in HeroView.heroViews)
            {
                if (index == heroView.heroUIIndex)
                {
                    target = heroView;
                    break;
                }
            }
            if (null==target)
            {
                return;
            }
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("还没有该英雄{0}{1}",index,e);
            return;
        }
        // Posts the click before moving the camera, so the hero's own click handling runs first.
        target.PostNotification("OnUnitClick", target);
        ChangeCamera(target);
    }
    protected void OnPlayerSelected(object sender, object args)
    {
        UnitView target = (UnitView)sender;
        // Lua takes 1-based hero ids, hence Id + 1.
        ForLuaHelper.SendMsgToLua("PlayerHeroClick", 1+target.Unit.Id);
        ChangeCamera(target);
    }
    void ChangeCamera(UnitView targetUnitView)
    {
        // Set before the early return, so it updates even when the camera already follows the
        // target; it is null for views that are not heroes.
        curHeroView = targetUnitView as HeroView;


        if (_curCamera.Follow == targetUnitView.transform)
        {
            return;
        }
        // For a visible target, making the other camera live lets Cinemachine blend from the old
        // view; otherwise the current camera is retargeted in place.
        if (targetUnitView.IsVisible())
        {
            _curCamera.enabled = false;
            _curCamera = _curCamera == _cvCamera1 ? _cvCamera2 : _cvCamera1;
            _curCamera.Follow = targetUnitView.transform;
            _curCamera.LookAt = targetUnitView.transform;
            _curCamera.enabled = true;
        }
        else
        {
            _curCamera.Follow = targetUnitView.transform;
            _curCamera.LookAt = targetUnitView.transform;
        }
    }
    

    void OnDestroy()
    {
        this.RemoveObserver(OnPlayerSelected, "PlayerSelected");
        this.RemoveObserver(OnPlayerSelectedByUI, "OnPlayerSelectedByUI");
    }

    public Transform GetCameraFollow()
    {
        return _curCamera.Follow;
    }
    /// <summary>
    /// 接收暂停消息
    /// </summary>
    /// <param name="isPause"></param>
    public void OnPause(bool isPause)
    {
        Debug.Log($"<color=yellow>OnPause:{isPause}</color>");
        // PlayBgMusic reads this flag and retries each second while it is set.
        this.isPause = isPause;
        foreach (var unitView in m_unitViews)
        {
            unitView.OnPause(isPause);
        }
    }
}
