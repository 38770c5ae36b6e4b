/*
 * Shows one world event in a panel. load(id) fetches the event from GlobalDataMgr.events, writes
 * its text with the role's name substituted, and asks EventLogic.processResult whether the event
 * is finished. When it is, each branch gets a button wired through EventBtnJs.setEvent. A leave
 * button with id 5001 is added when the event allows leaving, no branch already uses that id, and
 * a slot is free.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Script.Model;
using Script.Battle;
using Sirenix.OdinInspector;
using Script.Scene.SheShi;
public class WorldEvent : MonoBehaviour
{
    private Text des;
    private Button btn1, btn2, btn3, btn4;
    private Transform panel;
    public void hide()
    {
        gameObject.SetActive(false);
    }
    public void show(){
        gameObject.SetActive(true);
    }

    private void Start()
    {
        panel = transform;
        des = panel.Find("Des").GetComponent<Text>();
        btn1 = panel.Find("Button1").GetComponent<Button>();
        btn2 = panel.Find("Button2").GetComponent<Button>();
        btn3 = panel.Find("Button3").GetComponent<Button>();
        btn4 = panel.Find("Button4").GetComponent<Button>();
    }
    public void testAdd(){
        EventLogic.Instance.addEvent();
    }
    public void load(int id)
    {
        // load can run before Unity has called Start, for example while the panel is inactive.
        // Calling Start here fills the cached fields first.
        if (des == null){
            Start();
        }
        show();
        var eventInfo = GlobalDataMgr.Instance.events[id];
        des.text = eventInfo.des;
        des.text = des.text.Replace(EventEntity.namePh,"<color=green>"+eventInfo.Role.name+"</color>");
        // processResult receives the description Text after the name is substituted and may change
        // it further.
        var finish = EventLogic.Instance.processResult(eventInfo,des);

        // All four buttons are hidden first so none from a previous event stay visible.
        btn1.gameObject.SetActive(false);
        btn2.gameObject.SetActive(false);
        btn3.gameObject.SetActive(false);
        btn4.gameObject.SetActive(false);
        var idx = 1;
        var cannotLeave = false;
        if(finish){
            
            // The panel has only Button1 to Button4.
            foreach(EventBranch branch in eventInfo.EventBranchs){
                var btnObj = panel.Find("Button"+idx);
                btnObj.gameObject.SetActive(true);
                btnObj.GetComponent<EventBtnJs>().setEvent(branch.id, eventInfo);
                btnObj.Find("Text").GetComponent<Text>().text = branch.des;
                idx++;
                // A branch with id 5001 counts as the leave option, so no extra leave button is
                // added.
                if(branch.id == 5001){
                    cannotLeave = true;
                }
            }
        }
        // Also reached when finish is false, so an unfinished event that allows leaving shows only
        // "离开". Four branches leave no button for it.
        if(!cannotLeave && eventInfo.canLeave && idx <= 4){
            var btnObj = panel.Find("Button"+idx);
            btnObj.gameObject.SetActive(true);
            btnObj.GetComponent<EventBtnJs>().setEvent(5001, eventInfo);
            btnObj.Find("Text").GetComponent<Text>().text = "离开";
            idx++;
        }
        
    }
}
