/*
 * Bomb variant that buries itself on landing, waits two seconds, lights its fire effect and starts
 * a refresh loop. Each pass picks the nearest monster within the warning radius as target. Against
 * a live target it jumps, calls CheckExplode if the target is close, and runs toward it with the
 * nav agent. If the target has died it drops it, stops running and buries again. Each pass ends
 * with a 0.1 second wait.
 */
using System.Collections;
using PRIRORIO.Battle;
using SyleRel.Extensions;
using UnityEngine;
using UnityEngine.AI;

internal class SpiderMine : Bomb
{
    private bool autoClose;
    private float sqrWarnR;
    private NavMeshAgent _navAgent;
    private Animator _animator;
    public AudioSource audioSource;

    public override void Init(CoreSystem.IRelease data)
    {
        audioSource = transform.GetOrAddComponent<AudioSource>();
        audioSource.spatialBlend = 1;
        audioSource.pitch = 1.2f;

        base.Init(data);

        // The warning radius is squared once so CheckTarget can compare it against sqrMagnitude,
        // e.g. WarnR 3 gives 9.
        sqrWarnR = data.WarnR.GetMix();
        sqrWarnR *= sqrWarnR;
        _navAgent = transform.GetOrAddComponent<NavMeshAgent>();
        _navAgent.enabled = false;
        _animator = transform.GetComponent<Animator>();
    }

    protected override void OnLand(object send, object msg)
    {
        _animator.SetTrigger("bury");
        BattleGroundView.soundMgr.Play3DSoundOneShot("Sounds/SpiderMineSink", audioSource);
        isLanded = true;

        StartCoroutine(StartWork());
    }

    private UnitView CheckTarget()
    {
        var min = float.MaxValue;
        UnitView nearest = null;
        foreach (var monsterView in MonsterView.monsterViews)
        {
            var sqrLen = (monsterView.transform.position - transform.position).sqrMagnitude;
            if (sqrLen <= sqrWarnR && sqrLen < min)
            {
                min = sqrLen;
                nearest = monsterView;
            }
        }

        return nearest;
    }

    private IEnumerator StartWork()
    {
        yield return new WaitForSeconds(2);

        var obj = transform.Find("e_huo");
        if (null != obj) obj.gameObject.SetActive(true);

        StartCoroutine(Refresh());
    }

    protected override IEnumerator Refresh()
    {
        var newTarget = CheckTarget();
        // A new nearest monster replaces the target, but when none is in range the old target is
        // kept and chased beyond the radius.
        if (null != newTarget)
            target = newTarget;

        if (null != target)
        {
            if (target.Unit.IsDead)
            {
                target = null;
                _animator.SetBool("isRunning", false);
                _animator.SetTrigger("bury");
            }
            else
            {
                _animator.SetTrigger("jump");
                yield return new WaitForSeconds(0.8f);

                // CheckExplode is called when the squared distance is at most half of effectR,
                // e.g. effectR 4 means within about 1.41 units.
                if ((target.transform.position - transform.position).sqrMagnitude <= effectR / 2f)
                {
                    CheckExplode();
                    yield return null;
                }

                _animator.SetBool("isRunning", true);
                BattleGroundView.soundMgr.Play3DSoundOneShot("Sounds/SpiderMineRun", audioSource);
                _navAgent.enabled = true;
                _navAgent.SetDestination(target.transform.position.Ground());
            }
        }

        yield return new WaitForSeconds(0.1f);
        // Each pass starts a new coroutine for the next one instead of looping.
        StartCoroutine(Refresh());
    }
}
