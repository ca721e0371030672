/*
 * Aspect that sets the IsQuiet flag on the current hero or on all heroes when two named
 * notifications arrive; each notification's message must be a boxed bool. Awake subscribes and
 * Destroy unsubscribes the same handler and name pairs, so both must be called for the observers
 * to go away. It also holds a handler that looks up goods release data and walks its parallel
 * Effects and Values lists.
 */
using PRIRORIO.Battle;
using SyleRel.AspectContainer;
using SyleRel.Notifications;
using UnityEngine;

internal class BuffSystem : Aspect, IObserve, IAwake, IDestroy
{
    public void Awake()
    {
        this.AddObserver(SetCurHeroQuietness, "SetCurHeroQuietness");
        this.AddObserver(SetAllHeroQuietness, "SetAllHeroQuietness");
    }

    public void Destroy()
    {
        this.RemoveObserver(SetCurHeroQuietness, "SetCurHeroQuietness");
        this.RemoveObserver(SetAllHeroQuietness, "SetAllHeroQuietness");
    }

    private void SetCurHeroQuietness(object sender, object msg)
    {
        var hero = BattleGroundView.Instance.curHeroView.Unit as Hero;
        // The message must be a boxed bool; any other type makes the unboxing cast throw.
        hero.IsQuiet = (bool) msg;
    }

    private void SetAllHeroQuietness(object sender, object msg)
    {
        foreach (var hero in HeroView.heroViews)
        {
            var h = hero.Unit as Hero;
            h.IsQuiet = (bool) msg;
        }
    }

    private void OnPlayerUseProp(object sender, object msg)
    {
        Debug.Log(string.Format("<color=yellow>OnPlayerUseProp:{0}</color>", msg));
        var releaseData = CoreSystem.PrirorioDic.GetInvariantData("goods", msg.ToString()) as CoreSystem.IRelease;

        // Effects and Values are read by the same index, so Values needs at least as many entries
        // as Effects.
        for (var i = 0; i < releaseData.Effects.Count; i++)
        {
            var str = releaseData.Effects[i];
            var val = releaseData.Values[i];

            switch (str)
            {
                //道具

                case BuffEffectEnum.AddAllHeroesHp:
                    break;
                case BuffEffectEnum.SpiderMine:
                    var curHeroView = BattleGroundView.Instance.curHeroView;
                    curHeroView.PrepareReleaseSkill(releaseData);
                    break;
                default:
                    break;
            }
        }
    }
}
