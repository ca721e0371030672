/*
 * A deployable flamer that carries its own 60-hp Unit. Init reads damage, range, width and
 * lifetime and subscribes OnLand, and it kills the previously created flamer through a static
 * reference, so only the newest one stays active. After landing it waits two seconds, then runs a
 * 0.1-second tick that picks or keeps a target, burns it and nearby monsters, and counts down its
 * lifetime. It dies when the lifetime or its hp runs out, which stops its effects and destroys it
 * three seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PRIRORIO.Battle;
using CoreSystem;
using ixteria;
using SyleRel.Extensions;
using SyleRel.Notifications;

class Flamethrower : UnitView
{
	private ProgressBar hpBar;
	private ProgressBar leftTimeBar;
	protected int id;
	protected int teamId;
	protected float damage;
	protected float effectLength;  //横纵向伤害距离
	protected float effectWidth;   //横截面长度
	protected float sqrEffectLength;
	protected UnitView target;
	protected bool isLanded = false;
	private Transform headTrans;
	private GameObject eftFlameObj;
	private float tarDis;//target距离
	private float leftTime = 10;//持续时间

	public int Id
	{
		get
		{
			return id;
		}
	}

    public virtual void Init(IRelease data)
    {
		hpBar = transform.Find("hpBar").GetComponent<ProgressBar>();
		leftTimeBar = transform.FindChildByName("leftTimeBar").GetComponent<ProgressBar>();
		_unit = new Unit();
		_unit.IsDead = false;
		_unit.MaxHp = 60;
		_unit.CurHp = 60;
		_unit.UnitView = this;

		// Lifetime in seconds. Each Refresh tick subtracts 0.1, so a value of 10 lasts about 100
		// ticks.
		leftTime = MixControl.GetMix(data.AdditionalValues[0]);


		hpBar.SetMaxValue(_unit.CurHp);
		hpBar.SetValue(_unit.CurHp);
		leftTimeBar.SetMaxValue(leftTime);
		leftTimeBar.SetValue(leftTime);


		hitPoint = transform.Find("midPointWorld");
		// Kills the flamer that was set up last before taking its place.
		if (null != lastFlamethrower)
		{
			lastFlamethrower.OnDie();
		}
		lastFlamethrower = this;
        this.m_animator = transform.GetComponent<Animator>();
        this.damage = data.Values[0];
		this.effectLength = MixControl.GetMix( data.EffectR);
		this.sqrEffectLength = effectLength * effectLength;
		this.effectWidth = MixControl.GetMix(data.WarnR);
		headTrans = transform.Find("Dummy001");
		eftFlameObj = headTrans.Find("e_flames").gameObject;

        this.AddObserver(OnLand, "OnParabolaFlyEnd", this.gameObject);

		audioSource = transform.GetOrAddComponent<AudioSource>();
		audioSource.spatialBlend = 1.0f;
		audioSource.pitch = 1.2f;
    }

	private void OnDie()
	{
		_unit.IsDead = true;
		StopAllCoroutines();
		eftFlameObj.SetActive(false);
		audioSource.Stop();
		target = null;
		m_animator.SetTrigger("Die");
		Destroy(gameObject, 3f);
	}

    protected override void OnDestroy()
    {
		StopAllCoroutines();
        this.RemoveObserver(OnLand, "OnParabolaFlyEnd", this.gameObject);
    }

    protected virtual void OnLand(object send, object msg)
    {
		isLanded = true;
		// The slot component and the collider are only set up once the flamer has landed.
		gameObject.AddComponent<UnitSlot>();
		transform.GetComponent<Collider>().enabled = true;
        m_animator.SetTrigger("init");
		BattleGroundView.soundMgr.Play3DSoundOneShot("Sounds/s_flamer_init", audioSource);
		StartCoroutine(StartWork());
    }

	private IEnumerator StartWork()
	{
		yield return new WaitForSeconds(2f);

		var obj = transform.Find("e_huo");
		if(null != obj)
		{
			obj.gameObject.SetActive(true);
		}

		StartCoroutine(Refresh());
	}

	protected virtual IEnumerator Refresh()
	{
		Look();
		if(null != target)
		{
			DoDamage();
		}

		yield return new WaitForSeconds(0.1f);
		// The decrement comes after the wait, so the last tick before death still deals damage.
		leftTime -= 0.1f;
		leftTimeBar.SetValue(leftTime);
		hpBar.SetValue(_unit.CurHp);
		// The loop ends through OnDie when either the lifetime or the hp reaches zero; otherwise a
		// fresh coroutine continues it.
		if(leftTime <= 0 || _unit.CurHp <= 0)
		{
			OnDie();
			yield break;
		}
		StartCoroutine(Refresh());
	}

    protected virtual UnitView Look()
    {
		//检测长方体
		var pos0 = new Vector3(headTrans.position.x - effectWidth/2, headTrans.position.y, headTrans.position.z);
		var pos1 = new Vector3(headTrans.position.x + effectWidth/2, headTrans.position.y, headTrans.position.z);
		//上一次target存活
		//target距离判断修改为火焰的长度
		if(null != target && !target.Unit.IsDead)
		{
			// The current target is kept while it is alive, within range of the flamer's own
			// position and not blocked by an obstacle between the head and its hit point. The scan
			// below runs only when any of these fails.
			tarDis = (target.transform.position - this.transform.position).sqrMagnitude;
			RaycastHit hit;
			if(tarDis <= sqrEffectLength)
			{
				if (!Physics.Linecast(headTrans.position, target.hitPoint.position, out hit, (int)Layers.Obstacle))
				{
					var pos = target.transform.position;
					headTrans.LookAt(new Vector3(pos.x, headTrans.position.y,pos.z));
					return target;
				}
			}
		}

		//寻找目标
		for(int i = MonsterView.monsterViews.Count - 1; i >= 0; i--)
		{
			// Scans from the end of the list and takes the first unblocked monster in range. It
			// then turns off the idle animation, shows the flame and starts the spray sounds.
			var monster = MonsterView.monsterViews[i];
			tarDis = (monster.transform.position - this.transform.position).sqrMagnitude;
			if(tarDis <= sqrEffectLength)
			{
				//射线检测有障碍物则不对target赋值
				RaycastHit hit;
				if (Physics.Linecast(headTrans.position, monster.hitPoint.position, out hit, (int)Layers.Obstacle))
				{
					continue;
				}

				this.m_animator.enabled = false;
				target = monster;
				eftFlameObj.SetActive(true);

				BattleGroundView.soundMgr.Play3DSoundOneShot("Sounds/s_flamer_spray_start", audioSource);
				BattleGroundView.soundMgr.Play3DSound("Sounds/s_flamer_spray", audioSource);

				var pos = target.transform.position;
				// Turns the head only around the vertical axis by keeping the head's own height.
				headTrans.LookAt(new Vector3(pos.x, headTrans.position.y,pos.z));
				BattleGroundView.soundMgr.Play3DSoundOneShot("Sounds/s_flamer_trigger", audioSource);
				return target;
			}
		}

		//没有寻找到目标
		this.m_animator.enabled = true;
		audioSource.Stop();
		eftFlameObj.SetActive(false);
		target = null;
		return null;
    }

  protected virtual void DoDamage()
    {
		if(_unit.IsDead)
		{
			return;
		}

		var pos0 = transform.position;
		//给攻击对象攻击
		BattleManager.Instance.Perform(new DamageAction(target.Unit, target.Unit, (int)MixControl.GetMix(damage)));

		//给其他在长方体范围里的怪减血
		for(int i = MonsterView.monsterViews.Count - 1; i >= 0; i--)
		{
			var monster = MonsterView.monsterViews[i];
			// Skipped so that the main target, already damaged above, is not hit twice in one
			// tick.
			if(monster == target)
				continue;
			// The side zone is an axis-aligned box around the flamer's position on the x-z plane
			// and does not rotate with the head. For example, a monster 2 units off in x and 1 in
			// z is hit when effectLength exceeds 2 and effectWidth exceeds 1.
			var pos1 = monster.transform.position;
			//去掉y
			if(Mathf.Abs(pos1.x - pos0.x) < effectLength && Mathf.Abs(pos1.z - pos0.z) < effectWidth)
			{
				RaycastHit hit;
				if (Physics.Linecast(headTrans.position, monster.hitPoint.position, out hit, (int)Layers.Obstacle))
				{
					continue;
				}
				BattleManager.Instance.Perform(new DamageAction(monster.Unit, monster.Unit, (int)MixControl.GetMix(damage)));
			}
		}
		BattleGroundView.soundMgr.Play3DSoundOneShot("Sounds/s_flamer_damage", audioSource);
    }

	private static Flamethrower lastFlamethrower = null;
}
