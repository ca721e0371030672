/*
 * Extension methods that mix and unmix ints, strings and floats inline, each forwarding to
 * FileControl, with GetMix calling GetUnMix. Two monster helpers scale stored stats by level.
 */
using UnityEngine;

public static class MixControl
{

    /// <summary>
    /// 获取混淆 整数
    /// </summary>
    public static int GetMix(this int val)
    {
        return CoreSystem.FileControl.GetUnMix(val);
    }

    /// <summary>
    /// 获取混淆 整数
    /// </summary>
    public static int GetMix(this string val)
    {
        return CoreSystem.FileControl.GetUnMix(val);
    }

    /// <summary>
    /// 获取混淆 小数
    /// </summary>
    public static float GetMix(this float val)
    {
        return CoreSystem.FileControl.GetUnMix(val);
    }


    /// <summary>
    /// 加入混淆 整数
    /// </summary>
    public static int SetMix(this int val)
    {

        return CoreSystem.FileControl.SetMix(val);

    }

    /// <summary>
    /// 加入混淆 整数
    /// </summary>
    public static int SetMix(this string val)
    {

        return CoreSystem.FileControl.SetMix(val);

    }

    /// <summary>
    /// 加入混淆 小数
    /// </summary>
    public static float SetMix(this float val)
    {

        return CoreSystem.FileControl.SetMix(val);

    }

    /// <summary>
    /// 怪物HPmix
    /// </summary>
    public static int GetMonsterHPMix(this int val, CoreSystem.MonsterData monster, int level)
    {
        int OriginalHP = val.GetMix();
        int HpUp = (monster.HpUp[CoreSystem.PrirorioDic.player.Difficulty - 1]).GetMix();


        // Both the base value and the per-level increase are unmixed, and the increase is picked
        // by difficulty, with Difficulty 1 using index 0. For example, base 100, increase 10 and
        // level 3 give 130. Difficulty must be at least 1.
        return OriginalHP + HpUp * level;
    }

    /// <summary>
    /// 怪物伤害Mix
    /// </summary>
    public static int GetMonsterDamageMix(this int val, CoreSystem.MonsterData monster, int level)
    {
        int originalDamage = val.GetMix();
        int damageUp = (monster.DamageUp[CoreSystem.PrirorioDic.player.Difficulty - 1]).GetMix();


        // Uses the same formula, applied to damage.
        return originalDamage + damageUp * level;
    }

}
