/*
 * Row view for one item; its click handler passes that item to the global UI's
 * StorehouseJs.chooseItem.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemRow : MonoBehaviour
{
    public Item item;
    public Text itemName;
    public RawImage icon;
    public Text num;

    public void itemOnclick()
    {
        Singleton<GlobalUiMgr>.Instance.StorehouseJs.chooseItem(item);
    }
}
