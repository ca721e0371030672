/*
 * Hero view that adds player-only behaviour to UnitView. Init registers the hero in the static
 * heroViews list, gives it a 1-based UI index and selects the first hero. It also builds a
 * destination marker that appears shortly after a move order. Skills go through a fixed flow:
 * PrepareReleaseSkill stores the data and shows the range circle, then a unit click or a ground
 * position picks the target. If the target is out of range the hero walks toward it, and Update
 * finishes the skill on arrival. EndReleaseSkill either teleports for skill3 or plays the throw
 * animation, and OnThrow spawns the projectile and attaches its behaviour by skill name.
 */
using UnityEngine;
using System.Collections;
using PRIRORIO.Battle;
using System.Collections.Generic;
using CoreSystem;
using System;
using Buffs;
using DG.Tweening;
using SyleRel.Notifications;
using SyleRel.Extensions;
using Hero = PRIRORIO.Battle.Hero;

    public class HeroView : UnitView
{
    GameObject guidepostObj;
    Transform guideTriangle;
    Transform guideTriangleModel;
    private UnitView skillTargetUnitView;
    private Vector3 skillPos;
    CoreSystem.IRelease _releaseData;
    /// <summary>
    /// Shared by all heroes; BattleGroundView clears it on Start, and death removes entries.
    /// </summary>
    public static List<HeroView> heroViews=new List<HeroView>();
    /// <summary>
    /// 1-based order of registration; it is not renumbered when another hero dies.
    /// </summary>
    public int heroUIIndex = 1;

    Coroutine co;
    public Hero Hero { get; set; }

    public override void Init(Unit unit)
    {
        base.Init(unit);
        Hero = unit as Hero;
        // Marks this view's life bar as a hero's, which stops it showing and stops its marker
        // logic.
        LifeBarView.IsHero = true;
        heroViews.Add(this);
        heroUIIndex = heroViews.Count;
        // Only the first hero registered is auto-selected, which moves the camera onto it.
        if (1==heroViews.Count)
        {
            this.PostNotification("OnUnitClick", this);
            this.PostNotification("PlayerSelected", this);
        }

        guidepostObj = Instantiate(Resources.Load(Hero.guidepostPath)) as GameObject;
        guideTriangle = guidepostObj.transform.Find("guideTriangle");
        guideTriangleModel = guidepostObj.transform.Find("guideTriangle/guideTriangleModel");
        // The marker's model bobs to local Z 0.7 over 0.4 seconds and back, looping forever.
        Tweener positionTweener = guideTriangleModel.DOLocalMoveZ(0.7f, 0.4f);
        // 设置完成的方式
        positionTweener.SetEase(Ease.InOutSine);
        // 设置循环的次数
        positionTweener.SetLoops(-1,LoopType.Yoyo);


        guidepostObj.SetActive(false);


        // Move and release-position messages are scoped to this hero's GameObject;
        // CancelReleaseSkill is global, so one cancel resets every hero. RemoveObservers mirrors
        // all three.
        this.AddObserver(OnHeroSetMoveDes, "UnitSetMoveDes", gameObject);
        this.AddObserver(ReleaseSkillWithoutTar, "OnGetReleasePos", gameObject);
        this.AddObserver(ResetSkillStatus, "CancelReleaseSkill");
    }
    protected override void Start()
    {

        // Set before base.Start so the base setup sees it.
        moveStatus = 1;
        transform.GetOrAddComponent<UnitAttackRangeExer>();
        transform.GetOrAddComponent<UnitSlot>();
        var agent=transform.GetOrAddComponent<HeroAgent>();
        agent.InitBT("HeroNewBT");
        base.Start();
    }

    protected void OnHeroSetMoveDes(object sender, object msg)
    {
        guidepostObj.SetActive(false);
        // Restarts the delayed display, so only the latest move order can show the marker.
        if (co != null)
        {
            StopCoroutine(co);
        }
        co =StartCoroutine(UpdateGuidePost());
    }

    protected override void OnRealMoveChange(object sender, object args)
    {
        // The speed arrives boxed as a float; a stop hides the marker.
        float realSpeed=(float)args;
        base.OnRealMoveChange(sender, realSpeed);
        if (realSpeed <= 0)
        {
        guidepostObj.SetActive(false);
        }
    }
    protected override void OnValidateAttack(object sender, object args)
    {
        AttackAction action = sender as AttackAction;
        // Attack notifications are shared, so only attacks by this hero hide its marker.
        if (action.source != Unit)
        {
            return;
        }
        guidepostObj.SetActive(false);
        base.OnValidateAttack(sender, args);
    }

