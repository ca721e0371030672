/*
 * Binds a battle Unit to its scene object. Init wires anchor transforms, a life bar, a weapon
 * model, a NavMeshAgent and notification observers, then stores itself on the unit so actions can
 * reach the view. Battle notifications then drive the animator: movement speed sets run state and
 * blend, attack validation aims and triggers the shoot animation, and death disables physics and
 * agents. DoAttack or Temp_OnPerformAttack fires the shot itself, spawning a bullet, spending
 * ammunition and flashing the muzzle. Observers added in Init are removed on death or, for a
 * living unit, on destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PRIRORIO.Battle;
using SyleRel.Notifications;
using SyleRel.Extensions;



public class UnitView : MonoBehaviour
{
    /// <summary>
    /// Set in Start; subclasses that override Start must call base for this to become true.
    /// </summary>
    public bool isPrepared;
    protected Unit _unit;
    protected Transform unitSelectedEft;
    protected int moveStatus;
    protected Transform firePoint;
    protected GameObject eftFireGobj;
    protected float dieAnimTime = 5f;
    /// <summary>
    /// Default only. Init replaces it with the unit's WeaponPath, which also prefixes the sound and
    /// bullet resource keys.
    /// </summary>
    protected string weaponPath = "ObjPacks/Weapons/Weapon2/o_w_weapon2";
    public Unit Unit
    {
        get
        {
            return _unit;
        }
    }
    private LifeBarView m_LifeBarView;
    public LifeBarView LifeBarView
    {
        get
        {
            return m_LifeBarView;
        }
    }

    public SkillTarAlliance skillTarType;


    protected Animator m_animator;

    public AudioSource audioSource;

    public Transform topPointWorld;

    public Transform bottomPointWorld;
    public Transform hitPoint;
    public Transform weaponNode;
    protected Sector sector;
    protected UnityEngine.AI.NavMeshAgent _navAgent;
    Transform weaponTrans;
    public Transform meshSectorTrans;

     

    /// <summary>
    /// Screen size captured once in Awake and used by IsVisible.
    /// </summary>
    Rect screenRect;
    float maxSpeed = 8f;

    void Awake()
    {
        screenRect = new Rect(0, 0, Screen.width, Screen.height);
    }

    public virtual void Init(Unit unit)
    {
        _unit = unit;
        // Stored squared: a msp of 4 gives 16, so a reported speed of 4 sets the Blend parameter
        // to 0.25.
        maxSpeed = unit.msp * unit.msp;
        gameObject.layer = UnitHelper.GetTeamLayer(unit.teamID).ToInt();

        m_animator = GetComponent<Animator>();

        audioSource = transform.GetOrAddComponent<AudioSource>();
        audioSource.spatialBlend = 1;
        audioSource.pitch = 1.2f;


        // The model's first child must hold the bottomPointWorld, topPointWorld and midPointWorld
        // anchors; unitSelected and MeshSector sit under bottomPointWorld.
        Transform unitTrans = transform.GetChild(0);
        bottomPointWorld = unitTrans.Find("bottomPointWorld");
        topPointWorld = unitTrans.Find("topPointWorld");
        hitPoint = unitTrans.Find("midPointWorld");
        unitSelectedEft = bottomPointWorld.Find("unitSelected");
        meshSectorTrans = bottomPointWorld.Find("MeshSector");
        weaponNode = unitTrans.Find(unit.WeaponPoint);

        gameObject.AddComponent<UnitActionTrigger>();
        gameObject.AddComponent<UnitClicker>();
        _navAgent = transform.GetOrAddComponent<UnityEngine.AI.NavMeshAgent>();

        if (unit is IEyeable)
            transform.GetOrAddComponent<UnitEyeExer>();
        if (unit is IHearable)
            transform.GetOrAddComponent<UnitHearExer>();

        if (unit != null)
        {
            GameObject blood = Instantiate(Resources.Load("Battle/Hud/LifeBar")) as GameObject;
            // The life bar follows the top anchor, reset to unit scale at the anchor's origin.
            blood.transform.SetParent(topPointWorld);
            blood.transform.localScale = Vector3.one;
            blood.transform.localPosition = Vector3.zero;
            m_LifeBarView = blood.GetComponent<LifeBarView>();
            m_LifeBarView.SetUp(this);
        }

        weaponPath = unit.WeaponPath;
        GameObject weaponObject = Instantiate(Resources.Load(weaponPath), weaponNode) as GameObject;
        weaponTrans = weaponObject.transform;
        // The weapon prefab's first child is the fire point, and its first child is the muzzle
        // flash object.
        firePoint = weaponTrans.GetChild(0);
        eftFireGobj = firePoint.GetChild(0).gameObject;

        AddObservers();

        // Back-link used by attack handlers, which reach a target's view through
        // action.target.UnitView.
        Unit.UnitView = this;
    }

    void AddObservers()
    {
        this.AddObserver(OnPerformDeath, ActionHelper.PerformNotification<DeathAction>());
        this.AddObserver(OnPerformMoveStart, ActionHelper.PerformNotification<MoveStartAction>());
        this.AddObserver(OnPerformLookDirection, ActionHelper.PerformNotification<LookDirectionAction>());
        this.AddObserver(OnValidateAttack, ActionHelper.ValidateNotification<AttackAction>());
        this.AddObserver(OnUnitClick, "OnUnitClick");
        this.AddObserver(OnMoveStatusChange, "UnitMoveStatusChange" , gameObject);
        this.AddObserver(OnRealMoveChange, "UnitRealMove", gameObject);
    }
    /// <summary>
    /// Must mirror AddObservers; any handler added there but left out here keeps receiving
    /// notifications after death.
    /// </summary>
    protected virtual void RemoveObservers()
    {
        this.RemoveObserver(OnPerformDeath, ActionHelper.PerformNotification<DeathAction>());
        this.RemoveObserver(OnPerformMoveStart, ActionHelper.PerformNotification<MoveStartAction>());
        this.RemoveObserver(OnPerformLookDirection, ActionHelper.PerformNotification<LookDirectionAction>());
        this.RemoveObserver(OnValidateAttack, ActionHelper.ValidateNotification<AttackAction>());
        this.RemoveObserver(OnUnitClick, "OnUnitClick");
        this.RemoveObserver(OnMoveStatusChange,"UnitMoveStatusChange");
        this.RemoveObserver(OnRealMoveChange, "UnitRealMove");
    }

    protected void OnMoveStatusChange(object sender, object args)
    {
        // The argument is parsed from its text form, so any value whose ToString gives an integer
        // works.
        moveStatus = int.Parse(args.ToString());
    }

    protected virtual void OnRealMoveChange(object sender, object args)
    {
        // The argument must be a boxed float; unboxing any other numeric type throws.
        float msp = (float)args;
        if (msp > 0)
        {
            m_animator.SetBool("IsRunning", true);
            m_animator.SetFloat("Blend", msp / maxSpeed);
         
        }
        else
        {
            // A zero or negative speed stops the running state and the audio source.
            m_animator.SetBool("IsRunning", false);
            audioSource.Stop();
             
        }
    }
    protected virtual void Start()
    {
        isPrepared = true;
    }
    public bool IsVisible()
    {
        // Only the x and y of the screen point are tested against the rect captured in Awake.
        if (screenRect.Contains(Camera.main.WorldToScreenPoint(transform.position)))
        {
            return true;
        }
        return false;
    }
    protected virtual void OnPerformMoveStart(object sender, object msg)
    {
    }
    protected void OnPerformLookDirection(object sender, object msg)
    {
        LookDirectionAction action = msg as LookDirectionAction;
        if (action.source == this)
        {
            m_animator.SetBool("IsWalk", action.isRun);
        }
    }
    #region 射击相关
    protected virtual void OnShoot()
    {
        BattleGroundView.soundMgr.Play3DSoundOneShot(weaponPath + "_shoot", audioSource);
        GameObject bullet = Instantiate(Resources.Load(weaponPath + "_bullet")) as GameObject;
        bullet.transform.position = firePoint.position;
        BulletView bulletView = bullet.transform.GetOrAddComponent<BulletView>();
        bulletView.Setup(targetView, 16, this);
        // Each shot spends one bullet; reaching zero triggers the Fill animation below.
        _unit.LeftBullet--;
        // Alternates the flash between full and half scale so consecutive shots look different;
        // OnFire hides it 0.1 seconds later.
        if (eftFireGobj.transform.localScale == Vector3.one)
        {
            eftFireGobj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }
        else
        {
            eftFireGobj.transform.localScale = Vector3.one;
        }
        eftFireGobj.SetActive(true);
        StartCoroutine(OnFire());
        if (_unit.LeftBullet <= 0)
        {
            m_animator.SetTrigger("Fill");
        }
    }
    protected UnitView targetView;
    //验证攻击
    protected virtual void OnValidateAttack(object sender, object args)
    {
        // The action is passed as the sender, not the argument. Only the attacker's own view
        // reacts, and targets without a view are skipped.
        AttackAction action = sender as AttackAction;
        if (action.source != Unit)
            return;
        UnitView unitView = action.target.UnitView;
        if (null == unitView)
            return;
        // Stored so DoAttack and OnShoot aim and fire at this view.
        targetView = unitView;
        transform.LookAt(unitView.transform);
        weaponTrans.LookAt(targetView.hitPoint);
        m_animator.SetTrigger("Shoot");
    }
    /// <summary>
    /// 单位被点击
    /// </summary>
    protected virtual void OnUnitClick(object sender, object args)
    {
        // Every listening view runs this and hides its own selection marker, so afterwards only
        // the clicked view's marker is shown.
        UnitView unitview = sender as UnitView;
        unitSelectedEft.gameObject.SetActive(false);
        unitview.unitSelectedEft.gameObject.SetActive(true);
    }
    /// <summary>
    /// 开枪前调整枪头朝向
    /// </summary>
    private IEnumerator RotateWeapon(Transform hitPoint)
    {
        yield return new WaitForSeconds(0.5f);
        if (Unit is IMovable && ((IMovable)Unit).IsMoving)
        {
            Debug.Log(string.Format("<color=yellow>RotateWeapon:{0}</color>", weaponTrans.eulerAngles));
            weaponTrans.LookAt(hitPoint);
        }
    }
    protected IEnumerator OnFire()
    {
        yield return new WaitForSeconds(0.1f);
        eftFireGobj.SetActive(false);
    }
    #endregion

    public virtual void OnPause(bool isPause)
    {
        m_animator.enabled = !isPause;
        audioSource.enabled = !isPause;
        // Requires a UnitAgent component on this object.
        transform.GetComponent<UnitAgent>().enabled = !isPause;
        _navAgent.enabled = !isPause;
    }

    protected virtual void OnDestroy()
    {
        // A dead unit has already removed its observers in OnPerformDeath.
        if (!Unit.IsDead)
        {
            RemoveObservers();
        }
    }

    protected virtual void OnPerformDeath(object sender, object msg)
    {
        // No target check here; subclasses filter the DeathAction to their own unit before calling
        // this.
        unitSelectedEft.gameObject.SetActive(false);
        RemoveObservers();
        transform.GetComponent<Collider>().enabled = false;
        transform.GetComponent<UnitAgent>().enabled = false;
        _navAgent.enabled = false;
        m_animator.SetTrigger("Die");
        m_LifeBarView.gameObject.SetActive(false);
        audioSource.Stop();
        BattleManager.Instance.GetAllUnitView().Remove(this);
    }

    protected bool FillCompleted()
    {
        // Tells the unit its reload has finished; returns true in every case.
        Unit.FillBulletCompleted();
        return true;
    }

    public void DoAnimationEvent(int arg, string str)
    { }

    public void PlayWeaponAudio(string arg)
    {
        // The clip key is the weapon path plus the given suffix, as with the "_shoot" sound.
        BattleGroundView.soundMgr.Play3DSoundOneShot(weaponPath + arg, audioSource);
    }

    void DoAttack()
    {
        // Nothing fires until an attack validation has stored a target. The weapon is re-aimed
        // first because the target may have moved.
        if (targetView != null)
        {
            weaponTrans.LookAt(targetView.hitPoint);
            OnShoot();
        }

    }
    /// <summary>
    /// Performs the whole shot inline, as OnShoot does. It then steps the bullet's Shoot enumerator
    /// one frame at a time, so this coroutine ends only when the bullet's movement does.
    /// </summary>
    protected IEnumerator Temp_OnPerformAttack(SyleRel.AspectContainer.IContainer game, GameAction gameAction)
    {
        AttackAction action = gameAction as AttackAction;
        if (action.source != _unit)
        {
            yield break;
        }
        UnitView target = action.target.UnitView;
        if (target != null)
        {
            targetView = target;
            m_animator.SetTrigger("Shoot");
            transform.LookAt(target.transform);
            BattleGroundView.soundMgr.Play3DSoundOneShot(weaponPath + "_shoot", audioSource);
            GameObject bullet = Instantiate(Resources.Load(weaponPath + "_bullet")) as GameObject;
            bullet.transform.position = firePoint.position;
            BulletView bulletView = bullet.transform.GetOrAddComponent<BulletView>();
            bulletView.Setup(target, 16, this);
            _unit.LeftBullet--;
            if (eftFireGobj.transform.localScale == Vector3.one)
            {
                eftFireGobj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            }
            else
            {
                eftFireGobj.transform.localScale = Vector3.one;
            }
            eftFireGobj.SetActive(true);
            StartCoroutine(OnFire());
            if (_unit.LeftBullet <= 0)
            {
                m_animator.SetTrigger("Fill");
            }
            var move = bulletView.Shoot();
            while (move.MoveNext())
            {
                yield return null;
            }
        }
        yield return null;
    }
}
