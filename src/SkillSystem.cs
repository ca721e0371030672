/*
 * Aspect that looks up a used good or skill ID in the goods or skill table and acts on the release
 * data it finds. Data whose UseR is positive is handed to the current hero view to prepare the
 * release. Otherwise Skill6 is used instantly, Agentia1 heals all heroes, and Lua is told the
 * skill was released.
 */
using PRIRORIO.Battle;
using SyleRel.AspectContainer;
using SyleRel.Notifications;
using UnityEngine;


internal class SkillSystem : Aspect, IObserve, IAwake, IDestroy
{
    public SkillSystem()
    {
    }

    public void Awake()
    {
        this.AddObserver(OnPlayerUseGoods, "OnPlayerUseProp");
        this.AddObserver(OnPlayerUseSkill, "OnPlayerUseSkill");
    }

    public void Destroy()
    {
        this.RemoveObserver(OnPlayerUseGoods, "OnPlayerUseProp");
        this.RemoveObserver(OnPlayerUseSkill, "OnPlayerUseSkill");
    }

    private void OnPlayerUseGoods(object sender, object msg)
    {
        var releaseData = CoreSystem.PrirorioDic.GetInvariantData("goods", msg.ToString()) as CoreSystem.IRelease;
        DealSkill(releaseData);
    }

    private void OnPlayerUseSkill(object sender, object msg)
    {
        var releaseData = CoreSystem.PrirorioDic.GetInvariantData("skill", msg.ToString()) as CoreSystem.IRelease;
        DealSkill(releaseData);
    }

    private void DealSkill(CoreSystem.IRelease _releaseData)
    {
        if (_releaseData.UseR.GetMix() > 0)
        {
            BattleGroundView.Instance.curHeroView.PrepareReleaseSkill(_releaseData);
        }
        else
        {
            if (_releaseData.Name == SkillNameEnum.Skill6) //消除方向盘
                BattleGroundView.Instance.curHeroView.UseInstantSkill(_releaseData);
            else if (_releaseData.Name == SkillNameEnum.Agentia1) //添加血量
                AddAllHeroesHp(_releaseData.Values[0]);

            // Only instant releases notify Lua here; prepared ones skip this message.
            ForLuaHelper.SendMsgToLua("ReleasedSkill", _releaseData.Name);
        }
    }

    public bool AddAllHeroesHp(float value)
    {
        // The GetMix result is truncated to int, e.g. 30.7 becomes 30, so each hero gets a
        // DamageAction on itself of -30, which DamageSystem turns into 30 hp gained.
        var v = (int) value.GetMix();
        foreach (var hero in HeroView.heroViews)
        {
            var effect = Object.Instantiate(Resources.Load("Effects/e_add-crosses"), hero.transform) as GameObject;
            effect.transform.localPosition = Vector3.zero;
            // The spawned effect is removed after 2 seconds.
            Object.Destroy(effect, 2);
            BattleManager.Instance.Perform(new DamageAction(hero.Unit, hero.Unit, -v));
        }

        return true;
    }
}