    protected override void OnPerformDeath(object sender, object msg)
    {
        DeathAction action = msg as DeathAction;
        if (action.target != Unit)
        {
            return;
        }
        Destroy(guidepostObj);
        // Clears any pending skill so a dead hero cannot finish one.
        ResetSkillStatus(null, null);
        base.OnPerformDeath(sender, msg);

        ForLuaHelper.SendMsgToLua("OnHeroDie", heroUIIndex);
        heroViews.Remove(this);
        // Only a camera that was following this hero is moved; if no hero is left, Lua is told the
        // combat is over with false.
        if (heroViews.Count>0)
        {
            if (BattleGroundView.Instance.GetCameraFollow() == transform)
            {
                StartCoroutine(ResetCamerTarget());
            }
        }
        else
        {
            ForLuaHelper.SendMsgToLua("CombatOver", false);
        }

        TalkingDataAs.EventLabel("Hero_Die", heroUIIndex + transform.position.ToString());
    }
    IEnumerator ResetCamerTarget()
    {
        // Waits one second less than the death animation, then gives up if the player already
        // picked another hero.
        yield return new WaitForSeconds(dieAnimTime-1);
        if (BattleGroundView.Instance.GetCameraFollow() != transform)
        {
            yield break;
        }
        // Each remaining hero is selected in list order, so the camera ends on the last one.
        foreach (var heroView in heroViews)
        {
            heroView.PostNotification("PlayerSelected", heroView);
            heroView.PostNotification("OnUnitClick",heroView);
        }
    }

    

    bool isMoveCloseTargetForUseSkill;
    void Update()
    {

        // Set when a skill target was out of range; each frame checks whether the hero has come
        // close enough.
        if (isMoveCloseTargetForUseSkill)
        {
            Vector3 dis = new Vector3();
            if (skillTarType == SkillTarAlliance.Enemy)
            {
                dis = skillTargetUnitView.hitPoint.position - hitPoint.transform.position;
            }
            else if (SkillTarAlliance.Ground == skillTarType)
            {
                dis = skillPos - transform.position;
            }
            // Squared compare against the processed range: a range of 5 gives 25, so a distance of
            // 4 (16) ends the approach and releases the skill.
            if (dis.sqrMagnitude < MixControl.GetMix(_releaseData.UseR) * MixControl.GetMix(_releaseData.UseR))
            {
                EndReleaseSkill();
            }
            return;
        }
    }

    void LateUpdate()
    {
        if (null != guideTriangle)
        {
            // Points the marker's arrow back toward the hero.
            guideTriangle.LookAt(transform);
        }
    }
    //指引路线出现的时机
    IEnumerator UpdateGuidePost()
    {
        // The delay lets the navigation agent produce a velocity; the marker shows only if the
        // hero is still moving.
        yield return new WaitForSeconds(0.68f);
        if (_navAgent.desiredVelocity.sqrMagnitude > 0)
        {
            guidepostObj.transform.position = _navAgent.destination;
            guidepostObj.SetActive(true);
        }
    }


