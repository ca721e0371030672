/*
 * Builds the battle from a per-map JSON layout and then drives it each frame. Awake loads the
 * layout for the player's map and fills each team by control mode: heroes, machines, or plants,
 * guards and patrols. It then places alarm objects. Only after that does it wake the container,
 * start game time and enter the idle player state. Every unit takes the next creatureId, so ids
 * stay distinct across all spawn methods. Machine patrols are spawned later, on demand, and
 * tracked in machinePatrolsList until removed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SyleRel.AspectContainer;
using PRIRORIO.Battle;
using MiniJSON;
using SyleRel.Extensions;

/// <summary>
/// 管理战斗逻辑创建对象和战斗中显示对象的关系
/// </summary>
public class BattleManager : MonoBehaviour, IAspect
{
    /// <summary>
    /// Next id to hand out: each spawn stores it on the new unit and then increments it. With an
    /// Inspector value of 100, the first three units created get 100, 101 and 102.
    /// </summary>
    public int creatureId;

    private List<IUpdate> m_updateSystems;
    private ActionSystem m_actionSystem;
    private BehaviacSystem m_behaviacSystem;
    private MoveSystem m_moveSystem;

    /// <summary>
    /// Set in Awake before StartBattle, so code running during setup can already reach this manager
    /// through Instance.
    /// </summary>
    private static BattleManager _instance;
    public static BattleManager Instance { get { return _instance; } }

    private IContainer _container;
    /// <summary>
    /// Parsed map layout, set once in StartBattle and read by every Init method and later by
    /// GenerateMachinePatrols. Section keys have the form position_rotation, where datas[0] becomes
    /// the position and datas[1] the Euler angles.
    /// </summary>
    private Dictionary<string, object> mapPosData;

    public List<Unit> machinePatrolsList = new List<Unit>();//呼叫机器人巡逻那边的机器人分队
    public IContainer Container
    {
        get
        {
            // The container is created on first access and the manager registers itself in it, so
            // the first caller (StartBattle during Awake) fixes which container the battle uses.
            // Assigning a value beforehand skips both the factory and the self-registration.
            if (_container == null)
            {
                _container = BattleFactory.Create();
                _container.AddAspect<BattleManager>(this);
            }
            return _container;
        }
        set
        {
            _container = value;
        }
    }

    public IState PlayerState { get { return Container.GetAspect<StateMachine>().currentState; } }
    public Dictionary<string, object> GetMapPosCfg()
    {
        Debug.Log(string.Format("<color=yellow>MapId:{0}</color>", CoreSystem.PrirorioDic.player.MapId));
        // Reads Resources/Battle/Data/MapPos{MapId} as JSON. A missing asset leaves mapPosAsset null
        // and throws.
        string mapPosPath = string.Format("Battle/Data/MapPos{0}", CoreSystem.PrirorioDic.player.MapId);
        //从resource中读取出来 因为解密问题
        TextAsset mapPosAsset = Resources.Load<TextAsset>(mapPosPath);
        // The file's top level must be a JSON object; any other shape makes the cast yield null.
        Dictionary<string, object> mapPos = Json.Deserialize(mapPosAsset.text) as Dictionary<string, object>;
        Resources.UnloadAsset(mapPosAsset);
        return mapPos;
    }

    private void Awake()
    {
        // A value of -1 lets Unity use the platform's default frame rate, and runInBackground
        // keeps Update running while the window lacks focus.
        Application.targetFrameRate = -1;
        Application.runInBackground = true;

        _instance = this;
        // Spawning runs before Container.Awake, so the teams are already populated when the
        // container's aspects are woken.
        StartBattle();
        Container.Awake();
        GameTime.instance.Init();

        Container.GetAspect<StateMachine>().ChangeState<PlayerIdleState>();

        // The list is gathered after ChangeState because ChangeState adds the PlayerIdleState
        // aspect when it is missing. Aspects added after this snapshot never get Update calls from
        // here.
        m_updateSystems = new List<IUpdate>();

        foreach (IAspect aspect in Container.Aspects())
        {
            IUpdate sys = aspect as IUpdate;
            if (sys != null)
                m_updateSystems.Add(sys);
        }
    }

    private void Update()
    {
        GameTime.instance.UpdateTime();

        foreach (var system in m_updateSystems)
        {
            system.Update();
        }
    }

    private void OnDestroy()
    {
        Container.Destroy();
    }

    #region 创建逻辑数据（根据数据创建战斗单位）

    void InitHeros(Team team, DataSystem dataSystem)
    {
        // Hero spawn slots come from the keys of the heroes section: key i gives the position and
        // rotation for slot i of the player's chosen heroes. The section therefore needs at least
        // as many keys as the player has slots.
        Dictionary<string, object> heros = mapPosData["heroes"] as Dictionary<string, object>;
        string[] heroNames = heros.Keys.ToArray();
        List<string> heroAry = CoreSystem.PrirorioDic.player.GointoHeroes;
        for (int i = 0; i < heroAry.Count; i++)
        {
            string id = heroAry[i];
            //如果选择了hero即不为null
            if ("null" != id)
            {
                CoreSystem.HeroData heroData = CoreSystem.PrirorioDic.GetData("hero", id) as CoreSystem.HeroData;
                // Upgrade data is fetched by 1-based slot number (slot 0 reads entry 1) and then
                // filled with the model, job, weapon point, guidepost and name from the hero
                // table.
                CoreSystem.HeroUpgradeData HeroUpData = CoreSystem.PrirorioDic.GetHeroData(i+1);
                HeroUpData.modelPath = heroData.Model3d;
                HeroUpData.job = heroData.Type;
                HeroUpData.WeaponPoint = heroData.WeaponPoint;
                HeroUpData.guidepostPath = heroData.GuidepostPath;
                HeroUpData.id = creatureId;
                HeroUpData.heroName = heroData.Name;
                
                creatureId++;
                Unit unit = UnitFactory.CreateUnit(HeroUpData, team.teamID);
                unit.mode = team.mode;
                string[] datas = heroNames[i].Split('_');
                unit.eulerAngles = CommonTool.Vec3Parse(datas[1]);
                unit.position = CommonTool.Vec3Parse(datas[0]);
                team.units.Add(unit);
            }
        }
    }
    void InitMachine(Team team, DataSystem dataSystem)//机关专用的团体
    {
        object machines = null;
        mapPosData.TryGetValue("machines", out machines);
        if (machines == null)
        {
            return;
        }
        Dictionary<string, object> machinesDic = machines as Dictionary<string, object>;
        Dictionary<string, object>.KeyCollection machinesKeys = machinesDic.Keys;
        foreach (string key in machinesKeys)
        {
            string value = machinesDic[key] as string;
            Debug.Log(string.Format("<color=green>machines[key]:{0}</color>", machinesDic[key].ToString()));
            // The value is split on '_' and handed to Soldier.Init. Entries from index 2 onward
            // are alarm names linked to this machine, unless index 2 is '~'. For example,
            // "x_y_A_B" links A and B, while "x_y_~" links none.
            string[] datas2 = value.Split('_');
            Soldier soldier = new Soldier(creatureId);
            creatureId++;
            soldier.Init(datas2);

            soldier.teamID = team.teamID;
Debug.Log(string.Format("<color=yellow>InitMachine.teamID :{0}  {1}</color>", soldier.teamID, soldier.Id));
            soldier.mode = team.mode;
            string[] datas = key.Split('_');
            soldier.eulerAngles = CommonTool.Vec3Parse(datas[1]);
            Vector3 spawnPoint = CommonTool.Vec3Parse(datas[0]);
            soldier.position = spawnPoint;
            if (datas2.Length > 2 && datas2[2] != "~")
            {
                for (int j = 2; j < datas2.Length; j++)
                {
                    soldier.alertorNames.Add(datas2[j]);
                }
            }
            team.units.Add(soldier);
        }
    }

    void InitAlertor()//初始化警报器
    {
        object alertors = null;
        mapPosData.TryGetValue("alertors", out alertors);
        if (alertors == null)
        {
            return;
        }
        // All alarms are parented under one new "alertors" object beneath the manager, and each
        // key's position is applied as localPosition relative to that parent.
        GameObject parGo = new GameObject("alertors");
        Transform alertorsParTrans = parGo.transform;
        alertorsParTrans.ResetParent(transform);
        // The dictionary is created only when the map has alarms, so alertorDic stays null
        // otherwise. An alarm name that appears twice leaves only the later instance in it.
        alertorDic = new Dictionary<string, Alertor>();
        Dictionary<string, object> alertorsDic = alertors as Dictionary<string, object>;
        Dictionary<string, object>.KeyCollection alertorKeys = alertorsDic.Keys;
        foreach (string key in alertorKeys)
        {
            GameObject alertorGo = Instantiate(Resources.Load("Prefabs/p_alertor")) as GameObject;
            Transform alertorTrans = alertorGo.transform;
            alertorTrans.ResetParent(alertorsParTrans);
			string[] datas = key.Split('_');
			alertorTrans.localPosition = CommonTool.Vec3Parse(datas[0]);
            string alertorName = alertorsDic[key].ToString();
            alertorGo.gameObject.name = alertorName;
            Alertor alertor = alertorTrans.GetOrAddComponent<Alertor>();
           
            alertorDic[alertorName] = alertor;
        }
    }
    public Dictionary<string, Alertor> alertorDic;//存放所有警报器的名字和实例

    void InitPlants(Team team, DataSystem dataSystem)
    {
        object plants = null;
        mapPosData.TryGetValue("plants", out plants);
        if (plants == null)
        {
            return;
        }
        Dictionary<string, object> plantsDic = plants as Dictionary<string, object>;
        Dictionary<string, object>.KeyCollection plantsKeys = plantsDic.Keys;
        foreach (string key in plantsKeys)
        {
            string value = plantsDic[key] as string;
            Debug.Log(string.Format("<color=green>plants[key]:{0}</color>", plantsDic[key].ToString()));

            string[] dataSets = value.Split('_');
            Soldier soldier = new Soldier(creatureId);
            creatureId++;
            soldier.Init(dataSets);
            soldier.teamID = team.teamID;
            soldier.mode = team.mode;
            string[] datas = key.Split('_');
            soldier.eulerAngles = CommonTool.Vec3Parse(datas[1]);
            Vector3 spawnPoint = CommonTool.Vec3Parse(datas[0]);
            soldier.position = spawnPoint;
            // Plants, guards and patrols share the same spawn steps and differ only in the aspect
            // attached. Here the spawn point becomes the plant's anchor, as it becomes the guard's
            // guardPoint below.
            Plant plant = soldier.AddAspect<Plant>();
            plant.plantPoint = spawnPoint;
            team.units.Add(soldier);
        }
    }
    void InitGuards(Team team, DataSystem dataSystem)
    {
        object guards = null;
        mapPosData.TryGetValue("guards", out guards);
        if (guards == null)
        {
            return;
        }
        Dictionary<string, object> guardsDic = guards as Dictionary<string, object>;
        Dictionary<string, object>.KeyCollection guardsKeys = guardsDic.Keys;
        foreach (string key in guardsKeys)
        {
            string value = guardsDic[key] as string;
            string[] dataSets = value.Split('_');
            Soldier soldier = new Soldier(creatureId);
            soldier.Init(dataSets);
            soldier.teamID = team.teamID;
            creatureId++;
            soldier.mode = team.mode;
            string[] datas = key.Split('_');
            soldier.eulerAngles = CommonTool.Vec3Parse(datas[1]);
            Vector3 spawnPoint = CommonTool.Vec3Parse(datas[0]);
            soldier.position = spawnPoint;
            Guard guard = soldier.AddAspect<Guard>();
            guard.guardPoint = spawnPoint;
            team.units.Add(soldier);
        }
    }
    void InitPatrols(Team team, DataSystem dataSystem)
    {
        object patrols = null;
        mapPosData.TryGetValue("patrols", out patrols);
        if (patrols == null)
        {
            return;
        }
        Dictionary<string, object> patrolsDic = patrols as Dictionary<string, object>;
        // The section holds pairs of entries, "patrolPoints (n)" and "patrol (n)", so Count / 2
        // groups are read with n starting at 0. For 6 entries that gives groups 0, 1 and 2.
        for (int counter = 0; counter < patrolsDic.Count / 2; counter++)
        {
            Dictionary<string, object> patrolPointsDic = patrolsDic["patrolPoints (" + counter + ")"] as Dictionary<string, object>;
            Dictionary<string, object>.KeyCollection patrolKeys = patrolPointsDic.Keys;
            // Only the position half of each waypoint key is used, and every soldier of the group
            // is given this same array.
            Vector3[] patrolPoints = new Vector3[patrolPointsDic.Count];
            int index = 0;
            foreach (string key in patrolKeys)
            {
                string[] dataSets1 = key.Split('_');
                Vector3 tempPoint = CommonTool.Vec3Parse(dataSets1[0]);
                patrolPoints[index] = tempPoint;
                index++;
            }
            Dictionary<string, object> patrolDic = patrolsDic["patrol (" + counter + ")"] as Dictionary<string, object>;
            patrolKeys = patrolDic.Keys;
            foreach (string key in patrolKeys)
            {
                string value = patrolDic[key] as string;
                string[] dataSets = value.Split('_');
                Soldier soldier = new Soldier(creatureId);
                soldier.Init(dataSets);
                creatureId++;
                soldier.teamID = team.teamID;
                soldier.mode = team.mode;
                string[] datas = key.Split('_');
                soldier.eulerAngles = CommonTool.Vec3Parse(datas[1]);
                Vector3 spawnPoint = CommonTool.Vec3Parse(datas[0]);
                soldier.position = spawnPoint;
                team.units.Add(soldier);

                Patrol patrol = soldier.AddAspect<Patrol>();
                patrol.patrolPoints = patrolPoints;
                // Integer division picks which groups loop. With 6 entries, 6 / 4 is 1, so groups
                // 0 and 1 loop and group 2 does not.
                if (counter <= patrolsDic.Count / 4)
                {
                    patrol.isLoop = true;
                }
            }
        }
    }
	//呼叫机器人去巡逻
	public void CallMachinePatrols(Vector3 checkPos)
	{
		// Once machine patrols exist, later calls only redirect them to the new position through
		// their MonsterView coroutine. The first call spawns them instead.
		if (machinePatrolsList.Count > 0)
		{
			foreach (  Unit temUnit in machinePatrolsList) {
				MonsterView view = temUnit.UnitView as MonsterView;
				StartCoroutine(view.SetNoisePosDirectly(checkPos));
			}
		}
		else
		{//生成呼叫机器人巡逻单位
			GenerateMachinePatrols(checkPos);
		}
	}
    //生成呼叫机器人巡逻单位
	public void GenerateMachinePatrols(Vector3 checkPos)
	{
		object patrols = null;
		mapPosData.TryGetValue("machinePatrols", out patrols);
		if (patrols == null)
		{
			return;
		}
		// Spawned units join the second team in the battle's list and share the id counter with
		// the initial spawns.
		List<Team> teams = Container.GetBattle().teams;
		Team team = teams[1];
		// Waypoints are the machines' positions with height set to zero, so this also needs a
		// machines section: the indexer throws KeyNotFoundException when it is absent.
		Dictionary<string, object> machines = mapPosData["machines"] as Dictionary<string, object>;
		Dictionary<string, object>.KeyCollection machinesKeys = machines.Keys;
		Vector3[] patrolPoints = new Vector3[machines.Count];
		int index = 0;
		foreach (string key in machinesKeys)
		{
			string[] dataSets1 = key.Split('_');
			Vector3 tempPoint = CommonTool.Vec3Parse(dataSets1[0]);
			tempPoint.y = 0f;
			patrolPoints[index] = tempPoint;
			index++;
		}

		Dictionary<string, object> machinePatrols = patrols as Dictionary<string, object>;
		machinesKeys = machinePatrols.Keys;
		foreach (string key in machinesKeys)
		{
			string value = machinePatrols[key] as string;
			string[] dataSets = value.Split('_');
			Soldier soldier = new Soldier(creatureId);
			soldier.Init(dataSets);
			soldier.teamID = team.teamID;
			creatureId++;
			soldier.mode = team.mode;
			string[] datas = key.Split('_');
			soldier.eulerAngles = CommonTool.Vec3Parse(datas[1]);
			Vector3 spawnPoint = CommonTool.Vec3Parse(datas[0]);
			soldier.position = spawnPoint;
			Patrol patrol = soldier.AddAspect<Patrol>();
			patrol.patrolPoints = patrolPoints;
			team.units.Add(soldier);
			
			machinePatrolsList.Add(soldier);//先把呼出的机器人加起来
		}
		BattleGroundView.Instance.CallMachinePatrols(machinePatrolsList, checkPos);
		
	}
	
	//销毁了机器人时，去掉它在列表里面
	public void TryRemoveMachinePatrol( Unit unit ){
		// Called when a machine patrol is destroyed. Once the list is empty, the next
		// CallMachinePatrols spawns a fresh set.
		if (machinePatrolsList.Contains(unit))
		{
			machinePatrolsList.Remove(unit);
		}
	}
    void InitEnemies(Team team, DataSystem dataSystem)
    {
        // Computer teams receive plants, then guards, then patrols, so their ids follow that
        // order.
        InitPlants(team, dataSystem);
        InitGuards(team, dataSystem);
        InitPatrols(team, dataSystem);

    }
    #endregion

    void StartBattle()
    {
        mapPosData = GetMapPosCfg();
        DataSystem dataSystem = Container.GetAspect<DataSystem>();
        Battle battle = Container.GetBattle();
        foreach (Team team in battle.teams)
        {
            // A team whose mode is none of the three gets no units. Alarms are placed once after
            // all teams, whatever the modes.
            if (team.mode == ControlModes.Human)
            {
                InitHeros(team, dataSystem);
            }
            else if (team.mode == ControlModes.Machine)
            {
                InitMachine(team, dataSystem);
            }
            else if (team.mode == ControlModes.Computer)
            {
                InitEnemies(team, dataSystem);
            }
        }

        InitAlertor();
    }
}

public static class BattleManagerExtensions
{
    public static void Perform(this BattleManager battleManager, GameAction action)
    {
        battleManager.Container.GetAspect<ActionSystem>().Perform(action);
    }

    public static List<UnitView> GetAllUnitView(this BattleManager battleManager)
    {
        // Requires a BattleGroundView on the same GameObject as the manager.
        BattleGroundView view = battleManager.GetComponent<BattleGroundView>();
        return view.GetAllUnitViews();
    }
}
