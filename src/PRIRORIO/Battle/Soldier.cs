/*
 * An enemy unit built from a monster table entry. Init looks up the entry by key, passes the level
 * into the damage and hp calculations, and fills the attack, sight, hearing, movement and weapon
 * stats. Its hp setter reports each assignment that leaves hp above zero to its EnemyAgent.
 */
using UnityEngine;
using System.Collections.Generic;
using CoreSystem;

namespace PRIRORIO.Battle
{

    public class Soldier : Unit, IMovable, ICombatable, IEyeable, IHearable
    {
        public bool IsMoving                 {get; set;}

        public Vector3 DesPos                {get; set;}

        public int AttackPoints              {get; set;}

        public float AttackRange             {get; set;}

        public float AttackFreq              {get; set;}

        public float AttackCD                {get; set;}

        public float AttackRecover           {get; set;}

        public float LookRange               {get; set;}

        public int LookDegree                {get; set;}

		public List<string> alertorNames = new List<string>();

        public Alliance LookAlliance         {get; set;}

        public int LookAccuracy              {get; set;}

        public float HearRange               {get; set;}

        public float HearWaitTime            {get; set;}

		public Soldier(int id){
			this.id = id;
		}
        

		public override int CurHp
		{
			get
			{
				return curHp;
			}
			set
			{
				curHp = value;
				// Fires for any assignment with hp above zero, including Init's own CurHp = MaxHp
				// when an agent is already attached. Assignments at zero or below do not notify
				// the agent.
				if (null != this.UnitAgent && curHp > 0)
				{
					var ua = this.UnitAgent as EnemyAgent;
					ua.BeAttacked();
				}
			}
		}

        /// <summary>
        /// strArr[0] is the monster key and strArr[1] the level; int.Parse throws if the level is
        /// not an integer.
        /// </summary>
        public void Init(string[] strArr){

            var level = int.Parse(strArr[1]);

            var monsterData = PrirorioDic.GetInvariantData("monster", strArr[0]) as CoreSystem.MonsterData;

            IsMoving = false;
            // Only damage and hp take the level into account; the other stats only go through
            // GetMix.
            AttackPoints = MixControl.GetMonsterDamageMix(monsterData.Damage, monsterData, level);
            AttackRange = MixControl.GetMix(monsterData.Dis);
            AttackFreq = MixControl.GetMix(monsterData.Aspd);
            AttackRecover = MixControl.GetMix(monsterData.AtkRecover);
            AttackCD = 0f;
            MaxHp = MixControl.GetMonsterHPMix(monsterData.Hp, monsterData, level);
            CurHp = MaxHp;
            IsDead = false;
            LookRange = MixControl.GetMix(monsterData.LookDis);
            LookDegree = (int)MixControl.GetMix(monsterData.LookRotation);
            // The stored team value is cast to the Alliance enum.
            LookAlliance = (Alliance)(int)MixControl.GetMix(monsterData.LookTeam);
            LookAccuracy = (int)MixControl.GetMix(monsterData.LookFrequency);
            HearRange = MixControl.GetMix(monsterData.HearDis);
            HearWaitTime = MixControl.GetMix(monsterData.HearGapTime);
            this.name = monsterData.Name;
            resource = monsterData.Model3d;
            msp = MixControl.GetMix(monsterData.Msp);
            wsp = MixControl.GetMix(monsterData.Wsp);
            WeaponPath = monsterData.WeaponPath;
            WeaponPoint = monsterData.WeaponPoint;
            BulletMaximum = MixControl.GetMix(monsterData.NumberBullets);
            // The unit starts with a full magazine.
            LeftBullet = BulletMaximum;
            FillBulletTime = MixControl.GetMix(monsterData.ReboundTime);
        }
    }
}
