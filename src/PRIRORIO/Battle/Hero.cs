/*
 * A player-side unit whose Load combines upgrade data with the equipment for its job. Attack,
 * range, attack frequency and hp are sums of the hero's own values and the equipment's values.
 * Weapon, ammo and reload time come from the job's weapon data.
 */
using CoreSystem;
using UnityEngine;

namespace PRIRORIO.Battle
{
	public class Hero : Unit, IMovable, ICombatable, INoisy
	{
		public string                 job              = string.Empty;
		public string                 guidepostPath    = "Prefabs/p_guidepost_commando";


		public bool IsQuiet
		{
			get;
			set;
		}

		public bool IsMoving
		{
			get;
			set;
		}

		public Vector3 DesPos
		{
			get;
			set;
		}
		
		public int AttackPoints
		{
			get;
			set;
		}

		public float AttackRange
		{
			get;
			set;
		}

		public float AttackFreq
		{
			get;
			set;
		}

		public float AttackCD
		{
			get;
			set;
		}
		
		public float AttackRecover
		{
			get;
			set;
		}

		public override int CurHp
		{
			get
			{
				return curHp;
			}
			set
			{
				// Clamps only upward: a value above MaxHp is stored as MaxHp, and there is no
				// lower bound.
				if (value > MaxHp)
				{
					value = MaxHp;
				}
				curHp = value;
			}
		}

		public float MoveVolume
		{
			get;
			set;
		}
		
		public float AttackVolume
		{
			get;
			set;
		}


		public override void Load(CoreSystem.HeroUpgradeData data)
		{
			base.Load(data);

			IsMoving = false;
			this.job = data.job;
			this.guidepostPath = data.guidepostPath;
			EquipInfo equipInfo = AtEquip.GetAllEquipInfo(job);

			// For example, a hero Damage of 10 plus an equipment Damage of 5 gives AttackPoints of
			// 15.
			AttackPoints = MixControl.GetMix(data.Damage) + MixControl.GetMix(equipInfo.Damage);
			UnityEngine.Debug.Log(string.Format("<color=yellow>本身攻击距离:{0}   武器攻击距离:{1}</color>", MixControl.GetMix(data.Dis), MixControl.GetMix(equipInfo.Dis)));
			AttackRange = MixControl.GetMix(data.Dis) + MixControl.GetMix(equipInfo.Dis);
			AttackFreq = MixControl.GetMix(data.Aspd) + MixControl.GetMix(equipInfo.Aspd);
			AttackRecover = MixControl.GetMix(data.AtkRecover);

			AttackCD = 0f;
			MaxHp = MixControl.GetMix(data.Hp) + MixControl.GetMix(equipInfo.Hp);
			// Set after MaxHp so that the clamp uses the new maximum.
			CurHp = MaxHp;
			IsDead = false;

			MoveVolume = MixControl.GetMix(data.MoveNoise);
			AttackVolume = MixControl.GetMix(data.AtkNoise);
			
			EquipData equipData = AtEquip.WeaponPath(job);
			WeaponPath = equipData.WeaponPath;
			WeaponPoint = data.WeaponPoint;
			BulletMaximum = MixControl.GetMix(equipData.NumberBullets);
			// The unit starts with a full magazine.
			LeftBullet = BulletMaximum;
			FillBulletTime = MixControl.GetMix(equipData.ReboundTime);
		}
	}
}
