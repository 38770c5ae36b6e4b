/*
 * One event row in the world panel; a click opens its id in the scene's WorldEvent dialog.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 世界面板事件列表的一行：点击后在场景里的事件对话框（main 所在根节点下的 WorldEvent）打开该事件。
/// </summary>
public class EventItem : MonoBehaviour
{
    public int id;
    public Text title;
    public Text leftTime;

    public void itemOnclick()
    {
        Singleton<GlobalUiMgr>.Instance.mainJs.transform.Find("WorldEvent").GetComponent<WorldEvent>().load(id);
    }
}
