/*
 * Holds the string keys sent with posted notifications and Lua messages. Listeners match on the
 * string values, not on the constant names, so a renamed constant is harmless but an edited value
 * is not.
 */
using UnityEngine;

/// <summary>
/// GameTask向Lua抛送消息的Key值
/// </summary>
public class MsgDefine
{
    #region GameTask抛的消息
    //AI单元动作类消息
    public const string UNIT_ACTION_ATTACK = "UnitActionAtack";
    public const string UNIT_ACTION_MOVE_START = "UnitActionMoveStart";
    public const string UNIT_ACTION_MOVE_STOP = "UnitActionMoveStop";

    //角色基础状态抛送消息
    public const string UNIT_LOOK_DIRECTION = "UnitLookDirection";
    public const string UNIT_REAL_MOVE = "UnitRealMove";
    public const string UNIT_MOVE_STATUS_CHANGE = "UnitMoveStatusChange";

    //AI状态机抛送消息
    public const string UNIT_SET_MOVE_DES = "UnitSetMoveDes";
    public const string UNIT_SET_ATTACK_TAR = "UnitSetAttackTar";
    /// <summary>
    /// UnitEyeExer posts this value and the next one as string literals rather than through these
    /// constants, so changing either value here breaks that link.
    /// </summary>
    public const string UNIT_SEE_SOMEBODY_CHANGE = "UnitSeeChage";
    public const string UNIT_SEE_TARGET_CHANGE = "UnitSeeTargetChage";
    public const string UNIT_HEAR_SOMETHING_Change = "UnitHearChage";

    //和场景交互
    public const string ON_UNIT_CLICK = "OnUnitClick";
    public const string PLAYER_UNIT_DRAG_DONE = "PlayerUnitDragDone";
    public const string PLAYER_SELECTED = "PlayerSelected";
    /// <summary>
    /// TerrainClicker posts this key on a pointer click, with the click's PointerEventData.
    /// </summary>
    public const string TERRAIN_CLICK = "TerrainClick";
    /// <summary>
    /// Posted from TerrainClicker.OnPointerUp with the event data.
    /// </summary>
    public const string TERRAIN_DRAG_DONE = "TerrainDragDone";
    /// <summary>
    /// Posted from TerrainClicker.OnPointerDown, when the press begins, with the event data.
    /// </summary>
    public const string TERRAIN_MOUSE_DONE = "TerrainMoseDone";
    public const string ON_GET_RELEASE_POS = "OnGetReleasePos";
    public const string ON_PARABOLA_FLY_END = "OnParabolaFlyEnd";
    public const string ON_ALERTING = "OnAlerting";

    //Pointer Buttn
    public const string CANCEL_RELEASE_SKILL = "CancelReleaseSkill";

    //战斗UI
    public const string PLAYER_SELECTED_BY_UI = "OnPlayerSelectedByUI";
    public const string ON_PLAYER_USE_PROP = "OnPlayerUseProp";
    public const string ON_PLAYER_USE_SKILL = "OnPlayerUseSkill";
    public const string SET_CURHERO_QUIETNESS = "SetCurHeroQuietness";
    public const string SET_ALLHERO_QUIETNESS = "SetAllHeroQuietness";
    public const string SET_TIME_BOMB_EXPLODE = "SetTimeBombExplode";
    /// <summary>
    /// Trap sends this key to Lua with a TaskData each time a Team1 unit enters or leaves it.
    /// </summary>
    public const string UPDATE_TASK_DATA = "UpdateTaskData";
    public const string UPDATE_LIFE_DATA = "UpdateLifeData";
    public const string HERO_SLIDE_END = "HeroSlideEnd";

    public const string HERO_SLIDE_START = "HeroSlideStart";

    public const string RELEASED_Skill = "ReleasedSkill";

    public const string MAIN_MOVE_END = "MainMoveEnd";

    public const string MINI_GAME_OVER = "MiniGameOver";

    public const string MINI_GAME_WIN = "MiniGameWin";

    public const string TRAP_ON_CLICK = "TrapOnClick";

    #endregion
}
