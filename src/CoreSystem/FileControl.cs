/*
 * Holds the encryption and number-mixing helpers shared by the save loaders, and runs the loaders'
 * start-up in a fixed order. A stored number is mixed as value * random_factor + 2147 and unmixed
 * by the reverse. Save files are UTF-8 text passed through OBLETRO.Zxo with coreSystemKey.
 */
using System.IO;
using UnityEngine;
using System.Text;


namespace CoreSystem
{
    public static class FileControl
    {
        /// <summary>
        /// OnceInit or Init replaces this; values mixed under one factor unmix correctly only under
        /// that same factor.
        /// </summary>
        static int random_factor = 1314;
        static byte[] coreSystemKey = Encoding.UTF8.GetBytes("CORE_SYSTEM_KEY_PLACEHOLDER");
        static int addNumber = 2147;
        public static int RandomFactor {
            get {
                return random_factor;
            }
        }

        /// <summary>
        /// Picks a new factor from RandomUtils with bounds 1 and 100, after which values mixed
        /// earlier no longer unmix to their old numbers.
        /// </summary>
        public static void OnceInit()
        {
            random_factor = PRIRORIO.Battle.RandomUtils.instance.Obtain(1, 100);
            Debug.Log("<color=green>OnceInit_此函数只能执行一次_random_factor ==</color>" + random_factor);
        }

        public static void Init()
        {
            Player.Init();
            Debug.Log(" 解密前 " + RandomFactor);
            // Player loads first because the factor comes from its record. EquipLevel's first-run
            // path and AtEquip's empty-slot values use FileControl.SetMix, so they rely on the
            // restored factor.
            random_factor = Player.GetRandomFactor(Player.player.RandomFactor);
            Debug.Log(" 解密后 " + RandomFactor);

            InvariantManager.Init();

            Hero.Init();

            Chapter.Init();
            Section.Init();

            EquipLevel.Init();
            UsableGoods.Init();
            AtEquip.Init();


            ShopStatistics.Init();
            TalentUnlock.Init();
            AchievementUnlock.Init();
            SkillLevel.Init();
            StatisticsControl.Init();
        }



        public static string GetSaveStr(string fullPath)
        {

            using (StreamReader sr = File.OpenText(fullPath))
            {
                return sr.ReadToEnd();
            }
        }

        public static void EncryptFile(string fullPath, string values)
        {
            if (null == values)
            {
                // A null values re-encrypts the file's current text; it is read here, before
                // File.Create truncates the file.
                values = GetSaveStr(fullPath);
            }

            FileStream Fstream = File.Create(fullPath);
            byte[] ps = System.Text.Encoding.UTF8.GetBytes(values);

            ps = OBLETRO.Zxo.OBLETRO_EN(ps, coreSystemKey);

            Fstream.Write(ps, 0, ps.Length);

            if (Fstream != null)
            {
                Fstream.Close();

            }
        }

        public static string DecryptFile(string fullPath)
        {
            byte[] myarray = File.ReadAllBytes(fullPath);

            myarray = OBLETRO.Zxo.OBLETRO_DE(myarray, coreSystemKey);

            return System.Text.Encoding.UTF8.GetString(myarray);

        }


        /// <summary>
        /// With the starting factor of 1314, SetMix(5) gives 5 * 1314 + 2147 = 8717, and
        /// GetUnMix(8717) gives (8717 - 2147) / 1314 = 5.
        /// </summary>
        public static float SetMix(float value)
        {
            return value * random_factor + addNumber;
        }
        public static int SetMix(int value)
        {
            // In C#'s default unchecked context, a product too large for an int wraps around.
            return value * random_factor + addNumber;
        }
        public static int SetMix(string str)
        {
            return SetMix(int.Parse(str));
        }

        public static int GetUnMix(string value)
        {
            return GetUnMix(int.Parse(value));
        }
        public static float GetUnMix(float value)
        {
            return (value - addNumber) / random_factor;
        }

        public static int GetUnMix(int value)
        {
            // Integer division truncates toward zero, so a value that SetMix did not produce
            // unmixes to a rounded number.
            return (value - addNumber) / random_factor;
        }





    }

}
