using UnityEngine;

namespace PRIRORIO.Battle
{
    public interface IDestructable
    {
        int Id { get; }
        int CurHp { get; set; }
        int MaxHp { get; set; }
        bool IsDead { get; set; }
    }

    public interface ICombatable
    {
        int AttackPoints { get; set; }
        float AttackRange { get; set; }
        /// <summary>Seconds between attacks; AttackSystem starts the cooldown from it.</summary>
        float AttackFreq { get; set; }
        float AttackCD { get; set; }
        /// <summary>The first part of the cooldown, during which the unit may not start moving.</summary>
        float AttackRecover { get; set; }
    }

    public interface IMovable
    {
        bool IsMoving { get; set; }
        Vector3 DesPos { get; set; }
    }

    public interface INoisy
    {
        float MoveVolume { get; set; }
        float AttackVolume { get; set; }
    }

    public interface IEyeable
    {
        float LookRange { get; set; }
        int LookDegree { get; set; }
        Alliance LookAlliance { get; set; }
        int LookAccuracy { get; set; }
    }

    public interface IHearable
    {
        float HearRange { get; set; }
    }
}
