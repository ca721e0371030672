/*
 * Countdown bomb whose Init destroys the previously initialised time bomb, so a new one replaces
 * the old. The Refresh loop counts down once a second, updates the label and explodes at zero.
 * Exploding damages every monster within the squared effect radius, spawns an effect and a sound,
 * and destroys the bomb. The SetTimeBombExplode notification triggers an early explosion.
 */
using System.Collections;
using PRIRORIO.Battle;
using SyleRel.Notifications;
using UnityEngine;
using UnityEngine.UI;

internal class TimeBomb : Bomb
{
    private static GameObject lastTimeBomb = null;

    private int leftTime = 10;
    private bool shuldJump;
    private Text txtCutDown;

    public override void Init(CoreSystem.IRelease data)
    {
        if (null != lastTimeBomb)
            Destroy(lastTimeBomb);
        lastTimeBomb = gameObject;

        base.Init(data);
        // The countdown comes from the first additional value, truncated, e.g. 7.9 gives 7
        // seconds; it replaces the field default of 10.
        leftTime = (int) data.AdditionalValues[0].GetMix();
        txtCutDown = TransformHelper.FindChildByName(transform, "txtCutDown").GetComponent<Text>();
        txtCutDown.text = leftTime + string.Empty;

        this.AddObserver(Explode, "SetTimeBombExplode");
    }

    protected override void OnLand(object send, object msg)
    {
        base.OnLand(send, msg);
        txtCutDown.gameObject.SetActive(true);
    }

    protected override IEnumerator Refresh()
    {
        yield return new WaitForSeconds(1);
        leftTime--;
        txtCutDown.text = leftTime + string.Empty;
        if (leftTime <= 0)
        {
            Explode();
            yield return null;
        }

        StartCoroutine(Refresh());
    }

    protected virtual void Explode()
    {
        for (var i = MonsterView.monsterViews.Count - 1; i >= 0; i--)
        {
            var monsterView = MonsterView.monsterViews[i];
            var sqrLen = (monsterView.transform.position - transform.position).sqrMagnitude;
            if (sqrLen <= sqrEffectR)
                BattleManager.Instance.Perform(new DamageAction(monsterView.Unit, monsterView.Unit,
                    (int) damage.GetMix()));
        }

        var effectObj = Instantiate(Resources.Load(effectPath)) as GameObject;
        effectObj.transform.position = new Vector3(transform.position.x, 0.4f, transform.position.z);
        BattleGroundView.soundMgr.PlayClipAtPoint("Sounds/s_bomb", transform.position);
        Destroy(effectObj, 2);

        // DestroyImmediate removes the object at once, so OnDestroy runs and unsubscribes before
        // Explode returns.
        DestroyImmediate(gameObject);
    }

    protected virtual void Explode(object sender, object msg)
    {
        Explode();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        this.RemoveObserver(Explode, "SetTimeBombExplode");
    }
}
