/*
 * Base data holder for battle units, shared by heroes and soldiers. It keeps identity, team, model
 * resource, hp, weapon and ammo state, and links to the unit's view and agent. Subclasses override
 * CurHp to add clamping or notifications, and fill in the stats through Load or their own Init.
 */
using UnityEngine;
using SyleRel.AspectContainer;

namespace PRIRORIO.Battle
{
    public class Unit : Container, IDestructable
    {
        protected int id;
        
        protected int curHp;

        protected UnitView _unitView;

        public string name;

        /// <summary>
        /// Model path used until Load or a subclass replaces it.
        /// </summary>
        public string resource = "Battle/Units/gouBing";
        
        public UnitAgent UnitAgent
        {
            get;
            set;
        }

        public bool IsUsingSkill
        {
            get;
            set;
        }

        public int scale;

        public int teamID;

        public UnitView UnitView
        {
            get
            {
                return _unitView;
            }
            set
            {
                _unitView = value;
            }
        }

        public int Id
        {
            get
            {
                return id;
            }
        }

        public string WeaponPath
        {
            get;
            set;
        }

        public string WeaponPoint
        {
            get;
            set;
        }

        public int BulletMaximum
        {
            get;
            set;
        }

        public int LeftBullet
        {
            get;
            set;
        }

        public float FillBulletTime
        {
            get;
            set;
        }

        public ControlModes mode;

        public Vector3 position;

        public Vector3 eulerAngles;

        public bool IsDead
        {
            get;
            set;
        }

        public int MaxHp
        {
            get;
            set;
        }

        public float msp = 3f;

        public float wsp = 2f;

        /// <summary>
        /// Virtual so that subclasses can act on every hp change; the base version stores any
        /// value, including negative ones.
        /// </summary>
        public virtual int CurHp
        {
            get
            {
                return curHp;
            }
            set
            {
                curHp = value;
            }
        }

        /// <summary>
        /// Restores a full magazine; LeftBullet has no bound of its own here.
        /// </summary>
        public void FillBulletCompleted()
        {
            LeftBullet = BulletMaximum;
        }

        /// <summary>
        /// Fills only identity, model path and the two speed values from the upgrade data, and
        /// resets scale to 1. Hero.Load calls this first and then sets the combat stats.
        /// </summary>
        public virtual void Load(CoreSystem.HeroUpgradeData data){

            Debug.Log("Loaddata.modelPath:" + data.modelPath);


            this.id         = data.id;
            this.name       = data.heroName;
            this.resource   = data.modelPath;

            msp             = MixControl.GetMix(data.Msp);
            wsp             = MixControl.GetMix(data.Wsp);

            scale = 1;
            Debug.Log(string.Format("<color=yellow> hero## msp:{0} wsp  {1}</color>", msp, wsp));
        }


    }
}
