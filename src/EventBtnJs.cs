/*
 * Option button of the event dialog: it drops the current event, then either closes the dialog or
 * replaces the event with the chosen branch for the same role.
 */
using Script.Model;
using UnityEngine;

/// <summary>
/// 事件对话框的选项按钮：5001 离开（事件结束），其他选项进入该分支事件，角色不变。
/// </summary>
public class EventBtnJs : MonoBehaviour
{
    private int branchId;
    private EventEntity e;
    public void setEvent(int branchId, EventEntity e)
    {
        this.branchId = branchId;
        this.e = e;
    }

    public void btnOnclick()
    {
        var events = Singleton<GlobalDataMgr>.Instance.events;
        var dialog = transform.parent.GetComponent<WorldEvent>();
        // Removed first, so both leaving and branching drop the answered event.
        events.Remove(e.id);
        //离开
        if (branchId == 5001)
        {
            dialog.hide();
            return;
        }
        var next = new EventEntity(Singleton<GlobalStoreMgr>.Instance.preloadEvent[branchId]);
        next.Role = e.Role;
        events[next.id] = next;
        dialog.load(next.id);
    }
}
