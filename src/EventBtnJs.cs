using Script.Model;
using UnityEngine;

/// <summary>
/// 事件对话框的选项按钮。
/// </summary>
public class EventBtnJs : MonoBehaviour
{
    public void setEvent(int branchId, EventEntity e)
    {
        throw new System.NotImplementedException();
    }
}
