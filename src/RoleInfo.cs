/*
 * Drives the character detail panel for one Role held in r: show stores the role and activates the
 * panel, and FixedUpdate then rebuilds every label, slider, skill row and relation slot from that
 * role and the global singletons on every physics step. Button handlers such as chiYao, quitRole,
 * checkBox and gaiMing change the role or the inventory directly and leave the redraw to that
 * loop. next walks GlobalDataMgr.tempRoleList and reuses show. r must be set before the panel
 * becomes active, because the refresh reads it without a null check.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Linq;
using System;
using BestHTTP;
// 角色详情界面
public class RoleInfo : BaseUI {
	private float time;
	private Text zhanli;
	private Text tizhi;
	private Text qili;
	private Text wuxing;
	private Text xingyun;
	private Slider tizhiSlider;
	private Slider qiliSlider;
	private Slider wuxingSlider;
	private Slider xingyunSlider;
	Role r;
	/// <summary>
	/// Caches the Text and Slider components under zizhi/ziZhi; show calls this directly when they
	/// are still unset, and a second run only looks up the same children again.
	/// </summary>
	void Start () {
		Transform trans = transform.Find ("zizhi").Find ("ziZhi");
		zhanli = trans.Find ("zhanli").GetComponent<Text> ();
		tizhi = trans.Find ("tizhiValue").GetComponent<Text> ();
		qili = trans.Find ("qiliValue").GetComponent<Text> ();
		wuxing = trans.Find ("wuxingValue").GetComponent<Text> ();
		xingyun = trans.Find ("xingyunValue").GetComponent<Text> ();
		tizhiSlider = trans.Find ("tizhiSlider").GetComponent<Slider> ();
		qiliSlider= trans.Find ("qiliSlider").GetComponent<Slider> ();
		wuxingSlider= trans.Find ("wuxingSlider").GetComponent<Slider> ();
		xingyunSlider= trans.Find ("xingyunSlider").GetComponent<Slider> ();
	}

	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// Redraws on every fixed step rather than on change, so any change to r or the inventory shows
	/// up without an explicit refresh call.
	/// </summary>
	void FixedUpdate(){ 
		updateView ();
		showRelate ();
	}

	// 展示
	public void show(Role r){
		this.r = r;
		// zhanli being null means Start has not filled the cached references yet, so they are
		// filled here before activation lets FixedUpdate use them.
		if (zhanli == null) {
			Start();
		}
		gameObject.SetActive (true);
	}

	// 查看特性说明
	public void showTexing(int index){
		// index is a position in r.teXing, and that feature name must be a key of preloadFeature
		// or the lookup throws.
		Singleton<GlobalUiMgr>.Instance.tipJs.showAlert (Singleton<GlobalStoreMgr>.Instance.preloadFeature [r.teXing [index]].Description);
	}

	// 切换属性面板
	public void changeView(string view){
		// The three panels are hidden first, so view must name one of them (or another direct
		// child) for exactly one to remain visible.
		transform.Find("zizhi").gameObject.SetActive(false);
		transform.Find("TianFu").gameObject.SetActive(false);
		transform.Find("relates").gameObject.SetActive(false);
		transform.Find(view).gameObject.SetActive(true);
	}
	// 更新显示数据
	void updateView(){	
		Transform baseT = transform.Find ("base");
		Transform header = transform.Find ("zizhi").Find ("ziZhi");
		Transform tx = transform.Find ("zizhi").Find ("texing");
		zhanli.text = "战力: "+r.getZhanLi(); 
		tizhi.text = r.tiZhi.ToString (); 
		// The colour tier is value / 20 + 1 in integer division, e.g. tiZhi 45 gives 2 + 1 = 3 and
		// 100 gives 6, so levelColor needs at least seven entries.
		tizhi.color = Singleton<GlobalDataMgr>.Instance.levelColor [r.tiZhi / 20 + 1]; 
		qili.text = r.qili + ""; qili.color = Singleton<GlobalDataMgr>.Instance.levelColor [r.qili / 20 + 1]; 
		wuxing.text = r.wuXing + ""; wuxing.color = Singleton<GlobalDataMgr>.Instance.levelColor [r.wuXing / 20 + 1]; 
		xingyun.text = r.xingYun + ""; xingyun.color = Singleton<GlobalDataMgr>.Instance.levelColor [r.xingYun / 20 + 1]; 
		// Attributes are treated as 0 to 100, e.g. 45 gives a slider value of 0.45.
		tizhiSlider.value = r.tiZhi / 100f; 
		qiliSlider.value = r.qili / 100f; 
		wuxingSlider.value = r.wuXing/ 100f; 
		xingyunSlider.value = r.xingYun / 100f; 
		// 自己的（显示一些操作按钮）
		if(r.SuoShu == Gangs.OUR_GANG_ID){
			Transform outT  = baseT.Find("out");
			outT.gameObject.SetActive(true);
			// The label matches the two branches of quitRole: below work 9 the button expels,
			// otherwise it steps down.
			if(r.work < 9){
				outT.Find("Text").GetComponent<Text>().text = "逐出门派";
			}else{
				outT.Find("Text").GetComponent<Text>().text = "卸任";
			}

			// 丹药使用
			baseT.Find("danyao").gameObject.SetActive(true);
			// Pill tiers follow the realm in steps of three, e.g. grade 1 to 3 uses danyaoInfo[0]
			// and grade 5 uses (5 - 1) / 3 = 1.
			string danyaoName = Singleton<GlobalDataMgr>.Instance.danyaoInfo[(r.grade - 1) / 3];
			int danyaoNum = 0;
			if(Singleton<GlobalStoreMgr>.Instance.consumableList.ContainsKey(danyaoName)){
				danyaoNum = Singleton<GlobalStoreMgr>.Instance.consumableList[danyaoName];
			} 
			baseT.Find("danyao").Find("Text").GetComponent<Text>().text = danyaoName+"("+danyaoNum+")"; 

			// 聚灵丹
			baseT.Find("lingdan").gameObject.SetActive(true);
			danyaoName = "聚灵丹";
			danyaoNum =  Singleton<GlobalStoreMgr>.Instance.getItemNum(1,danyaoName);
			// Shows the fallback pill only when none of the first kind is held and at least one
			// fallback exists; otherwise the first name is shown with its count, possibly 0.
			// chiYao case 0 chooses the same way.
			if(danyaoNum < 1){
				int t = Singleton<GlobalStoreMgr>.Instance.getItemNum(1,"纳气丹");
				if(t >= 1){
					danyaoName = "纳气丹";
					danyaoNum = t;
				}
			} 
			baseT.Find("lingdan").Find("Text").GetComponent<Text>().text = danyaoName+"("+danyaoNum+")"; 

			// 续命丹
			baseT.Find("xuming").gameObject.SetActive(true);
			danyaoName = "小还丹";
			danyaoNum = Singleton<GlobalStoreMgr>.Instance.getItemNum(1,danyaoName);
			// Same fallback as ageDanUse, so the label names the pill that pressing the button
			// would consume.
			if(danyaoNum < 1){
				int t = Singleton<GlobalStoreMgr>.Instance.getItemNum(1,"续命丹");
				if(t >= 1){
					danyaoName = "续命丹";
					danyaoNum = t;
				}
			} 
			baseT.Find("xuming").Find("Text").GetComponent<Text>().text = danyaoName+"("+danyaoNum+")"; 

			// 洗髓丹
			header.Find("xisui").gameObject.SetActive(true);
			danyaoName = "洗髓丹";
			danyaoNum = Singleton<GlobalStoreMgr>.Instance.getItemNum(1,danyaoName);
			header.Find("xisui").Find("Text").GetComponent<Text>().text = danyaoName+"("+danyaoNum+")"; 

			// 逆天丹
			tx.Find("nitian").gameObject.SetActive(true);
			danyaoName = "逆天丹";
			danyaoNum = Singleton<GlobalStoreMgr>.Instance.getItemNum(1,danyaoName);
			tx.Find("nitian").Find("Text").GetComponent<Text>().text = danyaoName+"("+danyaoNum+")"; 
		}else{
			// Panels of other sects' roles hide all inventory actions, so the pill handlers are
			// only reachable for own roles.
			baseT.Find("out").gameObject.SetActive(false);
			baseT.Find("danyao").gameObject.SetActive(false);
			baseT.Find("lingdan").gameObject.SetActive(false);
			baseT.Find("xuming").gameObject.SetActive(false);
			header.Find("xisui").gameObject.SetActive(false);
			tx.Find("nitian").gameObject.SetActive(false);
		}
		// 性别
		if(r.gender == 1){
			baseT.Find("sex").GetComponent<Text>().text = "男"; 
			baseT.Find("sex").GetComponent<Text>().color = Color.cyan; 
		}else{
			baseT.Find("sex").GetComponent<Text>().text = "女"; 
			baseT.Find("sex").GetComponent<Text>().color = Color.magenta; 
		}
		// 自动续命
		baseT.Find("Toggle").GetComponent<Toggle>().isOn = r.autoXumin;

		// 姓名
		baseT.Find("name").GetComponent<Text>().text = r.name; 
		// 年龄
		baseT.Find("age").GetComponent<Text>().text = "年龄: "+r.age+"/"+r.maxAge;	
		// 俸禄
		baseT.Find("fenglu").GetComponent<Text>().text = "俸禄: "+ Singleton<GlobalDataMgr>.Instance.heroMoney[r.grade] + "灵石/年";

		// 所属门派
		baseT.Find("gangs").GetComponent<Text>().text = "门派: "+ Singleton<GlobalDataMgr>.Instance.gangs[r.SuoShu].name+"("+r.getWork()+")";
		// 境界
		string grade = "境界: "+ r.getJingJie();
		baseT.Find("grade").GetComponent<Text>().text = grade;
		// 突破率
		baseT.Find("tupo").GetComponent<Text>().text = "突破率："+ r.getTupo() + "%";
		// 灵力
		baseT.Find("lingqi").GetComponent<Text>().text = "灵气: "+r.lingqi+"/"+Singleton<GlobalDataMgr>.Instance.maxLingQi[r.grade]+" +"+r.getXiShou();
		// 灵根
		String lingGen = "";
		// Each root is prefixed with a space, so the text reads as space-separated names; an empty
		// list leaves only the prefix.
		foreach (string v in r.lingGen) {
			lingGen = lingGen +" "+v;
		}
		baseT.Find("wuxing").GetComponent<Text>().text = "灵根:"+ lingGen;

		// 法宝
		var txt = baseT.Find("equip").Find("Text").GetComponent<Text>();
        // An equipped item must be a key of preloadDic; its rarity chooses the colour.
        if(!string.IsNullOrEmpty(r.equip)){
            txt.text = r.equip;
            Item eq = Singleton<GlobalStoreMgr>.Instance.preloadDic[r.equip];
            txt.color= Singleton<GlobalDataMgr>.Instance.levelColor [eq.ItemRarity];
        }else{
            txt.text = "无";
            txt.color = Color.white;
        }
		// 特性
		for(var i = 0; i < 3; i++){
			Transform item = tx.Find("texing"+i);
			Text txtItem = item.Find("Text").GetComponent<Text>();
			if(r.teXing.Count > i){
				item.gameObject.SetActive(true);
				string s = r.teXing[i];
				FeatureBase f = Singleton<GlobalStoreMgr>.Instance.preloadFeature[s];
				txtItem.text = s;
				txtItem.color = Singleton<GlobalDataMgr>.Instance.levelColor[f.ItemRarity];
			}else{
				item.gameObject.SetActive(false);
			}
		}

		// 战绩
		baseT.Find("record").GetComponent<Text>().text = "战绩："+ r.win+" <color=yellow>胜</color>  /  " + r.loss +" <color=red>败</color>";
		updateZhandou ();
	}

	// 打斗属性更新
	void updateZhandou(){
		// Currently only redraws the skill lists.
		showStudy();
	}

	// 更新技能显示
	public void showStudy(){
		// Fills two lists: the role's own skills and the skills it could learn from father, mother
		// and master.
		Transform tx = transform.Find ("TianFu").Find ("sturdy");
		// 技能
		Transform skillsT = tx.Find("yongyou").Find ("Viewport").Find ("Content");
		// Every existing row is hidden first and then reused in order, so rows left over from a
		// previous role with more skills stay hidden.
		for(int i= 0;i<skillsT.childCount;i++){
			skillsT.GetChild(i).gameObject.SetActive(false);
		}
		int index = 0;
		List<string> skills = new List<string> ();
		// The xianSkill entry, when present, is listed ahead of the ordinary skills.
		if(!string.IsNullOrEmpty(r.xianSkill)){
			skills.Add (r.xianSkill);
		}
		foreach (string s in r.skills) {
			skills.Add (s);
		}
		foreach (string s in skills) {
			GameObject obj;
			if(index < skillsT.childCount){
				obj = skillsT.GetChild(index).gameObject;
			}else{
				// Extra rows are cloned from the first child, so the content must keep at least
				// one template row; scale is reset to 1 after reparenting.
				obj = Instantiate (skillsT.GetChild(0).gameObject);
				obj.transform.SetParent (skillsT);
				obj.GetComponent<RectTransform> ().localScale = new Vector3(1,1,1);
			}
			obj.SetActive(true);
			int rarity = Singleton<GlobalStoreMgr>.Instance.preloadSkill[s].ItemRarity;
			RelateItem info = obj.GetComponent<RelateItem>();
			info.skillName = s;
			info.role = r;
			// The play button appears only for own-sect roles.
			if(r.SuoShu == Gangs.OUR_GANG_ID){
				obj.transform.Find("play").gameObject.SetActive(true);
			}else{
				obj.transform.Find("play").gameObject.SetActive(false);
			}
			Text t1 = obj.transform.Find ("name").Find ("Text").GetComponent<Text> ();
			t1.text = s;
			t1.color = Singleton<GlobalDataMgr>.Instance.levelColor[rarity];
			index++;
		}

		// 可学技能
		Dictionary<string,int> map = new Dictionary<string, int> ();
		addSkill (r.father, map);
		addSkill (r.mother,map);
		addSkill (r.master, map);
		skillsT = tx.Find("scroll").Find ("Viewport").Find ("Content");
		for(int i= 0;i<skillsT.childCount;i++){
			skillsT.GetChild(i).gameObject.SetActive(false);
		}
		index = 0;
		foreach (string s in map.Keys) {
			GameObject obj;
			if(index < skillsT.childCount){
				obj = skillsT.GetChild(index).gameObject;
			}else{
				obj = Instantiate (skillsT.GetChild(0).gameObject);
				obj.transform.SetParent (skillsT);
				obj.GetComponent<RectTransform> ().localScale = new Vector3(1,1,1);
			}
			obj.SetActive(true);
			// 字体颜色
			int rarity = Singleton<GlobalStoreMgr>.Instance.preloadSkill[s].ItemRarity;
			RelateItem info = obj.GetComponent<RelateItem>();
			info.skillName = s;
			info.role = r;
			Transform trans = obj.transform;
			Text t1 = trans.Find ("name").Find ("Text").GetComponent<Text> ();
			t1.text = s;
			t1.color = Singleton<GlobalDataMgr>.Instance.levelColor[rarity];
			// Text comes from RelateItem.getNeedYuJian after skillName and role are set on that
			// item.
			trans.Find ("need").GetComponent<Text> ().text = "需"+info.getNeedYuJian();
			index++;
		}
	}

	// 添加师门技能
	void addSkill(int rid,Dictionary<string,int> skills){
		// Zero or negative ids mean no such relative; getRole may also return null, and both cases
		// add nothing.
		if (rid > 0) {
			Role teacher = Singleton<GlobalDataMgr>.Instance.getRole (rid);
			if (teacher != null) {
				foreach (string s in teacher.skills) {
					skills [s] = 1;
				}
			}
		}
	}

	//自动续命事件
	public void checkBox(bool check){
		// Toggle events can fire before show assigns a role, hence the null guard.
		if(r != null){
			r.autoXumin = check;
		}
	}

	// 人物关系显示
	void showRelate(){
		Transform tx = transform.Find ("relates");
		// The same Relate value is labelled as loyalty for own roles and as goodwill toward the
		// player's sect for others.
		if (r.SuoShu == Gangs.OUR_GANG_ID) {
			tx.Find ("relate").GetComponent<Text> ().text = "忠诚: " + r.Relate;
		} else {
			tx.Find ("relate").GetComponent<Text> ().text = "对本派好感: " + r.Relate;
		}
		showOneRelate (tx.Find ("shifu"), r.master);
		showOneRelate (tx.Find ("peiou"), r.spouse);
		showOneRelate (tx.Find ("father"), r.father);
		showOneRelate (tx.Find ("mother"), r.mother);
		showDuoRelate ("tudi", r.pupils);
		showDuoRelate ("haoyou", r.friends);
		showDuoRelate ("diren", r.enemies);
		showDuoRelate ("zinv", r.children);
	}

	/// <summary>
	/// Fills up to three slots named name1 to name3 from the list; ids past the third are ignored,
	/// and an id that getRole cannot resolve still shows its slot with a placeholder text and a
	/// null RelateItem role.
	/// </summary>
	void showDuoRelate(string name,List<int> list){
		Transform tx = transform.Find ("relates");
		for (int i = 1; i <= 3; i++) {
			Transform obj = tx.Find (name + i);
			if (i > list.Count) {
				obj.gameObject.SetActive (false);
			} else {
				Role role = Singleton<GlobalDataMgr>.Instance.getRole (list [i - 1]);
				if (role != null) {
					obj.gameObject.SetActive (true);
					obj.Find ("Text").GetComponent<Text> ().text = role.name;
					obj.GetComponent<RelateItem> ().role = role;
				} else {
					obj.gameObject.SetActive (true);
					obj.Find ("Text").GetComponent<Text> ().text = "仙逝";
					obj.GetComponent<RelateItem> ().role = null;
				}
			}
		}
	}

	/// <summary>
	/// Unlike showDuoRelate this checks roleIndex directly: an id of 0 or less gets one placeholder
	/// text, and a positive id missing from the index gets another; both clear the RelateItem role.
	/// </summary>
	void showOneRelate(Transform slot,int rid){
		if (rid > 0) {
			if (Singleton<GlobalDataMgr>.Instance.roleIndex.ContainsKey (rid)) {
				Role role = Singleton<GlobalDataMgr>.Instance.roleIndex [rid];
				slot.Find ("Text").GetComponent<Text> ().text = role.name;
				slot.GetComponent<RelateItem> ().role = role;
			} else {
				slot.Find ("Text").GetComponent<Text> ().text = "仙逝";
				slot.GetComponent<RelateItem> ().role = null;
			}
		} else {
			slot.Find ("Text").GetComponent<Text> ().text = "未知";
			slot.GetComponent<RelateItem> ().role = null;
		}
	}

	// 装备法宝显示
	public void showEquip(){
		if (r.equip == null) {
			return;
		}
		Singleton<GlobalUiMgr>.Instance.tipJs.showEquip(r.equip);
	}

	// 丹药使用
	public void chiYao(int type){
		// Each case checks stock and returns before changing anything when the pill is missing;
		// type values without a case do nothing.
		switch(type){
		case 1:
			string danyaoName = Singleton<GlobalDataMgr>.Instance.danyaoInfo[(r.grade - 1) / 3];
			if(!Singleton<GlobalStoreMgr>.Instance.consumableList.ContainsKey(danyaoName)){
				return;
			}
			int dannum = Singleton<GlobalStoreMgr>.Instance.consumableList[danyaoName];
			if(dannum <= 0){
				return;
			}
			// A break-through rate of 100 or more stops the pill from being used, so it is not
			// consumed.
			if (r.getTupo () >= 100) {
				string info = "【" + r.name + "】突破率已经无法提升";
				Singleton<GlobalUiMgr>.Instance.tipJs.showAlert (info);
				return;
			} else {
				Singleton<GlobalStoreMgr>.Instance.removeItem (danyaoName, 1, 1);
				r.addTupo (5);
				r.addRelate (5);
            }
            break;

        case 0:
            // 聚灵丹，没有时使用纳气丹
            string lname = "聚灵丹";
            int lnum = Singleton<GlobalStoreMgr>.Instance.getItemNum(1, lname);
			if(lnum < 1){
				int t = Singleton<GlobalStoreMgr>.Instance.getItemNum(1,"纳气丹");
				if(t >= 1){
					lname = "纳气丹";
					lnum = t;
				}
			}
            if (lnum <= 0)
            {
                return;
            }
            Item ldan = Singleton<GlobalStoreMgr>.Instance.preloadDic[lname];
            // Multiplies before dividing in integers, e.g. a cap of 20000 and commonValue 50 give
            // 20000 * 50 / 100 = 10000; the result is then capped per pill type.
            int lval = Singleton<GlobalDataMgr>.Instance.maxLingQi[r.grade] * ldan.commonValue / 100;
			if(lval > 15000 && lname == "聚灵丹"){
				lval = 15000;
			}
			if(lval > 50000 && lname == "纳气丹"){
				lval = 50000;
			}
            r.lingqi = r.lingqi + lval;
            r.addRelate(5);
            Singleton<GlobalStoreMgr>.Instance.removeItem(lname, 1, 1);
            break;

        case 6:
            // 洗髓丹 资质提升10点
            string xsname = "洗髓丹";
			if(Singleton<GlobalStoreMgr>.Instance.getItemNum(1,xsname) <= 0){
				return;
			}
            // initZiZhi runs before the +10 increments, which are then clamped to 100 each.
            r.initZiZhi(1,80);
            int xsval = 10;
            r.qili = r.qili + xsval;
			if(r.qili > 100){
				r.qili = 100;
			}
            r.tiZhi =r.tiZhi + xsval;
			if(r.tiZhi  > 100){
				r.tiZhi = 100;
			}
            r.xingYun = r.xingYun + xsval;
			if(r.xingYun > 100){
				r.xingYun = 100;
			}
            r.wuXing = r.wuXing + xsval;
			if(r.wuXing > 100){
				r.wuXing = 100;
			}
            r.addRelate(5);
            Singleton<GlobalStoreMgr>.Instance.removeItem(xsname, 1, 1);
            break;

        case 7:
			// 逆天丹 增加特性
			string ntname = "逆天丹";
			if(Singleton<GlobalStoreMgr>.Instance.getItemNum(1,ntname) <= 0){
				return;
			}
            r.addTexing();
            r.addRelate(5);
            Singleton<GlobalStoreMgr>.Instance.removeItem(ntname, 1, 1);
            break;
        case 9: // 续命丹
            {
                ageDanUse(r);
            }
			break;
		}
    }

	// 续命丹
	public bool ageDanUse(Role role,bool auto=false){
		string sname = "小还丹";
		int snum =  Singleton<GlobalStoreMgr>.Instance.getItemNum(1,sname);
		if(snum < 1){
			int t = Singleton<GlobalStoreMgr>.Instance.getItemNum(1,"续命丹");
			if(t >= 1){
				sname = "续命丹";
				snum = t;
			}
		} 
		if(snum <= 0){
			return false;
		}
		Item sdan = Singleton<GlobalStoreMgr>.Instance.preloadDic[sname];
		role.addRelate(5);
		role.maxAge = role.maxAge + sdan.commonValue;
		Singleton<GlobalStoreMgr>.Instance.removeItem(sdan.name, 1, 1);
		if (auto) {
			string info = "【" + role.name + "】自动使用" + sdan.name + "续命" + sdan.commonValue + "年";	
			Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NOTICE, info, false);
		}
		return true;
	}

	// 驱逐弟子
	public void quitRole(){
		// 一般弟子驱逐
		// Below work 9 the role leaves the sect with 60 less relate; otherwise it only steps down,
		// which needs at least two pupils to pass the post on.
		if (r.work < 9) {
			// Relate is reduced before quit is called on the sect, and after hiding, the pupil
			// list panel is shown.
			r.Relate = r.Relate - 60;
			Singleton<GlobalDataMgr>.Instance.gangs [r.SuoShu].quit (r);
			Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING,"【" + r.name + "】 不敢相信你的决定，愤然离开",false);
			hide ();
			Singleton<GlobalUiMgr>.Instance.pupilsJs.show (0,null);
        // 掌门退位
        }else{
			if(Singleton<GlobalDataMgr>.Instance.gangs [r.SuoShu].pupils.Count < 2){
				Singleton<GlobalUiMgr>.Instance.tipJs.showAlert ("没有人继承，先担任着吧");
				return;
			}
			// Relate is set outright to -10 rather than reduced, and the panel closes without
			// opening another.
			r.Relate = -10;
			Singleton<GlobalDataMgr>.Instance.gangs [r.SuoShu].xieRen (r);
			Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING,"【" + r.name + "】 很不情愿的交出了掌门位置",false);
			hide ();
		}
	}

	// 下一个人物
	public void next(string type = "next"){
		// Steps through tempRoleList with wrap-around, e.g. with four roles the last one's next is
		// roles[0] and the first one's previous is roles[3]; any type other than "next" steps
		// backward.
		List<Role> roles = Singleton<GlobalDataMgr>.Instance.tempRoleList;
		int size = roles.Count;
		if (size <= 1) {
			return;
		}
		int index = 0;
		Role rpl = null;
		foreach (Role t in roles) {
			// The current role is found by name, so the last entry with a matching name decides
			// rpl.
			if (r.name == t.name) {
				if (type == "next") {
					if(index == size - 1){
						rpl =  roles[0];
					}else{
						rpl =  roles[index + 1];
					}
				}else{
					if(index == 0){
						rpl =  roles[roles.Count - 1];
					}else{
						rpl =  roles[index - 1];
					}
				}
			}
			index++;
		}
		show (rpl);
	}

	// 改名
	public void gaiMing(){
		// canModify gates renaming; the input callback assigns the entered text unchanged.
		if (!r.canModify ()) {
			Singleton<GlobalUiMgr>.Instance.tipJs.showAlert ("不改，再来吃了你");
			return;
		}
		Singleton<GlobalUiMgr>.Instance.tipJs.showInput("输入新的名字",(string info)=>{
			r.name = info;
		});
	}
}
