/*
 * Runs the random yearly and monthly world events for the gangs and roles held in the
 * GlobalDataMgr singleton. eventYearMonth is the entry point: it runs per-role events for a
 * rotating slice of roleIndex, then one month-specific group of gang events, and each of those
 * further gates itself on the year number. All state (gangs, roleIndex, the commonInt counters,
 * eventIndex) is changed in place, and every outcome is reported through GlobalUiMgr.showEvent
 * with a category constant. Raids and plunders run duels through battleJs.fight, and each lost
 * duel goes to zhanBai, which takes away one of three commonInt resources.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EventHappen{


	/// <summary>
	/// Runs in month 12. Modes below 3 save ES3 keys when resource counters pass thresholds, and
	/// mode 3 counts small gangs.
	/// </summary>
	private void archiveCheck(int year){
		int gameMode = PlayerPrefs.GetInt("gameMode");
		if(gameMode < 3){
			// Only years 2, 22, 42, 62 and 82 pass. For year 22 the lingShi threshold is 22 *
			// 30000 = 660000.
			if(year < 100 && year % 20 == 2){
				if(Singleton<GlobalDataMgr>.Instance.commonInt["lingShi"] > year * 30000){
					ES3.Save<int> ("shimoney", 888);
				}
				if(Singleton<GlobalDataMgr>.Instance.commonInt["caoYao"] > 999999){
					ES3.Save<int> ("qiekenao", 999);
				}
			}
		}else if(gameMode == 3){
			//判断群架存档
			int xiao = 0;
			// xiao counts gangs with id above 1 that have at most 3 pupils. The archive tip shows
			// only when exactly 7 gangs qualify.
			foreach(KeyValuePair<int,Gangs> kv in Singleton<GlobalDataMgr>.Instance.gangs){
				Gangs g = kv.Value;
				if(g.id > 1){
					if(g.pupils.Count <= 3){
						xiao ++;
					}
				}
			}
			if(xiao == 7){
				Singleton<GlobalUiMgr>.Instance.tipJs.showArchive();
			}
		}
	}

	/**
	 * 门派结盟与混战随机事件
	 * @date 2019-10-16<br/>
	 * @param year
	 */
	private void gangsFight(int year){
		// Only years 77, 165, 253, … pass, and the caller runs it only in month 10.
		if(year%88 != 77) {
			return;
		}
		// Range's upper bound is exclusive, so a and b are gang keys 2 to 8. Equal picks end the
		// event.
		int a = UnityEngine.Random.Range(2, 9);
		int b = UnityEngine.Random.Range(2, 9);
		if(a == b){
			return;
		}
		Gangs g1 = Singleton<GlobalDataMgr>.Instance.gangs[a];
		Gangs g2 = Singleton<GlobalDataMgr>.Instance.gangs[b];
		//1 首先找盟友
		if(g1.mengyou == 0){
			// An alliance forms only when neither gang has an ally yet, and it is written on both
			// sides so each gang points at the other.
			if(g2.mengyou > 0 || g1.mengyou > 0){
				return;
			}
			g1.mengyou = g2.id;
			g2.mengyou = g1.id;
			string desc = "<" + g1.name + ">与<" + g2.name + "> 结为同盟，互不侵犯";
			Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WORLD, desc);
		}else{
			// Allied gangs never fight. A g1 that already has an ally attacks any other gang once
			// both gangs have at least 20 pupils.
			if(g1.mengyou != g2.id){
				//2 发生战斗  20人以下不打
				if(g1.pupils.Count < 20 || g2.pupils.Count < 20){
					return;
				}
				// Each pupil dies with 11 in 100 odds (values 0 to 10 of 0 to 99). Ids are
				// collected first and dead() is called only after both scans, so the pupils lists
				// are not being enumerated while roles die.
				List<int> deads = new List<int>();
				//抽取约10%弟子阵亡
				foreach(int rid in g1.pupils){
					if(UnityEngine.Random.Range(0, 100) <= 10){
						deads.Add(rid);
					}
				}
				foreach(int rid in g2.pupils){
					if(UnityEngine.Random.Range(0, 100) <= 10){
						deads.Add(rid);
					}
				}
				foreach(int rid in deads){
					Singleton<GlobalDataMgr>.Instance.roleIndex[rid].dead();
				}
				string desc = "<" + g1.name + ">与<" + g2.name + "> 爆发大规模战斗，战死" + deads.Count + "人";
				Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WORLD, desc);
			}
		}
	}


	/**
	 * 门派年度事件
	 * @date 2019-10-16<br/>
	 * @param year
	 */
	public void gangsEvent(int year){
		//掠夺行定
		this.lueDuo(year);
		//离职检测
		this.liZhi(year);
	}


	/**
	 * 天下大乱，门派友好度锐减
	 * @date 2019-10-16<br/>
	 * @param year
	 */
	private void worldBeng(int year){
		// Only years 188, 388, … pass. The message is shown before every gang with id above 1
		// loses 5 through changeWaiJiao.
		if(year % 200 != 188){
			return;
		}
		int fAdd = -5;
		string desc = "世界资源紧张，各派之间关系下降 " + fAdd;
		Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WORLD, desc);
		foreach( KeyValuePair<int, Gangs> kv in Singleton<GlobalDataMgr>.Instance.gangs){
			Gangs g = kv.Value;
			if(g.id > 1){
				g.changeWaiJiao(fAdd);
			}
		}
	}


	/**
	 * 敌对门派蛊惑弟子致使弟子忠诚度降低
	 * @date 2019-10-16<br/>
	 */
	private void gangsTaoZei(){
		// The event goes ahead only on a roll of 80 to 99, which is 20 in 100.
		int a = UnityEngine.Random.Range(0, 100);
		if(a < 80){
			return;
		}
		//先找一个敌对的门派
		foreach(KeyValuePair<int, Gangs> kv in Singleton<GlobalDataMgr>.Instance.gangs){
			Gangs g = kv.Value;
			// Only gangs with waiJiao below -20 qualify, and each passes a further 30-in-99 roll.
			// The first gang that passes lowers every one of its own pupils' Relate by 10, and the
			// scan stops there.
			if(g.id <= 1 || g.waiJiao >= -20){
				continue;
			}
			a = UnityEngine.Random.Range(1, 100);
			if(a < 70){
				continue;
			}
			//弟子忠诚度变化
			int rval = -10;
			foreach(int rid in g.pupils){
				Singleton<GlobalDataMgr>.Instance.roleIndex[rid].Relate += rval;
			}
			string desc = "<" + g.name + "> 对内蛊惑弟子，导致该门派弟子对本门好感度下降" + rval;
			Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING, desc);
			break;
		}
	}

	/**
	 * 门派挑拨离间致使外交降低
	 * @date 2019-10-16<br/>
	 */
	private void gangsFeiBang(){
		//先找一个敌对的门派
		foreach(KeyValuePair<int, Gangs> kv in Singleton<GlobalDataMgr>.Instance.gangs){
			Gangs g = kv.Value;
			// Needs a gang at waiJiao below -50 that passes a 30-in-100 roll. The outer break ends
			// the scan after that first gang even if no victim is found.
			if(g.id <= 1 || g.waiJiao >= -50){
				continue;
			}
			int a = UnityEngine.Random.Range(0, 100);
			if(a < 70){
				continue;
			}
			//在找一个低的门派
			foreach(KeyValuePair<int, Gangs> kv2 in Singleton<GlobalDataMgr>.Instance.gangs){
				Gangs g2 = kv2.Value;
				// Victims are gangs other than g with waiJiao below 80 and not exactly -100. The
				// first one that passes its 30-in-99 roll loses 10.
				if(g2.id <= 1 || g == g2 || g2.waiJiao >= 80 || g2.waiJiao == -100){
					continue;
				}
				a = UnityEngine.Random.Range(1, 100);
				//30%概率发生
				if(a < 70){
					continue;
				}
				int rval = -10;
				g2.changeWaiJiao(rval);
				string desc = "<" + g.name + ">挑拨离间，导致<" + g2.name + ">与本派关系下降" + rval;
				Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WORLD, desc);
				break;
			}
			break;
		}
	}

	/**
	 * 门派赠与道具
	 * @date 2019-10-16<br/>
	 * @param year
	 */
	private void gangsZeng(int year){
		// Years ending in 7. Unlike the other gang loops, this one has no break, so several
		// friendly gangs can send gifts in the same year.
		if(year % 10 != 7){
			return;
		}
		//找外交满足要求的门派
		foreach(KeyValuePair<int, Gangs> kv in Singleton<GlobalDataMgr>.Instance.gangs){
			Gangs g = kv.Value;
			// Needs waiJiao of at least 40 and a roll of 50 or more on 1 to 99, which is 50 in 99.
			if(g.id <= 1 || g.waiJiao < 40){
				continue;
			}
			int a = UnityEngine.Random.Range(1, 100);
			//a <50放弃
			if(a < 50){
				continue;
			}
			//先判定类型,3灵石4草药5兽丹6丹药7法宝，友好度60以上才送丹药法宝
			int type;
			// Below 60, type is 3, 4 or 5 and raises a commonInt counter. From 60 up, type is 6 or
			// 7 and adds a store item.
			if(g.waiJiao < 60){
				type = UnityEngine.Random.Range(3, 6);
			}else{
				type = UnityEngine.Random.Range(6, 8);
			}
			// The amount is 5000 to 13999. It is used only by the counter cases, and cases 6 and 7
			// ignore it.
			a = UnityEngine.Random.Range(5000, 14000);
			switch(type){
			case 3:
				string desc = "<" + g.name + ">送来了灵石" + a;
				Singleton<GlobalDataMgr>.Instance.commonInt["lingShi"] += a;
				Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WORLD, desc);
				break;
			case 4:
				desc = "<" + g.name + ">送来了草药" + a;
				Singleton<GlobalDataMgr>.Instance.commonInt["caoYao"] += a;
				Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WORLD, desc);
				break;
			case 5:
				desc = "<" + g.name + ">送来了兽丹" + a;
				Singleton<GlobalDataMgr>.Instance.commonInt["caiLiao"] += a;
				Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WORLD, desc);
				break;
			case 6:
				// pi picks tier 1 to 3 of the item table, and fi picks one entry of that tier's
				// string array.
				int pi = UnityEngine.Random.Range(1, 4);
				string[] flist = Singleton<GlobalDataMgr>.Instance.danyaoPinJie[pi];
				int fi =UnityEngine.Random.Range(0, flist.Length);

				Singleton<GlobalStoreMgr>.Instance.AddItem(flist[fi]);
				desc = "<" + g.name + ">送来了丹药 "+ flist[fi];
				Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WORLD, desc);
				break;
			case 7:
				pi = UnityEngine.Random.Range(1, 4);
				flist = Singleton<GlobalDataMgr>.Instance.fabaoInfo[pi];
				fi =UnityEngine.Random.Range(0, flist.Length);
				Singleton<GlobalStoreMgr>.Instance.AddItem(flist[fi], 2);
				desc = "<" + g.name + ">送来了法宝 "+ flist[fi];
				Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WORLD, desc);
				break;
			}
        }
    }

	/**
	 * 弟子离职检测
	 * @param year
	 */
	private void liZhi(int year){
		// Only years 18, 38, 58, … pass. Roles with work above 0 are never touched. Every branch
		// that changes membership returns or breaks right away, so the scan never goes on after a
		// change.
		if(year % 20 != 18){
			return;
		}
		foreach(KeyValuePair<int, Role> kv in Singleton<GlobalDataMgr>.Instance.roleIndex){
			Role r = kv.Value;
			if(r.work > 0){
				continue;
			}
			//本门弟子忠诚过低离开门派
			if(r.SuoShu == Gangs.OUR_GANG_ID){
				// A member of OUR_GANG_ID leaves only when Relate is below -20 and the roll lands
				// on 1 to 29, which is 29 in 99.
				if(r.Relate >= -20 || UnityEngine.Random.Range(1, 100) >= 30){
					continue;
				}
				Singleton<GlobalDataMgr>.Instance.gangs[r.SuoShu].quit(r);
				string desc = "【" + r.name + "】与现任掌门不合，离开门派，成为一名散修";
				Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING, desc);
				return;
			}
			//散修加入其他门派
			if(r.SuoShu == 0){
				// gi is 1 to 7, and a draw that equals OUR_GANG_ID skips this role. The role joins
				// first, and only a Relate of -60 or lower also costs that gang 10 waiJiao.
				int gi = UnityEngine.Random.Range(1, 8);
				if(gi == Gangs.OUR_GANG_ID){
					continue;
				}
				Gangs g = Singleton<GlobalDataMgr>.Instance.gangs[gi];
				g.join(r);
				if(r.Relate > -60){
					// This break ends the whole scan, not just this role, so a quiet join ends the
					// check for this year.
					break;
				}
				int fAdd = -10;
				g.changeWaiJiao(fAdd);
				string desc = "【" + r.name + "】加入新门派<" + g.name + ">，并诽谤本门，导致该门派对本门友好度下降" + fAdd;
				Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING, desc);
				return;
			}
			// Reached by roles the branches above did not handle. They quit their gang with
			// 9-in-99 odds.
			if(r.SuoShu >= 0 && UnityEngine.Random.Range(1, 100) < 10){
				Singleton<GlobalDataMgr>.Instance.gangs[r.SuoShu].quit(r);
				return;
			}
		}
	}

	/**
	 * 鬼王宗同化其他门派弟子
	 */
	private void guiSha(){
		// The value is 1 to 8. A 1 means 鬼王宗 (key 100) raids the player sect, and 2 to 8
		// pick a sect to lose pupils.
		int a = UnityEngine.Random.Range(1, 9);
		if(a == 1){
			// gangs[100] attacks the player's gang through the full duel sequence in fightBy.
			fightBy(Singleton<GlobalDataMgr>.Instance.gangs[100]);
			return;
		}
		Gangs g = Singleton<GlobalDataMgr>.Instance.gangs[a];
		if(g.pupils.Count == 0){
			return;
		}
		List<int> deads = new List<int>();
		// Ids are collected at 11 in 100 per pupil before any dead() call. No message is shown
		// when nobody is picked.
		foreach(int rid in g.pupils){
			if(UnityEngine.Random.Range(0, 100) <= 10){
				deads.Add(rid);
			}
		}
		if(deads.Count < 1){
			return;
		}
		foreach(int rid in deads){
			Singleton<GlobalDataMgr>.Instance.roleIndex[rid].dead();
		}
		string desc = "鬼王宗与<" + g.name + "> 爆发大规模战斗，同化了" + deads.Count + "人";
		Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WORLD, desc);
	}

	/**
	 * 敌对门派突袭本门，双方弟子轮流对战
	 * @param g
	 */
	private void fightBy(Gangs g){
		// Enemy fighters come from getZhanShi(5, 0.6f). With none, the raid is not announced at
		// all.
		List<Role> enemies = g.getZhanShi(5, 0.6f);
		if(enemies.Count < 1){
			return;
		}
		string desc = "<" + g.name + "> 对本门发动突袭";
		Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING, desc);
		List<Dictionary<string, string>> logs = new List<Dictionary<string, string>>();
		int ei = 0;
		Gangs our = Singleton<GlobalDataMgr>.Instance.gangs[Gangs.OUR_GANG_ID];
		int pi = 0;
		// Our pupils (by pi) and enemies (by ei) meet in list order until either side runs out. pi
		// and ei change only inside the fight callback, so the loop moves forward only if fight
		// runs the callback before it returns.
		while(pi < our.pupils.Count && ei < enemies.Count){
			Role zhanshi = Singleton<GlobalDataMgr>.Instance.roleIndex[our.pupils[pi]];
			//状态不佳的弟子不出战
			if(zhanshi.battleStatus < 0.4){
				pi ++;
				continue;
			}
			Dictionary<string, int> param = new Dictionary<string, int>();
			param["player"] = zhanshi.id;
			param["enemy"] = enemies[ei].id;
			param["showDetail"] = 0;
			Singleton<GlobalUiMgr>.Instance.battleJs.fight(param, new BattleSystemQuick.FightResult((Dictionary<string, string> data) => {
				if(data["win"] == "1"){
					//胜者血量不足一半则换人
					if(float.Parse(data["pchp"]) / float.Parse(data["pmhp"]) < 0.5){
						pi ++;
					}
					ei ++;
				}else{
					// Every lost duel calls zhanBai, so one raid can strip resources several
					// times. A loser is always replaced, and the enemy is replaced only if it
					// ended below half health.
					zhanBai(zhanshi);
					if(float.Parse(data["echp"]) / float.Parse(data["emhp"]) < 0.5){
						ei ++;
					}
					pi ++;
				}
				logs.Add(data);
			}));
		}
		if(logs.Count <= 0){
			desc = "并未发生战斗";
			Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NORMAL, desc);
			return;
		}
		// logId is the list index the new log receives, because it is read before Add. The fight
		// event text refers to the log by that index.
		int logId = Singleton<GlobalBattleMgr>.Instance.tuxiHistoryLog.Count;
		Singleton<GlobalBattleMgr>.Instance.tuxiHistoryLog.Add(logs);
		desc = "fight-2-" + logId;
		Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_FIGHT, desc);
	}

	/**
	 * 敌对门派突袭
	 * @param year
	 */
	private void tuXi(int year){
		// Runs in month 3 of years 1, 6, 11, …. Mode 4 swaps the raid for guiSha.
		if(year % 5 != 1){
			return;
		}
		if(PlayerPrefs.GetInt("gameMode") == 4){
			guiSha();
			return;
		}
		// Raids happen only when our gang has more than 5 pupils. The attacker is the first gang
		// with waiJiao below -70 that passes a 30-in-99 roll.
		if(Singleton<GlobalDataMgr>.Instance.gangs[Gangs.OUR_GANG_ID].pupils.Count > 5){
			Gangs g = null;
			foreach(KeyValuePair<int, Gangs> kv in Singleton<GlobalDataMgr>.Instance.gangs){
				if(kv.Value.id > 1 && kv.Value.waiJiao < -70 && UnityEngine.Random.Range(1, 100) >= 70){
					g = kv.Value;
					break;
				}
			}
			if(g == null){
				return;
			}
			fightBy(g);
		}
	}

	/**
	 * 敌对门派掠夺本门领地
	 * @param year
	 */
	private void lueDuo(int year){
		// Odd years only, called from gangsEvent in month 7.
		if(year % 2 != 1){
			return;
		}
		Role enemy = null;
		foreach(KeyValuePair<int, Gangs> kv in Singleton<GlobalDataMgr>.Instance.gangs){
			// The first hostile gang that passes its roll ends the scan, even when getZhanShi(1,
			// 0.8f) returns no fighter and the plunder is then dropped.
			if(kv.Value.id > 1 && kv.Value.waiJiao < 0 && UnityEngine.Random.Range(1, 100) >= 70){
				List<Role> list = kv.Value.getZhanShi(1, 0.8f);
				if(list.Count > 0){
					enemy = list[0];
				}
				break;
			}
		}
		if(enemy == null){
			return;
		}
		Role yingZhan = null;
		List<Role> ours = Singleton<GlobalDataMgr>.Instance.gangs[Gangs.OUR_GANG_ID].getZhanShi(1, 0.6f);
		if(ours.Count != 0){
			yingZhan = ours[0];
		}
		// The enemy gang is looked up from the fighter's SuoShu, not from the loop variable.
		Gangs g = Singleton<GlobalDataMgr>.Instance.gangs[enemy.SuoShu];
		string desc = "<" + g.name + "> 对我方领地进行掠夺";
		Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NORMAL, desc);
		if(yingZhan == null){
			desc = "无人应战";
			Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NORMAL, desc);
			return;
		}
		Dictionary<string, int> param = new Dictionary<string, int>();
		param["player"] = yingZhan.id;
		param["enemy"] = enemy.id;
		param["showDetail"] = 0;
		param["type"] = BattleSystemQuick.BATTALE_TYPE_NORMAL;
		// The callback reuses the captured desc. It always posts the fight log link first, then
		// either the win message or the resource loss from zhanBai.
		Singleton<GlobalUiMgr>.Instance.battleJs.fight(param, new BattleSystemQuick.FightResult((Dictionary<string, string> data) => {
			desc = "fight-1-" + data["logId"];
			Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_FIGHT, desc);
			if(data["win"] == "1"){
				desc = "本门弟子【" + yingZhan.name + "】击退来犯敌人";
				Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_GOOD, desc);
				return;
			}
			zhanBai(yingZhan);
		}));
	}

	/**
	 * 战败后本门资源被掠夺
	 * @param r
	 */
	private void zhanBai(Role r){
		int[] types = new int[]{3, 4, 5};
		// type is 3, 4 or 5, and each picks one commonInt counter to drain.
		int type = types[UnityEngine.Random.Range(0, types.Length)];
		int val = Singleton<GlobalUiMgr>.Instance.menpaiJs.getLueDuoValue(r);
		int lv = 0;
		if(Singleton<GlobalDataMgr>.Instance.commonInt.ContainsKey("challengeLv")){
			lv = Singleton<GlobalDataMgr>.Instance.commonInt["challengeLv"];
		}
		switch(type){
		case 3:
			// The extra loss uses integer division before multiplying. With lingShi 120000 and lv
			// 2, the extra is 120000 / 1200 * 2 = 200. It is 0 when challengeLv is absent.
			val += Singleton<GlobalDataMgr>.Instance.commonInt["lingShi"] / 1200 * lv;
			// The loss is capped at the current stock, so the counter never goes below zero here.
			if(val > Singleton<GlobalDataMgr>.Instance.commonInt["lingShi"]){
				val = Singleton<GlobalDataMgr>.Instance.commonInt["lingShi"];
			}
			// lingShi is reduced through RedMoney, while the other two counters are reduced
			// directly.
			Singleton<GlobalDataMgr>.Instance.RedMoney(val);
			if(val > 0){
				string desc = "灵石 -" + val;
				Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING, desc);
			}
			break;
		case 4:
			val += Singleton<GlobalDataMgr>.Instance.commonInt["caoYao"] / 1200 * lv;
			if(val > Singleton<GlobalDataMgr>.Instance.commonInt["caoYao"]){
				val = Singleton<GlobalDataMgr>.Instance.commonInt["caoYao"];
			}
			Singleton<GlobalDataMgr>.Instance.commonInt["caoYao"] -= val;
			if(val > 0){
				string desc = "草药 -" + val;
				Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING, desc);
			}
			break;
		case 5:
			val += Singleton<GlobalDataMgr>.Instance.commonInt["caiLiao"] / 1200 * lv;
			if(val > Singleton<GlobalDataMgr>.Instance.commonInt["caiLiao"]){
				val = Singleton<GlobalDataMgr>.Instance.commonInt["caiLiao"];
			}
			Singleton<GlobalDataMgr>.Instance.commonInt["caiLiao"] -= val;
			if(val > 0){
				string desc = "兽丹 -" + val;
				Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING, desc);
			}
			break;
		}
	}

	/**
	 * 门派内部新世代
	 */
	private void shengYu(){
		Gangs gang = Singleton<GlobalDataMgr>.Instance.gangs[Gangs.OUR_GANG_ID];
		int a = UnityEngine.Random.Range(0, 100);
		//弟子过多禁止繁衍孩子
		if(a < 80 || gang.pupils.Count >= 30){
			return;
		}
		//从弟子中找一对男女夫妻
		Role father = null;
		Role mother = null;
		foreach(int rid in gang.pupils){
			Role r1 = Singleton<GlobalDataMgr>.Instance.roleIndex[rid];
			// Both spouses must belong to our gang. r1 must have fewer than 3 children and a
			// gender other than 0, and it becomes the father. Each candidate then passes a
			// 90-in-99 roll.
			if(r1.SuoShu != Gangs.OUR_GANG_ID || r1.spouse <= 0){
				continue;
			}
			Role r2 = Singleton<GlobalDataMgr>.Instance.getRole(r1.spouse);
			if(r2 == null || r2.SuoShu != Gangs.OUR_GANG_ID){
				continue;
			}
			if(r1.children.Count >= 3 || r1.gender == 0){
				continue;
			}
			
			a = UnityEngine.Random.Range(1, 100);
			if(a < 10){
				continue;
			}
			father = r1;
			mother = r2;
			break;
		}

		if(father == null){
			return;
		}

		Role r = new Role();
		r.initData();
		r.age = 1;
		r.grade = 0;
		int inc = 0;
		// Gangs with this comeFrom value add 10 to each inherited stat.
		if(gang.comeFrom == "迦蓝"){
			inc = 10;
		}
		//15%属性继承
		double rr = 0.15;
		// Each stat gets 15% of both parents' values, truncated, on top of the initData value, and
		// is then capped at 100. Parents with qili 60 and 40 add 9 + 6 = 15.
		r.qili += (int)(father.qili * rr + mother.qili*rr) + inc;
		if(r.qili > 100){
			r.qili = 100;
		}
		r.tiZhi += (int)(father.tiZhi * rr + mother.tiZhi*rr) + inc;
		if(r.tiZhi > 100){
			r.tiZhi = 100;
		}
		r.xingYun += (int)(father.xingYun * rr + mother.xingYun*rr) + inc;
		if(r.xingYun > 100){
			r.xingYun = 100;
		}
		r.wuXing += (int)(father.wuXing * rr + mother.wuXing*rr) + inc;
		if(r.wuXing > 100){
			r.wuXing = 100;
		}
		// setRoleId must come before the parents' children lists are updated, since those lists
		// store r.id.
		Singleton<GlobalDataMgr>.Instance.setRoleId(r);
		r.father = father.id;
		r.mother = mother.id;
		father.children.Add(r.id);
		mother.children.Add(r.id);
		// The child joins the gang at key -1, not the parents' gang.
		Singleton<GlobalDataMgr>.Instance.gangs[-1].join(r);
		string desc = "【" + father.name + "】与【" + mother.name + "】生下了孩子【" + r.name +"】";
		Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_GOOD, desc);
 	}

	/**
	 * 门派结盟事件
	 * @date 2019-10-16<br/>
	 */
	private void gangsJieMeng(int year){
		// Only years 23, 73, 123, … pass. The first gang with id above 1 that rolls 90 to 99 (10
		// in 99) gains 3, and the scan stops.
		if(year%50 != 23) {
			return;
		}
		foreach( KeyValuePair<int, Gangs> kv in Singleton<GlobalDataMgr>.Instance.gangs){
			Gangs g = kv.Value;
			if(g.id <= 1){
				continue;
			}
			int a = UnityEngine.Random.Range(1, 100);
			//10%概率
			if(a < 90){
				continue;
			}
			int rr = 3;
			g.changeWaiJiao(rr);
			string desc = "<" + g.name + "> 希望与本门进一步改善关系，友好度提升 " + rr;
			Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WORLD, desc);
			break;
		}
	}

	/**
	 * 外出事件池
	 * @date 2019-09-23
	 * @param year
	 */
	public void eventYearMonth(int year , int month){
		// eventIndex is a cursor that resumes where the previous month stopped and wraps to 0 once
		// it reaches the role count.
		int startI = Singleton<GlobalDataMgr>.Instance.eventIndex;
		int totalN = Singleton<GlobalDataMgr>.Instance.roleIndex.Count;
		if(startI >= totalN){
			startI = 0;
		}
		int sum = 0;
		int num = 10;
		//每月只处理一部分角色
		if(num > totalN/3){
			num = totalN/3;
		}
		foreach(KeyValuePair<int, Role> kv in Singleton<GlobalDataMgr>.Instance.roleIndex){
			if(sum < startI){
				sum ++;
				continue;
			}
			// Roles at positions startI through startI + num are processed, which is num + 1
			// roles. With 30 roles and startI 0, positions 0 to 10 run and eventIndex becomes 11.
			if(sum - num > startI){
				break;
			}
			//开始拉取范围内的角色。进行随机
			Role r = kv.Value;
			roleEvent(r);
			// ourRoleEvent runs only for members of our gang, after the shared roleEvent.
			if(r.SuoShu == Gangs.OUR_GANG_ID){
				ourRoleEvent(r);
			}
			sum ++;
		}
		Singleton<GlobalDataMgr>.Instance.eventIndex = sum;
		// Months 1 and 11 have no gang event, and the called methods apply their own year filters.
		switch(month){
		case 2:
			zhaoMu(year);
			break;
		case 3:
			tuXi(year);
			break;
		case 4:
			if(year % 20 == 7){
				gangsFeiBang();
			}
			break;
		case 5:
			gangsTaoZei();
			gangsZeng(year);
			break;
		case 6:
			shengYu();
			break;
		case 7:
			gangsEvent(year);
			break;
		case 8:
			gangsJieMeng(year);
			break;
		case 9:
			worldBeng(year);
			break;
		case 10:
			gangsFight(year);
			break;
		case 12:
			archiveCheck(year);
			break;
		}
	}
	
	/**
	 * 定点招募
	 * 每5年，除了玩家所有门派都会招募一名一代弟子
	 */
	public void zhaoMu(int year){
		// Runs in month 2 of years 3, 8, 13, ….
		if(year % 5 != 3){
			return;
		}
		foreach(KeyValuePair<int, Gangs> kv in Singleton<GlobalDataMgr>.Instance.gangs){
			if(kv.Value.isDead == false && kv.Value.id != Gangs.MONSTER_NEST_ID){
				// The 35-pupil cap is skipped for OUR_GANG_ID. Dead gangs and MONSTER_NEST_ID get
				// nobody, and neither does any key of 1 or below.
				if(kv.Value.pupils.Count >= 35 && kv.Key != Gangs.OUR_GANG_ID){
					continue;
				}
				if(kv.Key > 1){
					Role r=new Role();
					r.initData();
					Singleton<GlobalDataMgr>.Instance.setRoleId(r);
					kv.Value.join(r);
				}
			}
		}
	}

	/**
	 * 处理弟子事件
	 * 弟子的事件分为外部的事情以及自己的事情
	 * @param r
	 */
	public void roleEvent(Role r){
		//好友
		if(UnityEngine.Random.Range(0, 1000) <20){
			Role r0 = null;
			if(r.teXing.Contains("孤僻")){
				return;
			}
			if(r.friends.Count >= 3){
				return;
			}
			foreach(KeyValuePair<int, Role> kv in Singleton<GlobalDataMgr>.Instance.roleIndex){
				Role r2 = kv.Value;
				if(r == r2){
					continue;
				}
				if(r2.friends.Count >= 3){
					continue;
				}
				if(r2.teXing.Contains("孤僻")){
					continue;
				}
				//必须索引没有关系
				if(r.friends.Contains(r2.id) || r.enemies.Contains(r2.id) || r.pupils.Contains(r2.id) || r2.pupils.Contains(r.id) || r.spouse == r2.id){
					continue;
				}
				if(r.SuoShu == r2.SuoShu){
					continue;
				}
				//10%概率发生
				if(UnityEngine.Random.Range(0, 100) > 10){
					continue;
				}
				r0 = r2;
				break;
			}
			if(r0 == null){
				return;
			}
			// The link is added on both roles so the relation stays symmetric.
			r.friends.Add(r0.id);
			r0.friends.Add(r.id);
			//好友事件级别设低
			if(r.SuoShu == Gangs.OUR_GANG_ID || r0.SuoShu == Gangs.OUR_GANG_ID){
				string s = "【" + r.name +"】与【" + r0.name + "】相谈甚欢，成为好友";
				Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_GOOD, s);
			}
			return;
		}
		//仇人
		if(UnityEngine.Random.Range(0, 1000) <20){
			Role r0 = null;
			if(r.enemies.Count >= 3){
				return;
			}
			if(r.teXing.Contains("圆滑")){
				return;
			}
			//找到一个可以结仇的人
			foreach(KeyValuePair<int, Role> kv in Singleton<GlobalDataMgr>.Instance.roleIndex){
				Role r2 = kv.Value;
				if(r == r2){
					continue;
				}
				if(r2.enemies.Count >= 3){
					continue;
				}
				if(r2.teXing.Contains("圆滑")){
					continue;
				}
				if(r.SuoShu == r2.SuoShu){
					continue;
				}
				//必须索引没有关系
				if(r.friends.Contains(r2.id) || r.enemies.Contains(r2.id) || r.pupils.Contains(r2.id) || r2.pupils.Contains(r.id) || r.spouse == r2.id){
					continue;
				}
				//10%概率发生
				if(UnityEngine.Random.Range(0, 100) > 10){
					continue;
				}
				r0 = r2;
				break;
			}
			if(r0 == null){
				return;
			}
			r.enemies.Add(r0.id);
			r0.enemies.Add(r.id);
			if(r.SuoShu == Gangs.OUR_GANG_ID || r0.SuoShu == Gangs.OUR_GANG_ID){
				string s = "【" + r.name +"】与【" + r0.name + "】在历练中为战利起争执，结下梁子";
				Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NORMAL, s);
			}
			return;
		}
		//道具
		if(r.SuoShu >= 0 && UnityEngine.Random.Range(0, 1000) <30){
			// Our roles holding any non-null equip skip this. Other roles keep any existing equip,
			// and only an empty one is filled.
			if(r.equip != null && r.SuoShu == Gangs.OUR_GANG_ID){
				return;
			}
			// The table tier is grade / 6 in integer division, so grade 13 reads fabaoInfo[2].
			string[] flist = Singleton<GlobalDataMgr>.Instance.fabaoInfo[r.grade/6];
			int fi =UnityEngine.Random.Range(0, flist.Length);
			if(string.IsNullOrEmpty(r.equip)){
				r.equip = flist[fi];
			}
			if(r.SuoShu == Gangs.OUR_GANG_ID){
				string s = "【" + r.name + "】 探索遗迹发现法宝 "+ r.equip;
				Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_GOOD, s);
			}
			return;
		}
		
	}

	/**
	 * 处理本门弟子的事件
	 * @param r
	 */
	public void ourRoleEvent(Role r){
		//反噬自伤
		int weight = 18;
		//非酋属性
		weight +=r.getCommontValue("非酋");
		// Chances are per mille and raised by trait values. The backlash needs lingqi above 1000
		// and sets it to 0, and each event that fires ends the method.
		if(r.lingqi > 1000 && UnityEngine.Random.Range(0, 1000) < weight){
			r.lingqi = 0;
			string s = "【" + r.name + "】 在闭关时受心魔反噬，灵气透支掏空";
			Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING, s);
			return;
		}
        //欧皇突破率增加
		weight = 20;
		weight += r.getCommontValue("欧皇血统");
		if(UnityEngine.Random.Range(0, 1000) < weight){
			string s = "【" + r.name + "】 在闭关时突然顿悟,突破率提升";
			Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_GOOD, s);
			r.addTupo(10);
			return;
		}
		//遭遇仇人
		if(r.enemies.Count > 0 && (r.maxAge-r.age) < 10 && UnityEngine.Random.Range(0, 1000) < 30){
			foreach(int temId in r.enemies){
				Role temRole = Singleton<GlobalDataMgr>.Instance.getRole(temId);
				if(temRole != null && (temRole.grade - r.grade) >= -1){
					string s = "【" + r.name + "】受到仇人【" + temRole.name + "】偷袭，拼命杀出包围";
					Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NORMAL, s);
					//并且大败
					r.zhanBai();
					break;
				}
			}
			return;
		}
		//双修
		if(UnityEngine.Random.Range(0, 1000) < 20 && r.spouse > 0){
			Role r2 = Singleton<GlobalDataMgr>.Instance.getRole(r.spouse);
			if(r2 == null){
				return;
			}
			// lingqi gains the larger of itself and 1000, so 400 becomes 1400 and 3000 becomes
			// 6000.
			int t = r.lingqi;
			if(t < 1000){
				t = 1000;
			}
			r.lingqi += t;
			string s = "【" + r.name + "】在双修后灵气大增";
			Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_GOOD, s);
			// This branch is tried only when the one above did not match. It needs the trait and
			// work other than 9. Each other pupil not in work 9 then loses 5 Relate with 20-in-100
			// odds, with one message each.
			return;
		}else if(r.teXing.Contains("二五仔") && r.work != 9 && UnityEngine.Random.Range(0, 1000) < 100){
			//二五仔蛊惑其他弟子降低忠诚度
			foreach(int rid in Singleton<GlobalDataMgr>.Instance.gangs[Gangs.OUR_GANG_ID].pupils){
				Role r2 = Singleton<GlobalDataMgr>.Instance.roleIndex[rid];
				if(r.id == r2.id || r.work == 9 || r2.work == 9){
					continue;
				}
				if(UnityEngine.Random.Range(0, 100) < 80){
					continue;
				}
				int t = 5;
				string s = "【" + r2.name + "】受到蛊惑，忠诚度降低" + t;
				Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NORMAL, s);
				r2.Relate -= t;
			}
			// Roles with Relate of at least 80 give 5 Relate to each friend, pupil and child that
			// getRole finds. The message appears only if at least one was found.
			return;
		}else if(r.Relate >= 80 && UnityEngine.Random.Range(0, 1000) < 50){
			//忠诚弟子对好友，徒弟，子女忠诚度提升
			int t = 5;
			bool hasDo = false;
			foreach(int rid in r.friends){
				Role r2 = Singleton<GlobalDataMgr>.Instance.getRole(rid);
				if(r2 != null){
					r2.Relate += t;
					hasDo = true;
				}
			}
			foreach(int rid in r.pupils){
				Role r2 = Singleton<GlobalDataMgr>.Instance.getRole(rid);
				if(r2 != null){
					r2.Relate += t;
					hasDo = true;
				}
			}
			foreach(int rid in r.children){
				Role r2 = Singleton<GlobalDataMgr>.Instance.getRole(rid);
				if(r2 != null){
					r2.Relate += t;
					hasDo = true;
				}
			}
			if(hasDo){
				string s = "【" + r.name + "】到处宣传本门福利，使其好友，徒弟，子女忠诚提升" + t;
				Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_GOOD, s);
			}
			return;
		}
	}
}
