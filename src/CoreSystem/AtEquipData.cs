/*
 * Holds one hero type's equipped item name for each slot and writes them out as a JSON object.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace CoreSystem
{
    /// <summary>
    /// One hero's equipped item name per slot. Name holds the hero type and is the key under PrirorioDic
    /// "atEquip".
    /// </summary>
    public class AtEquipData : PrirorioData
    {
        /// <summary>
        /// Neither AtEquip loader sets this field, and ToString does not write it.
        /// </summary>
        private string type;
        private string weaponName;
        private string helmetName;
        private string cuirassName;
        private string legguardName;
        private string shoeName;
        public AtEquipData()
        {
        }
        public string Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public string WeaponName
        {
            get { return this.weaponName; }
            set { this.weaponName = value; }
        }
        public string HelmetName
        {
            get { return this.helmetName; }
            set { this.helmetName = value; }
        }
        public string CuirassName
        {
            get { return this.cuirassName; }
            set { this.cuirassName = value; }
        }
        public string LegguardName
        {
            get { return this.legguardName; }
            set { this.legguardName = value; }
        }
        public string ShoeName
        {
            get { return this.shoeName; }
            set { this.shoeName = value; }
        }

        /// <summary>
        /// These keys are the ones AtEquip.ReadAcount looks up in each saved entry, so renaming one
        /// here means renaming it there as well; a null slot name is written as JSON null.
        /// </summary>
        public override string ToString()
        {
            //将对象转换为json格式
            var strDic = new Dictionary<string, object>();
            strDic.Add("name", this.Name);
            strDic.Add("weaponName", this.WeaponName);
            strDic.Add("helmetName", this.HelmetName);
            strDic.Add("cuirassName", this.CuirassName);
            strDic.Add("legguardName", this.LegguardName);
            strDic.Add("shoeName", this.ShoeName);
            return Json.Serialize(strDic);
        }

    }
}
