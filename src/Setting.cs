/*
 * Backs the settings panel: opening it relabels the guide button by game mode, the cloud buttons
 * switch between local save and the login service depending on whether the stored token is the
 * guest token, and changeMode moves the world into challenge mode 3 or mode 4. Mode 3 raises a
 * stored challenge level, marks every sect dead and sends support to most of them, while mode 4
 * adds sect 100 with one new high-grade role.
 */
using System.Collections.Generic;
using UnityEngine;

public class Setting : BaseUI
{
    public void show()
    {
        // Toggles visibility, so the same button opens and closes the panel; the label is only
        // updated when opening.
        gameObject.SetActive(!gameObject.activeSelf);
        if (gameObject.activeSelf)
        {
            if(PlayerPrefs.GetInt("gameMode") == 2){
                transform.Find("gonglue").Find("Text").GetComponent<UnityEngine.UI.Text>().text = "成就挑战";
            }else{
                transform.Find("gonglue").Find("Text").GetComponent<UnityEngine.UI.Text>().text = "初级攻略";
            }
        }
		
    }
	// 下载云端
	public void downYun()
	{
        // Guest players load the local save directly; others must confirm before the cloud file
        // overwrites local data.
        if(PlayerPrefs.GetString("token") == Login.GUEST_TOKEN){
            Singleton<GlobalSaveMgr>.Instance.loadLocal();
        }else{
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("确定覆盖本地存档",()=>{
				Singleton<GlobalUiMgr>.Instance.loginJs.downloadFile();
            });
        }
	}
	// 上传云端
	public void uploadYun()
	{
        if(PlayerPrefs.GetString("token") == Login.GUEST_TOKEN){
			// Guests only save locally, and the sync time is recorded before saving.
			PlayerPrefs.SetInt("lastTongbu", (int)Login.GetTimeStamp());
			Singleton<GlobalSaveMgr>.Instance.saveLocal();
        }else{
			Singleton<GlobalUiMgr>.Instance.loginJs.uploadFile();
		}
        
	}


    public void changeMode(int mode)
    {
        // Only game mode 2 or above may switch.
        if (PlayerPrefs.GetInt("gameMode") <= 1)
        {
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("成就模式才可使用");
            return;
        }
        // The year is month / 12 + 1, e.g. month 1188 gives year 100 and passes, while 1187 gives
        // 98 + 1 = 99 and is refused.
        if(Singleton<GlobalDataMgr>.Instance.commonInt["month"] / 12 + 1 <100){
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("100年后开放");
            return;
        }
        // The defaults 8 and 9 apply when the keys are absent, so an absent key never matches.
        if (ES3.Load<int>("shimoney",8) == 888 || ES3.Load<int>("qiekenao",9) == 999 )
        {
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("数据损坏");
            return;
        }
        PlayerPrefs.SetInt("gameMode", mode);
        if(mode == 3){ // 成就挑战
            // The first challenge uses level 1; each later one increments the stored challengeLv
            // and uses the new value, e.g. 2 on the second.
            int lv = 1; // 挑战难度等级
            if(Singleton<GlobalDataMgr>.Instance.commonInt.ContainsKey("challengeLv")){
                Singleton<GlobalDataMgr>.Instance.commonInt["challengeLv"] +=1;
                lv = Singleton<GlobalDataMgr>.Instance.commonInt["challengeLv"];
            }else{
                Singleton<GlobalDataMgr>.Instance.commonInt["challengeLv"] = 1;
            }
            foreach (KeyValuePair<int, Gangs> kv in Singleton<GlobalDataMgr>.Instance.gangs)
            {
                Gangs gang = kv.Value;
                // 所有门派设置已灭绝状态
                gang.isDead = true;
                // 额外支援一波
                if(gang.id > 1 && gang.id != Gangs.MONSTER_NEST_ID && gang.id != 100){
                    gang.waiJiao = -100;
                    Singleton<GlobalUiMgr>.Instance.menpaiJs.zhiYuan(gang,lv);
                }
            }

            Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING,"【天降神兵】\n 你的行为惊动上界，派下小队支援各派",false);
        }
        else if (mode == 4)
        { // 干脆顺道把值写了
            Singleton<GlobalDataMgr>.Instance.diziReload = 1;
            Gangs newOne = new Gangs();
            newOne.pupils = new List<int>();
            newOne.id = 100;
            newOne.name = "鬼王宗";
            newOne.comeFrom = "鬼";
            // 99 is the monster nest's id. Dictionary.Add throws if id 100 already exists, so
            // entering mode 4 a second time fails here.
            Singleton<GlobalDataMgr>.Instance.gangs.Add(newOne.id, newOne);
            Role t = new Role();
            t.name = "鬼王";
            t.initData();
            // suoShu is set to -1 before the role gets its id and joins the new sect.
            t.suoShu = -1;
            t.grade = 21;
            t.setMaxAge();
            t.learnSkills(6,0);
            Singleton<GlobalDataMgr>.Instance.setRoleId(t);
            // 加入门派
            newOne.join(t);
            // The marking pass runs after the new sect is added, so it also marks sect 100.
            foreach (KeyValuePair<int, Gangs> kv in Singleton<GlobalDataMgr>.Instance.gangs)
            {
                   Gangs gang = kv.Value;
                   // 所有门派设置已灭绝状态
                   gang.isDead = true;
            }
        }
		// The challenge panel is closed after either mode, and for modes other than 3 and 4 only
		// the stored mode changes.
		transform.Find("chengjiu").gameObject.SetActive(false);
    }
	public void ClearData(){
		Singleton<GlobalUiMgr>.Instance.mainJs.ClearData();
	}

    // 玩法
    public void ShowGonglue(){
        // In mode 2 the guide button opens the challenge panel instead of the text guide.
        if(PlayerPrefs.GetInt("gameMode") == 2){
            transform.Find("chengjiu").gameObject.SetActive(true);
        }else{
            Singleton<GlobalUiMgr>.Instance.tipJs.showException("1、开局可稍微刷个过得去的人物撑撑场面，首选单灵根，升级快。不用太过强求，初始不会出现顶级强者\n2、从外交进入点击门派名称，可以查看其他门派详情，进行掠夺和突袭\n3、前期尽量不要攻击太多门派，选一个门派压制打，获取一些资源\n4、重要人物可以在人物属性界面年龄下面勾选寿命不足自动使用，避免暴死\n5、人物能装备一件法宝，装备赠予人物后，人物之前装备的法宝会消失\n6、前期可优先提升一下大殿等级，会有更多打工人\n7、多结婚，多生子，有惊喜。优先选技能多，资质高的\n8、人物可以学习师傅和父母的技能\n9、一些低级法宝可以大大提升生产效率，如玉铲，钻石镐，乾坤鼎，蓝色火种等，可优先获取\n10、功法配置可以参考路人，都是各个流派的标准配置，鼓励创造自己的流派，能稳定打倒部分路人，且有特色的人物可找管理加进新路人\n11、后期可以选择挑战模式，在设置->成就挑战页面撕毁条约，完成后可再次撕毁，提升挑战等级，挑战最快通关时间，最高等级10");
        }
    }
}
