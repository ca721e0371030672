/*
 * Once a parabolic flight reports its landing, the bomb checks every 0.1 seconds for monsters
 * inside its blast radius. On the first check that finds any, it damages each of them, spawns a
 * blast effect and a sound, and removes itself. Init must run first, because it reads the radius
 * and damage and subscribes OnLand to the landing notification; OnDestroy drops that subscription.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SyleRel.Notifications;
using PRIRORIO.Battle;
using CoreSystem;
class Bomb : MonoBehaviour
{
	protected float damage;
	protected float effectR;	//爆炸范围半径
	protected float sqrEffectR;	//爆炸范围半径平方
	protected int teamId;
	protected UnitView target;
	protected string effectPath;
	protected bool isLanded = false;

	public virtual void Init(IRelease data)
	{
		this.damage = data.Values[0];
		this.effectR = MixControl.GetMix(data.EffectR);
		// Squared so that CheckExplode can compare against sqrMagnitude without a square root; a
		// radius of 3 gives 9.
		this.sqrEffectR = effectR * effectR;
		effectPath = data.EffectPath;

		this.AddObserver(OnLand, "OnParabolaFlyEnd", this.gameObject);
	}

	protected virtual void OnDestroy()
	{
		this.StopCoroutine(Refresh());
		this.RemoveObserver(OnLand, "OnParabolaFlyEnd", this.gameObject);
	}

	protected virtual void OnLand(object send, object msg)
	{
		isLanded = true;

		var tranEft = this.transform.Find("e_huo");
		if(null != tranEft)
		{
			tranEft.gameObject.SetActive(true);
		}

		StartCoroutine(Refresh());
	}

	protected virtual IEnumerator Refresh()
	{
		CheckExplode();

		yield return new WaitForSeconds(0.1f);
		// Each pass starts a fresh coroutine instead of looping, so the checks keep going until
		// the object is destroyed.
		StartCoroutine(Refresh());
	}

	/// <summary>
	/// Checks the explode.检查是否爆炸
	/// </summary>
	protected virtual void CheckExplode()
	{
		bool isExplode = false;
		for(int i = MonsterView.monsterViews.Count - 1; i >= 0; i--)
		{
			var monster = MonsterView.monsterViews[i];
			float sqrDis = (monster.transform.position - this.transform.position).sqrMagnitude;
			if(sqrDis <= sqrEffectR)
			{
				isExplode = true;
				BattleManager.Instance.Perform(new DamageAction(monster.Unit, monster.Unit, (int)MixControl.GetMix(damage)));
			}
		}

		if(isExplode)
		{
			var effect = Instantiate(Resources.Load(effectPath)) as GameObject;
			// The effect takes the bomb's x and z but a fixed height of 0.4.
			var effPos = new Vector3(this.transform.position.x, 0.4f, this.transform.position.z);
			effect.transform.position =  effPos;
			//声音
			BattleGroundView.soundMgr.PlayClipAtPoint("Sounds/s_bomb", this.transform.position);
			Destroy(effect, 2f);
			DestroyImmediate(this.gameObject);
		}
	}
}
