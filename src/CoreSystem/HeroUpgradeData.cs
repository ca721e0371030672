/*
 * Shared row type for the per-class upgrade tables. It keeps nine combat and movement stats in
 * private fields behind plain properties, and adds public fields for id, job, hero name, guidepost
 * path and a model path. AllHero.AddInvariant assigns only Name and the nine stats, each after
 * FileControl.SetMix. id, job, heroName, guidepostPath and WeaponPoint therefore keep their
 * defaults after loading, and modelPath keeps its initial path.
 */
using System;
using UnityEngine;
using MiniJSON;
using Object = System.Object;

namespace CoreSystem {
    public class HeroUpgradeData : InvariantData {
        public int id;
        public string guidepostPath;
        public string WeaponPoint { get; set; }
        public string job;
        public string heroName;
        /// <summary>
        /// The only member given a non-default initial value. Every other field starts as 0 or
        /// null.
        /// </summary>
        public string modelPath = "Battle/Units/gouBing";
        #region 字段
        /// <summary>
        /// 生命值
        /// </summary>
        private int hp;

        /// <summary>
        /// 攻击力
        /// </summary>

        private int damage;

        /// <summary>
        /// 攻击频率（攻击次数/秒）
        /// </summary>

        private float aspd;
        /// <summary>
        /// 前进速度m/s
        /// </summary>
        private float msp;

        /// <summary>
        /// 左右移动速度m/s
        /// </summary>
        private float wsp;

        /// <summary>
        /// 攻击距离m
        /// </summary>
        private float dis;

        /// <summary>
        /// 攻击平息时间s
        /// </summary>
        private float atkRecover;

        /// <summary>
        /// 移动噪声距离m
        /// </summary>
        private float moveNoise;

        /// <summary>
        /// 攻击噪声距离m
        /// </summary>
        private float atkNoise;
        #endregion

        #region 属性
        public int Hp
        {
            get { return hp; }
            set { hp = value; }
        }

        public int Damage
        {
            get { return damage; }
            set { damage = value; }
        }

        public float Aspd
        {
            get { return aspd; }
            set { aspd = value; }
        }

        public float Msp
        {
            get { return msp; }
            set { msp = value; }
        }

        public float Dis
        {
            get { return dis; }
            set { dis = value; }
        }

        public float AtkRecover
        {
            get { return atkRecover; }
            set { atkRecover = value; }
        }

        public float MoveNoise
        {
            get { return moveNoise; }
            set { moveNoise = value; }
        }

        public float AtkNoise
        {
            get { return atkNoise; }
            set { atkNoise = value; }
        }

        public float Wsp {
            get { return wsp; }
            set { wsp = value; }
        }
        #endregion
    }
}
