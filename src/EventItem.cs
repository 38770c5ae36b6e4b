using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 世界面板事件列表的一行。
/// </summary>
public class EventItem : MonoBehaviour
{
    public int id;
    public Text title;
    public Text leftTime;
}
