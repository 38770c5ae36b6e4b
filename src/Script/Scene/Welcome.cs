/*
 * Drives the start screen: it loads an existing save or shows the mode panel, then the creation
 * panel where a starting gang is picked and the player's gang is named. beginGame resets global
 * data and builds the gangs: eight main gangs with ids 1 to 8, each with a fresh leader, a gang 0
 * named 散修, and a gang -1 carrying the entered name. With type 101 it also adds a preset role to
 * the gang at Gangs.OUR_GANG_ID. The dropdown index kept in comeFrom links dropDownChange's tip
 * text to the gang beginGame puts first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Script.Scene;
namespace Script.Scene
{
    public class Welcome : BaseUI
    {
        /// <summary>
        /// Indexes both the tip array and the gang name array, so both must list the gangs in the
        /// same order; it stays 0 until dropDownChange runs.
        /// </summary>
        int comeFrom = 0;
        public void showMenu(bool first = false)
        {
            // Only a first call tries to load a save, and if one loads the welcome panels are
            // never shown.
            if (first)
            {
                var hasSave = Singleton<GlobalSaveMgr>.Instance.LoadGame();
                if (hasSave) {
                    return;
                }
            }
            gameObject.SetActive(true);
            transform.Find("mode").gameObject.SetActive(true);
            transform.Find("create").gameObject.SetActive(false);
        }

        public void hideMode() {
            transform.Find("mode").Find("weiwu").gameObject.SetActive(false);
        }
        public void selectMode(int type)
        {
            // Stores the chosen mode in PlayerPrefs, then swaps the mode panel for the creation
            // panel.
            PlayerPrefs.SetInt("gameMode",type);
            transform.Find("mode").gameObject.SetActive(false);
            transform.Find("create").gameObject.SetActive(true);
        }
        public void dropDownChange(int value)
        {
            comeFrom = value;
            // Eight tips, one for each entry of originGang in beginGame; a value outside 0–7
            // throws.
            string[] gangTips = new string[]{"幻岛拥有奇幻阵法，战斗中拥有10%额外闪避加成，挑战3后追加闪避回复：每次闪避回复8%生命",
                "乐善好施，与其他门派关系成长快50%，战斗开始时出发无忧秘术，不会受到任何伤害，反转所有状态，持续5s",
                "嗜血的门派，有特殊秘术，战斗中敌人的血量消耗，在战斗后会转为自身修炼的灵气，挑战3后追加渴血：生命值越低，附加吸血率越高，最高100%",
                "战胜对手有8%概率偷学到他的随机功法，功法栏满了就不会再学,可额外偷取1个技能",
                "弟子采集灵草快30%，炼丹成功率提升20%，战斗开场服用丹鼎秘药，攻击/防御/暴击/抗爆/命中提升20%，持续20s",
                "弟子获取兽丹快30%，炼器成功率提升20%。战斗时，攻击附加技能概率提升10%，被攻击附加技能概率减少10%",
                "由各种家族组成的门派，讲究后代培养，培养出弟子各资质额外提高10点。力量体质对攻击/防御/生命有额外加成，最高30%",
                "对五行灵根研究的门派，战斗中全属性加15%,使用属性攻击时，使该属性抗性+100%，持续20s"
            };
            transform.Find("create").Find("texing").GetComponent<Text>().text = "门派特性：" + gangTips[value];
        }
        public void rewardCallback()
        {
            // If the current Login.GetTimeStamp value is less than 10 above the one stored under
            // guanggao, a value is saved under guangergaozhi and the game starts as type 1,
            // without the preset role. Otherwise it starts as type 101.
            if((int)Login.GetTimeStamp() - PlayerPrefs.GetInt("guanggao") < 10)
            {
                ES3.Save("guangergaozhi", 777);
                this.beginGame(1);
                return;
            }
            this.beginGame(101);
        }
        public void mianShua()
        {
            this.beginGame(101);
        }
        public void beginGame(int type)
        {
            InputField inputField = transform.Find("create").Find("InputField").GetComponent<InputField>();

            string name = inputField.text;

            // An empty name stops here, before any global data is reset.
            if(name == "")
            {
                Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("请输入门派名字");
                return;
            }
            // Both stores are re-initialised before gangs and leaders are added with
            // Dictionary.Add, which throws if an id is already present.
            Singleton<GlobalDataMgr>.Instance.initData();
            Singleton<GlobalStoreMgr>.Instance.initSelf();
            // The chosen gang goes first and the rest keep their order. With comeFrom 2 the list
            // is 血煞殿, 幻岛, 无忧谷, 幽冥府, 丹鼎阁, 器宗, 迦蓝, 五行门, so 血煞殿 gets id 1.
            string[] originGang = new string[] { "幻岛","无忧谷","血煞殿","幽冥府","丹鼎阁","器宗","迦蓝","五行门"};
            string realGang = originGang[comeFrom];
            List<string> gangs = new List<string>();
            gangs.Add(realGang);
            foreach(var item in originGang)
            {
                if(item!= realGang)
                    gangs.Add(item);
            }
            for (int i =0; i< 8;i++)
            {
                Gangs newGang = new Gangs();
                newGang.pupils = new List<int>();
                newGang.id = i + 1;
                newGang.name = gangs[i];
                newGang.comeFrom = newGang.name;
                Singleton<GlobalDataMgr>.Instance.gangs.Add(newGang.id, newGang);

                // Each leader's id equals its gang's id, and only the leader of gang 1 gets Relate
                // 100.
                Role leader = new Role();
                leader.initData();
                leader.id = i + 1;
                if(leader.id == 1)
                {
                    leader.Relate = 100;
                }
                newGang.join(leader);
                newGang.master = leader.id;
                newGang.renMing(leader,9);
                Singleton<GlobalDataMgr>.Instance.roleIndex.Add(leader.id, leader);
            }
            // The gang at Gangs.OUR_GANG_ID takes the entered name, while its comeFrom keeps the
            // original gang name.
            Gangs defGang = Singleton<GlobalDataMgr>.Instance.gangs[Gangs.OUR_GANG_ID];
            defGang.name = name;

            Gangs sanXiuGang = new Gangs();
            sanXiuGang.pupils = new List<int>();
            sanXiuGang.id = 0;
            sanXiuGang.name = "散修";
            Singleton<GlobalDataMgr>.Instance.gangs.Add(sanXiuGang.id, sanXiuGang);


            // Gang -1 also carries the entered name; EventLogic puts roles from 婴儿 events into it.
            Gangs newGangs = new Gangs();
            newGangs.pupils = new List<int>();
            newGangs.id = -1;
            newGangs.name = name;
            Singleton<GlobalDataMgr>.Instance.gangs.Add(newGangs.id, newGangs);

            inputField.text = "";
            Singleton<GlobalUiMgr>.Instance.changeTimeStatus(1);
            this.gameObject.SetActive(false);
            

            // Only type 101 adds this role: stats of 70, one random trait from each of three
            // pools, and a single starting skill. It then gets an id from setRoleId and joins the
            // gang at Gangs.OUR_GANG_ID.
            if (type == 101)
            {
                Role me = new Role();
                me.initData();
                me.tiZhi = 70;
                me.wuXing = me.xingYun = me.qili = 70;
                me.teXing = new List<string>();
                string[] teXingPool1 = new string[] { "嗜血", "天纵之才", "狂暴", "快男" };
                me.teXing.Add(teXingPool1[UnityEngine.Random.Range(0, teXingPool1.Length)]);
                string[] teXingPool2 = new string[] { "倾国倾城","勇武", "反击大师" };
                me.teXing.Add(teXingPool2[UnityEngine.Random.Range(0, teXingPool2.Length)]);
                string[] teXingPool3 = new string[] { "快速启动", "持久", "暗杀者" };
                me.teXing.Add(teXingPool3[UnityEngine.Random.Range(0, teXingPool3.Length)]);
                me.skills = new List<string>();
                me.skills.Add("连射箭");
                Singleton<GlobalDataMgr>.Instance.setRoleId(me);
                defGang.join(me);
            }
            
        }
    }
}
