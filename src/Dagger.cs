/*
 * A thrown knife that, once Setup has been called, homes on its target's hit point each frame. On
 * reaching it, it applies every effect listed in the skill data and then destroys itself.
 * Instant-damage entries deal their matching value and spawn a hit effect, while continuous-damage
 * entries attach or reuse a Bleed component on the target. OnTriggerEnter and the Shoot coroutine
 * are separate paths that also set the arrival flag; Shoot flies straight along the launch
 * direction instead of homing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PRIRORIO.Battle;
using CoreSystem;
using SyleRel.Extensions;

public class Dagger : MonoBehaviour
{

    private UnitView _target;

    private UnitView _attacker;

    private float m_speed;//速度

    private bool m_isArrive;

    private Vector3 derection;

    private float bornTime = 0f;

    /// <summary>
    /// Update does nothing until Setup sets this, so an unconfigured dagger stays where it is.
    /// </summary>
    private bool isPrepared = false;

    private float damage;

    private IRelease _curSkillData;


    public AudioSource audioSource;

    public void Setup(UnitView target, float speed, UnitView attacker,IRelease skillData)
    {
        _curSkillData = skillData;
        _attacker = attacker;
        _target = target;
        m_speed = speed;
        transform.position = attacker.weaponNode.position;
        transform.LookAt(target.hitPoint);
        // This direction is fixed at launch. Only Shoot uses it; Update steers toward the live hit
        // point instead.
        derection = transform.forward;
        bornTime = Time.time;
        gameObject.SetActive(true);

        audioSource = transform.GetOrAddComponent<AudioSource>();
        BattleGroundView.soundMgr.Play3DSoundOneShot("Sounds/KnifeFlying", audioSource);
        isPrepared = true;
    }

    void OnTriggerEnter(Collider other)
    {
        UnitView target = other.GetComponent<UnitView>();
        // Damages any unit on the same layer as the target, not only the target, using the
        // attacker's AttackPoints read through ICombatable.
        if(target != null && _target.gameObject.layer == target.gameObject.layer)
        {
            m_isArrive = true;
            var canCombat = _attacker.Unit as ICombatable;
            BattleManager.Instance.Perform(new DamageAction(_attacker.Unit, target.Unit, canCombat.AttackPoints));
        }
    }

    private void Update()
    {
        if(!isPrepared)
        {
            return;
        }
        // The offset is measured before this frame's step, so the arrival test below uses the
        // distance left at the start of the frame.
        var distance = _target.hitPoint.position - this.transform.position;
        this.transform.position += distance.normalized * m_speed * GameTime.instance.deltaTime;
        // With speed 20 and deltaTime 0.05, one frame covers 1 unit, so a remaining distance of
        // 0.8 counts as arrived.
        if(distance.magnitude <= m_speed * GameTime.instance.deltaTime)//小于一帧的速度
        {
            
            var effList = _curSkillData.Effects;
            // Effects, Values and AdditionalValues are read at the same index, so the three lists
            // have to line up.
            for(int i = 0; i < effList.Count; i++)
            {
                //立即伤害
                if(BuffEffectEnum.InstantDamage == effList[i])
                {
                    BattleGroundView.soundMgr.Play3DSoundOneShot("Sounds/OnDaggerHit", audioSource);
                    BattleManager.Instance.Perform(new DamageAction(_attacker.Unit, _target.Unit, (int)MixControl.GetMix(_curSkillData.Values[i])));

                    var go = Instantiate(Resources.Load(_curSkillData.EffectPath) as GameObject, _target.hitPoint) as GameObject;
                    var effTran = go.transform;
                    effTran.localPosition = Vector3.zero;
                    Destroy(effTran.gameObject, 2.0f);
                }
                //持续伤害
                else if(BuffEffectEnum.ContinuousDamage == effList[i])
                {
                    //给目标添加debuff，持续减血
                    var bleed = _target.transform.GetOrAddComponent<Buffs.Bleed>();
                    bleed.Init(_curSkillData.Values[i], _curSkillData.AdditionalValues[i], _target);
                }
            }

			Destroy(gameObject);
        }
    }

    public IEnumerator Shoot()
    {
        while (!m_isArrive)
        {
            if (_target != null)
            {
                if (!m_isArrive)
                {
                    transform.position += derection * m_speed * GameTime.instance.deltaTime;
                    // Stops the flight after one second, wherever the dagger is.
                    if (Time.time - bornTime > 1f)
                    {
                        m_isArrive = true;
                    }
                }
            }
            else
            {
                m_isArrive = true;
            }
            yield return false;
        }
        if (m_isArrive)
        {
            Destroy(gameObject);
            yield return true;
        }
    }
}
