/*
 * Shows a unit's floating health bar and alert marks. SetUp binds it to a view, and from then on
 * damage notifications for that unit refresh the bar. For a non-hero the bar then shows for three
 * seconds, and player damage is also sent to Lua. Each LateUpdate shows an exclamation mark while
 * the unit's eye component sees someone, and a question mark while its hearing component has a
 * noise. Sight takes priority over hearing. IsHero turns off both the bar display and the marks.
 */
using UnityEngine;
using ixteria;
using PRIRORIO.Battle;
using SyleRel.Notifications;


public enum InfoState
{
    NONE,
    SEE,
    HEAR,
}
public class LifeBarView : MonoBehaviour
{
    public ProgressBar lifeBar;
    public UnityEngine.UI.Text infoTxt;
    public GameObject questionMark;
    public GameObject exclamationMark;

    private IDestructable m_unit;
    private UnitEyeExer m_eyeExer;
    private UnitHearExer m_hearExer;
    /// <summary>
    /// One-second timer shared by SetText and the state marks; LateUpdate counts it down on game
    /// time.
    /// </summary>
    private float m_time = 0;
    private float _delayHideTime;
    private InfoState m_infoState = InfoState.NONE;
    private UnitView _unitView;
    public bool IsHero { get; set; } // 是否是英雄

    public void SetUp(UnitView unitView)
    {
        _unitView = unitView;
        m_unit = unitView.Unit;
        lifeBar.SetMaxValue(m_unit.MaxHp);
        lifeBar.SetValue(m_unit.CurHp);
        m_eyeExer = unitView.GetComponent<UnitEyeExer>();
        m_hearExer= unitView.GetComponent<UnitHearExer>();
        if (unitView.Unit.mode == ControlModes.Player)
        {
            lifeBar.SetColor(Color.green);
        }
    }

    public void SetText(string str)
    {
        infoTxt.text = str;
        // Starts the shared timer, though the text itself is cleared only when the state returns
        // to NONE.
        m_time = 1f;
    }

    void Awake()
    {
        infoTxt.text = string.Empty;
        exclamationMark.SetActive(false);
        questionMark.SetActive(false);
        this.AddObserver(OnPerformDamage, ActionHelper.PerformNotification<DamageAction>());
    }
    void OnDestroy()
    {
        this.RemoveObserver(OnPerformDamage, ActionHelper.PerformNotification<DamageAction>());
    }
    public void ShowLifeBar()
    {
        if (IsHero)
        {
            return;
        }
        lifeBar.gameObject.SetActive(true);
        // Every new hit restarts the three-second window.
        _delayHideTime = 3f;
    }

    protected void OnPerformDamage(object sender, object msg)
    {
        DamageAction action = msg as DamageAction;
        // Damage notifications are global, so each bar keeps only hits on its own unit.
        if (action.target!=_unitView.Unit)
        {
            return;
        }
        ShowLifeBar();
        lifeBar.SetValue(m_unit.CurHp);
        if (_unitView.Unit.mode == ControlModes.Player)
        {
            // Lua receives the 1-based id with the current hp.
            LifeData lifeData = new LifeData(m_unit.Id + 1, m_unit.CurHp);
            ForLuaHelper.SendMsgToLua("UpdateLifeData", lifeData);
        }
    }

    void LateUpdate()
    {
        if (IsHero)
        {
            return;
        }
        bool ret = false;

        // Sight is checked first; once it matches, ret blocks the hearing and reset branches.
        if (!ret && null != m_eyeExer && null != m_eyeExer.VisibleUnit)
        {
            if (m_infoState != InfoState.SEE)
            {
                m_infoState = InfoState.SEE;
                exclamationMark.SetActive(true);
                questionMark.SetActive(false);
                // Entering SEE restarts the timer, so the exclamation mark hides after one second
                // of continuous sight.
                m_time = 1f;
            }
            ret = true;

            if (m_time <= 0)
            {
                exclamationMark.SetActive(false);
            }
        }
        if (!ret && null != m_hearExer && m_hearExer.HasNoise)
        {
            // While hearing, the question mark stays shown with no timeout.
            if (m_infoState != InfoState.HEAR)
            {
                m_infoState = InfoState.HEAR;
                exclamationMark.SetActive(false);
                questionMark.SetActive(true);
                m_time = 1f;
            }
            ret = true;
        }
        // Runs only on the frame the unit loses both sight and noise, clearing text and both
        // marks.
        if (!ret && m_infoState != InfoState.NONE)
        {
            m_infoState = InfoState.NONE;
            infoTxt.text = string.Empty;
            exclamationMark.SetActive(false);
            questionMark.SetActive(false);
        }
        if (m_time > 0)
        {
            m_time -= GameTime.instance.deltaTime;
        }
        if (_delayHideTime>0)
        {
            _delayHideTime -= GameTime.instance.deltaTime;
        }
        else
        {
            // Once the timer has run out the bar is switched off again on each frame, until
            // ShowLifeBar restarts it.
            lifeBar.gameObject.SetActive(false);
        }

    }
}
