/*
 * Shows help text and hides its panel for a MonoBehaviour. whatThis turns a numeric help code into
 * a fixed explanation string and passes it to the global tip object's showAlert. hide deactivates
 * the GameObject this component sits on.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class BaseUI : MonoBehaviour
{

    /// <summary>
    /// 显示说明弹窗
    /// </summary>
    public void whatThis(int i)
    {
        // Any code outside 1–15 matches no case, so s stays empty and that empty text is still
        // shown.
        string s = "";
        switch (i)
        {
            case 1:
                s = "灵根越少，灵气吸收基础速度越快，灵根也能提升相应战斗属性的效果";
                break;
            case 2:
                s = "不设置继承人，则默认选择战力最高";
                break;
            case 3:
                s = "影响血量、防御";
                break;
            case 4:
                s = "少量影响攻击、防御、血量";
                break;
            case 5:
                s = "影响攻击 ";
                break;
            case 6:
                s = "影响暴击、闪避";
                break;
            case 7:
                s = "关系80以上，不会因边境摩擦降低；60以上，会送装备；40以上会送资源；关系0以下，会发动掠夺；关系-20以下，会蛊惑弟子；-50以下，会挑拨离间；关系-70以下，会发动突袭；";
                break;
            case 8:
                s = "联姻有特殊事件，会生后代，后代可以继承一部分父母资质，同时能学父母的功法";
                break;
            case 9:
                s = "拜师能学习师傅的功法";
                break;
            case 10:
                s = "挑战模式AI修炼速度、突破率、寿命会随时间增加";
                break;
            case 11:
                s = "开局自带1个精英弟子";
                break;
            case 12:
                s = "上古凶兽，挑战一定几率获得神装";
                break;
            case 13:
                s = "各流派高手，挑战一定几率获得聚灵珠";
                break;
            case 14:
                s = "镜像挑战，镜像境界跟随挑战者，最低大乘后期。镜像额外拥有一个仙技能，略微提升属性。挑战成功可获取对应的仙技能并可以突破人仙境界。挑战消耗秘境挑战令（测试版消耗5万灵石）";
                break;
            case 15:
                s = "妖兽巢穴每50年刷新一次，攻打巢穴有一定几率获得兽血（特性），清剿完后会获得装备和兽血，挑战7以后有几率获得神器和妖兽血脉";
                break;
        }
        // The alert is raised for every code, matched or not.
        Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(s);
    }

    public void hide()
    {
        // Deactivating the whole GameObject stops this and every other component on it until
        // something reactivates it.
        this.gameObject.SetActive(false);
    }
}
