/*
 * Drives one popup object that holds several sibling panels: achieve, alert, equip, skill,
 * exception and input. Each show method first calls clearAll, which turns this object on and hides
 * every panel, and then fills its own panel from PlayerPrefs or the global data and store
 * managers. Two delegate fields carry the callbacks. clickYes runs playSelect and clickInput runs
 * inputCall with the typed text, and both then hide the whole object.
 */
using UnityEngine.UI;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public class Tips : MonoBehaviour
{
    /// <summary>
    /// Receives the text typed into the input panel, which clickInput guarantees is not empty.
    /// </summary>
    public delegate void inputBack(string info);
    public delegate void selectYes();

    /// <summary>
    /// showAlert and showException set this to their sel argument, which may be null, and
    /// showArchive clears it. showInput, showSkill and showEquip leave it as it was.
    /// </summary>
    public selectYes playSelect;

    public inputBack inputCall;
    public void showArchive()
    {
        clearAll();
        playSelect = null;
        // Only gameMode 3 refills the text fields. Any other value just shows the panel with
        // whatever text it already holds.
        var gameMode = PlayerPrefs.GetInt("gameMode");
        var panel = transform.Find("achieve");
        panel.gameObject.SetActive(true);
        if (gameMode == 3)
        {
            panel.Find("title").GetComponent<Text>().text = "唯吾独尊(难度"+ GlobalDataMgr.Instance.commonInt["challengeLv"] + ")-成就达成";
            var gang = GlobalDataMgr.Instance.gangs[Gangs.OUR_GANG_ID];
            panel.Find("men").GetComponent<Text>().text = "使用门派: "+gang.name+"("+gang.comeFrom+")";
            // Turns the month counter into a year that starts at 1: months 0 to 11 give 1, and
            // month 25 gives 3.
            var time = GlobalDataMgr.Instance.commonInt["month"]/12 + 1;
            panel.Find("time").GetComponent<Text>().text = "使用时间: " + time+"年";
            // Storing 2 means a later showArchive only shows the panel without refilling it, until
            // gameMode is set to 3 again.
            PlayerPrefs.SetInt("gameMode", 2);
        }
    }
    public void showInput(string des,inputBack call){
        clearAll();
        inputCall = call;
        transform.Find("input").gameObject.SetActive(true);
        transform.Find("input").Find("InputField").Find("Placeholder").GetComponent<Text>().text = des;
    }
    public void clickInput(){
        var inputField = transform.Find("input").Find("InputField").GetComponent<InputField>();
        // With empty text or no callback, the panel stays open so the player can type again.
        if(inputField.text == "" || inputCall == null) return;
        inputCall(inputField.text);
        gameObject.SetActive(false);
    }
    public void showSkill(string name){
        clearAll();
        var panel = transform.Find("skill");
        panel.gameObject.SetActive(true);
        var item = GlobalStoreMgr.Instance.preloadSkill[name];
        panel.Find("title").GetComponent<Text>().text = item.getName();
        panel.Find("title").GetComponent<Text>().color = GlobalDataMgr.Instance.levelColor[item.ItemRarity];
        panel.Find("des").GetComponent<Text>().text = item.Description;
        panel.Find("release").GetComponent<Text>().text = "释放时间："+item.ReleaseTime;
        panel.Find("codown").GetComponent<Text>().text = "冷却时间："+item.Cooldown;
        panel.Find("type").GetComponent<Text>().text = "类型："+item.type;
        panel.Find("element").GetComponent<Text>().text = "元素："+item.Element;
    }
    public void showEquip(string name){
        clearAll();
        var panel = transform.Find("equip");
        panel.gameObject.SetActive(true);
        // The preloadDic entry for name must be an EquipItem, or this cast throws
        // InvalidCastException.
        var item = (EquipItem)GlobalStoreMgr.Instance.preloadDic[name];
        panel.Find("title").GetComponent<Text>().text = item.getName();
        panel.Find("title").GetComponent<Text>().color = GlobalDataMgr.Instance.levelColor[item.ItemRarity];
        panel.Find("des").GetComponent<Text>().text = item.Description;
        var content = panel.Find("scroll").Find("Viewport").Find("Content");
        // The rows are pooled. All of them are hidden first and then reused in order, so rows
        // beyond the number of lines from createDes stay hidden.
        for(var i = 0; i < content.childCount; i++){
            content.GetChild(i).gameObject.SetActive(false);
        }
        var j = 0;
        foreach (var des in item.createDes()){
            GameObject obj;
            if(j<content.childCount){
                obj = content.GetChild(j).gameObject;
            }else{
                // When there are more lines than rows, the first row is cloned as a template, so
                // Content needs at least one child. With 3 children and 5 lines, rows 0 to 2 are
                // reused and 2 clones are added.
                obj = Instantiate(content.GetChild(0).gameObject);
                obj.transform.SetParent(content);
                // The scale is reset after reparenting because SetParent keeps the world transform
                // by default, which can change the local scale under a scaled canvas.
                obj.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            }
            obj.SetActive(true);
            obj.GetComponent<Text>().text = des;
            j++;
        }
    }

    private void clearAll(){
        // The object is activated first so each show method displays even after a click handler
        // has hidden it.
        this.gameObject.SetActive(true);
        transform.Find("achieve").gameObject.SetActive(false);
        transform.Find("alert").gameObject.SetActive(false);
        transform.Find("equip").gameObject.SetActive(false);
        transform.Find("skill").gameObject.SetActive(false);
        transform.Find("exception").gameObject.SetActive(false);
        transform.Find("input").gameObject.SetActive(false);
    }

    public void clickYes()
    {
        if (playSelect != null)
        {
            playSelect();
        }
        gameObject.SetActive(false);
    }

    public void showAlert(string info, selectYes sel = null)
    {
        // This is set before clearAll, which does not touch it.
        playSelect = sel;
        clearAll();
        transform.Find("alert").gameObject.SetActive(true);
        transform.Find("alert").Find("des").GetComponent<Text>().text = info;
    }
    public void showException(string info, selectYes sel = null)
    {
        playSelect = sel;
        clearAll();
        transform.Find("exception").gameObject.SetActive(true);
        transform.Find("exception").GetComponent<Text>().text = info;
    }
}
