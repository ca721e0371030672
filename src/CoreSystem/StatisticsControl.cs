/*
 * Fills PrirorioDic.statisticsDic, a two-level table from category to counter name to int. It
 * reads its own encrypted file at PathManager.statisticsPath, or seeds a "coin" category when that
 * file is absent. Neither path checks for existing keys, so Init must run only once: a second call
 * throws ArgumentException from Dictionary.Add.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace CoreSystem
{
    // 统计控制器
    public static class StatisticsControl
    {

        public static void Init()
        {
            Debug.Log("<color=yellow>***********初始化StatisticsControl***********</color>");
            ReadAcount();
        }


        // 开始读取数据      有加密文件用加密文件   没有用源文件  
        public static void ReadAcount()
        {
            if (File.Exists(PathManager.statisticsPath))          // 如果存在数据文件
            {
                Debug.Log("读取到加密文件    statisticsPath");
                string decrypttStr = FileControl.DecryptFile(PathManager.statisticsPath);
                // Each top-level member is a category object, not a JSON string, so one
                // Deserialize is enough. Each counter goes through Convert.ToInt32 and is kept as
                // stored.
                Dictionary<string, object> decryptedDic = MiniJSON.Json.Deserialize(decrypttStr) as Dictionary<string, object>;
                // 判断完毕     读取数据转化到可用数据类
                foreach (string key in decryptedDic.Keys)
                {
                    PrirorioDic.statisticsDic.Add(key, new Dictionary<string, int>() { });                     //key 类型名构建key
                    Dictionary<string, object> valueDic = decryptedDic[key] as Dictionary<string, object>;       // 子典的属性表   

                    foreach (string valueKey in valueDic.Keys)
                    {
                        PrirorioDic.statisticsDic[key].Add(valueKey, System.Convert.ToInt32(valueDic[valueKey]));                                                   //key 子类ID   value=属性
                    }

                }
            }
            else
            {
                InitEncryptedFile();               // 没有数据文件  读取源文件  
            }
        }


        // 初始文件  
        //这个是从内部读取的   
        public static void InitEncryptedFile()
        {
            Debug.Log(" <color=yellow> ***********统计开始 默认全无 由其他类自由添加**********</color> ");
            PrirorioDic.statisticsDic.Add("coin", new Dictionary<string, int>() { });                 // 创建统计数据的字典        各种统计数据----      后期要存档的东西从这读取

            // Both counters start as a mixed zero, so readers unmix them like any other stored
            // value.
            PrirorioDic.statisticsDic["coin"].Add("gain", FileControl.SetMix(0));              // 获得
            PrirorioDic.statisticsDic["coin"].Add("use", FileControl.SetMix(0));               // 使用
        }


    }

}
