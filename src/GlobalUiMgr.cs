/*
 * Central UI hub that stores the panel scripts. showEvent formats a message and hands it to
 * main.showMessage, and changeTimeStatus sets the stopTime flag in GlobalDataMgr.
 */
using UnityEngine;

/// <summary>
/// 界面管理：持有各面板脚本（main.checkInit/initUI 赋值），把事件写进信息栏，控制时间流动。
/// </summary>
public class GlobalUiMgr : Singleton<GlobalUiMgr>
{
    public const int EVENT_UI_NORMAL = 0;
    public const int EVENT_UI_NOTICE = 1;
    public const int EVENT_UI_WARRING = 2;
    public const int EVENT_UI_GOOD = 3;
    public const int EVENT_UI_WORLD = 4;
    /// <summary>
    /// 战斗链接，文本为 fight-类型-ID，原样交给 main.showMessage 生成战斗条目。
    /// </summary>
    public const int EVENT_UI_FIGHT = 99;

    public main mainJs;
    public Build buildJs;
    public Transform infoContent;
    public Script.Scene.Welcome welcomeJs;
    public Login loginJs;
    public Pupils rankJs;
    public Setting settingJs;
    public WebManager webJs;
    public StorehouseManager StorehouseJs;
    public Menpai menpaiJs;
    public LianYin lianYinJs;
    public Pupils pupilsJs;
    public RoleInfo infoJs;
    public Tuxi TuxiJs;
    public Tips tipJs;
    public BattleSystemQuick battleJs;

    /// <summary>
    /// 最近的事件记录，出错时随异常一起显示。
    /// </summary>
    public string TestLog = "";

    /// <summary>
    /// Indexed by event level, so only levels 0 to 4 can be coloured, and level 0 is never wrapped.
    /// </summary>
    private Color[] eventColor = { Color.white, Color.cyan, Color.red, Color.green, Color.yellow };

    /// <summary>
    /// 信息栏显示事件。level：0 普通 1 提示 2 警告 3 收获 4 世界，99 为战斗链接。
    /// showDate 为 true 时在前面加上当前年月（每月发生的事），玩家操作的结果传 false。
    /// </summary>
    public void showEvent(int level, string text, bool showDate = true)
    {
        // Holds only the latest text, whatever its level.
        TestLog = text;
        if (level == EVENT_UI_FIGHT)
        {
            // Fight links skip the date and colour, so main receives the text unchanged.
            mainJs.showMessage(text);
            return;
        }
        if (showDate)
        {
            int month = Singleton<GlobalDataMgr>.Instance.commonInt["month"];
            // month counts from 0: month 25 gives 25/12+1 = 3 and 25%12+1 = 2, so "[3年2月]".
            text = "[" + (month / 12 + 1) + "年" + (month % 12 + 1) + "月] " + text;
        }
        if (level > EVENT_UI_NORMAL)
        {
            text = "<color=#" + ColorUtility.ToHtmlStringRGB(eventColor[level]) + ">" + text + "</color>";
        }
        mainJs.showMessage(text);
    }

    /// <summary>
    /// 0 暂停，1 继续，-1 切换。
    /// </summary>
    public void changeTimeStatus(int status)
    {
        if (status == -1)
        {
            Singleton<GlobalDataMgr>.Instance.stopTime = !Singleton<GlobalDataMgr>.Instance.stopTime;
        }
        else
        {
            // Any status other than 0 and -1 resumes time.
            Singleton<GlobalDataMgr>.Instance.stopTime = status == 0;
        }
    }
}