    /// <summary>
    /// 立即使用技能
    /// </summary>
    /// <param name="data"></param>
    public void UseInstantSkill(CoreSystem.IRelease data)
    {
        var speedAddComp = transform.GetOrAddComponent<AddSpeed>();
        // Uses the first entries of Values and AdditionalValues, so both must be non-empty.
        speedAddComp.Init(data.Values[0], data.AdditionalValues[0],this);
    }
    /// <summary>
    /// 准备释放技能
    /// </summary>
    /// <param name="data"></param>
    public void PrepareReleaseSkill(CoreSystem.IRelease data)
    {
        // Kept for the range checks, EndReleaseSkill and OnThrow; skillTarType then decides which
        // selection path accepts input.
        _releaseData = data;
        ShowCircle( data.UseR);
        skillTarType =(SkillTarAlliance) data.SkillTarAlliance;
        Unit.IsUsingSkill = true;
        Debug.Log($"<color=yellow>PrepareReleaseSkill:{skillTarType}</color>");
    }
    /// <summary>
    /// 显示技能范围
    /// </summary>
    /// <param name="R"></param>
    public void ShowCircle(float R)
    {
        R =MixControl.GetMix(R);
        Circle circle = meshSectorTrans.GetOrAddComponent<Circle>(); 
        // Draws a full 360-degree ring with outer radius R and inner radius R - 0.05 after
        // MixControl.GetMix.
        circle.Init(R, R - 0.05f, 360f);
    }
    protected override void OnUnitClick(object sender, object args)
    {
        base.OnUnitClick(sender, args);
        // Every click is also offered as a skill target; it is ignored unless an enemy-target
        // skill is pending.
        ReleaseSkillWithTar(sender as UnitView);
    }
    /// <summary>
    /// 释放技能/////////////需要指向目标
    /// </summary>
    public void ReleaseSkillWithTar(UnitView tar)
    {
        if (SkillTarAlliance.None == skillTarType)
        {
            return;
        }
        if (SkillTarAlliance.Enemy == skillTarType)
        {
            // Only units on the Team2 layer are accepted as enemy targets.
            if (tar.gameObject.layer != Layers.Team2.ToInt())
            {
                return;
            }
            skillTargetUnitView = tar;
            transform.LookAt(skillTargetUnitView.transform);
            if ((skillTargetUnitView.hitPoint.position - hitPoint.transform.position).sqrMagnitude > MixControl.GetMix(_releaseData.UseR) * MixControl.GetMix(_releaseData.UseR))
            {
                //靠近目标
                gameObject.PostNotification("UnitSetMoveDes", skillTargetUnitView.hitPoint.position);
                isMoveCloseTargetForUseSkill = true;
                return;
            }
            EndReleaseSkill();
        }

    }
    /// <summary>
    /// 释放技能/////////////不需要指向目标
    /// </summary>
    public void ReleaseSkillWithoutTar(object sender, object msg)
    {
        // Handles ground-target skills; the message carries the chosen Vector3.
        if (SkillTarAlliance.None == skillTarType || SkillTarAlliance.Enemy == skillTarType)
        {
            return;
        }
            skillPos = (Vector3)msg;
            transform.LookAt(skillPos);
            if ((skillPos - transform.position).sqrMagnitude > MixControl.GetMix(_releaseData.UseR) * MixControl.GetMix(_releaseData.UseR))
            {
                   gameObject.PostNotification("UnitSetMoveDes", skillPos);
                    isMoveCloseTargetForUseSkill = true;
                    return;
            }
            EndReleaseSkill();
    }
    public void ResetSkillStatus(object sender, object msg)
    {
        Unit.IsUsingSkill = false;
        skillTarType = SkillTarAlliance.None;
        isMoveCloseTargetForUseSkill = false;
        // Hides the range display; the approach flag and target type are cleared too, so Update
        // and both selection paths stop.
        meshSectorTrans.gameObject.SetActive(false);
    }
    /// <summary>
    /// 完成选择，结束释放技能
    /// </summary>
    public void EndReleaseSkill()
    {
        Debug.Log($"<color=yellow>EndReleaseSkill:{skillTarType}</color>");
        // Cleared first so further clicks or positions cannot trigger the skill again.
        skillTarType = SkillTarAlliance.None;
        ForLuaHelper.SendMsgToLua("ReleasedSkill", _releaseData.Name);
        isMoveCloseTargetForUseSkill = false;

        // skill3 teleports: it plays a one-second effect, retargets movement to skillPos, warps
        // the navigation agent and the transform there, then resets.
        if ("skill3" == _releaseData.Name)
        {
            Transform effObj = (Instantiate(Resources.Load(_releaseData.EffectPath)) as GameObject).transform;
            effObj.position = transform.position;
            effObj.rotation = transform.rotation;
            Destroy(effObj.gameObject,1f);
            gameObject.PostNotification("UnitSetMoveDes",skillPos);
            _navAgent.Warp(skillPos);
            transform.position = skillPos;
            ResetSkillStatus(null, null);
        }
        else
        {
            //播放动画
            m_animator.SetTrigger("throw");
            // Moving to its own position stops the hero while it throws; status is reset later in
            // OnThrow.
            gameObject.PostNotification("UnitSetMoveDes", transform.position);
        }

    }
    /// <summary>
    /// 投掷
    /// </summary>
    /// <returns></returns>
    protected bool OnThrow()
    {
        string skillName = _releaseData.Name;
    // The model spawns at the weapon node whatever the skill; names not handled below get no added
    // behaviour.
    var modelTrans = (Instantiate(Resources.Load(_releaseData.ModelPath)) as GameObject).transform;
        modelTrans.position = weaponNode.position;
    ResetSkillStatus(null, null);
        if ("prop1" == skillName|| "skill7" == skillName|| "skill11" == skillName)
        {
            if ("skill7" == skillName) {
                modelTrans.GetOrAddComponent<Bomb>().Init(_releaseData);
            }
            else if ("prop1"== skillName) {
            modelTrans.GetOrAddComponent<SpiderMine>().Init(_releaseData);
            }
            else if ("skill11" == skillName)
            {
                modelTrans.GetOrAddComponent<TimeBomb>().Init(_releaseData);
            }
        // Thrown items fly on a parabola built from skillPos and the weapon node position.
        ParabolaPathByTwoPoints par = modelTrans.GetOrAddComponent<ParabolaPathByTwoPoints>();    
    par.Init(skillPos, weaponNode.position);
        }
        else if ("skill1" == skillName) {
        var bulletDagger =modelTrans.GetOrAddComponent<Dagger>();

            // The dagger flies at speed 10 toward the unit picked in ReleaseSkillWithTar.
            bulletDagger.Setup(skillTargetUnitView, 10f,this,_releaseData);
        }
        else if ("skill9" == skillName) {
        var firethrower =modelTrans.GetOrAddComponent<Flamethrower>();
            firethrower.Init(_releaseData);
        ParabolaPathByTwoPoints par = modelTrans.GetOrAddComponent<ParabolaPathByTwoPoints>();    
    par.Init(skillPos, weaponNode.position);
        }
        return true;
    }



    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void RemoveObservers()
    {
        this.RemoveObserver(OnHeroSetMoveDes, "UnitSetMoveDes", gameObject);
        this.RemoveObserver(ReleaseSkillWithoutTar, "OnGetReleasePos", gameObject);
        this.RemoveObserver(ResetSkillStatus, "CancelReleaseSkill");
        base.RemoveObservers();
    }
}
