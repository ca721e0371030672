/*
 * Shows the loading hint in Chinese when the player's language is exactly "cn" and in English for
 * any other value, once in Start.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 设置语言提示
/// </summary>
public class SetHintLanguage : MonoBehaviour
{
    //语言
    public Text hintTxt;
    private string hintCn;
    private string hintEn; 
    private void Start()
    {
        //加载过程不消耗流量
        hintCn = "加载过程不消耗流量！";
        hintEn = "Loading process does not consume traffic!...";
        string language = CoreSystem.PrirorioDic.player.Language;
        if (language=="cn")
        {
            hintTxt.text= hintCn;
        }
        else
        {
            hintTxt.text = hintEn;
        }
    }
}
