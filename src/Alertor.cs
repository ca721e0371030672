/*
 * Runs a timed alarm that pulses a point light and pulls nearby monsters toward a recorded
 * position. OnAlerting arms it, and only when a notification lists this object's name. Update then
 * counts leftTime down and calls CallTeammates each time the light reaches full or zero
 * brightness. StopAlerting runs once the countdown ends. Start must run before any notification
 * arrives, since it computes the squared range and registers the observer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SyleRel.Notifications;
using SyleRel.Extensions;

public class Alertor : MonoBehaviour
{
    public float rangeR = 10f;
    public float duration = 10f;
    public AudioSource audioSource;
    public GameObject rotateLightObj;

    public Light pointLight;
    public float deltaIntensity = 0.04f;
    /// <summary>
    /// Signed per-frame step for the light, flipped at each end of its range so the intensity
    /// ping-pongs.
    /// </summary>
    float tempDeltaIntensity = 0.04f;
    private float sqrRangeR;
    private float leftTime;
    private Vector3 checkPos;
    // Start is called before the first frame update
    void Start()
    {
        tempDeltaIntensity = deltaIntensity;
        // Squared once here, so distance checks avoid a square root; later edits to rangeR have no
        // effect. With rangeR 10 this is 100.
        sqrRangeR = rangeR* rangeR;
        this.AddObserver(OnAlerting, "OnAlerting");
        audioSource = this.transform.GetOrAddComponent<AudioSource>();
        audioSource.spatialBlend = 1f;
        audioSource.pitch = 1.2f;
    }

    // Update is called once per frame
    void Update()
    {
        if (leftTime>0)
        {
            leftTime -= Time.deltaTime;
            // With the default step of 0.04 the light climbs from 0 to 2 in 50 frames, then falls
            // back, so each full pulse calls CallTeammates twice.
            if (0>= pointLight.intensity)
            {
                CallTeammates();
                tempDeltaIntensity = deltaIntensity;
            }
            else if (2<= pointLight.intensity)
            {
                CallTeammates();
                tempDeltaIntensity = -deltaIntensity;
            }
            // The step is per frame, not scaled by time, so the pulse rate follows the frame rate.
            pointLight.intensity +=tempDeltaIntensity;
        }
        else
        {
            // Also runs on every idle frame, which keeps the sound, rotating light and intensity
            // switched off.
            StopAlerting();
        }
    }
    void CallTeammates()
    {
        foreach (var monsterView in MonsterView.monsterViews)
        {
            // Compares squared distances: with sqrRangeR 100, a monster 8 units away gives 64 and
            // is alerted, while one 11 units away gives 121 and is not.
            if ((monsterView.transform.position- transform.position).sqrMagnitude < sqrRangeR)
            {
                StartCoroutine(monsterView.SetNoisePosDirectly(checkPos.Ground()));
                //监听到警笛后发出玩家位置的怀疑
            }
        }
    }
    void OnAlerting(object sender, object args)
    {
        List<string> names = args as List<string>;
        // The sound starts on every notification, before the name check decides whether this alarm
        // arms.
        BattleGroundView.soundMgr.Play3DSound("Sounds/s_alarm",audioSource);
        foreach (var name in names)
        {
            // Only the first matching name arms the alarm; the sender must be a GameObject whose
            // position becomes the point monsters investigate.
            if (this.name == name)
            {
                rotateLightObj.SetActive(true);
                GameObject pointPosObj = sender as GameObject;
                this.checkPos = pointPosObj.transform.position;
                leftTime = duration;
                return;
            }
        }
    }
    public void StopAlerting()
    {
        audioSource.Stop();
        leftTime = 0;
        rotateLightObj.SetActive(false);
        pointLight.intensity = 0;
    }
    protected IEnumerator FlashLight()
    {
        pointLight.intensity = 2f;
        CallTeammates();
        yield return new WaitForSeconds(0.2f);
        pointLight.intensity = 0;
        yield return new WaitForSeconds(0.2f);
        if (leftTime > 0)
        {
            StartCoroutine(FlashLight());
        }
    }

    private void OnDestroy()
    {
        this.RemoveObserver(OnAlerting, "OnAlerting");
    }
}
