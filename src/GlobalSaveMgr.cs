/*
 * Moves the whole game state between the live managers and a SaveStruct snapshot. createStruct
 * gathers the state from GlobalDataMgr, GlobalStoreMgr, GlobalSetting and PlayerPrefs. The
 * snapshot is then written to an ES3 slot or serialized to AES-encrypted JSON for cloud upload.
 * loadStruct reverses this: it checks the account name on non-file loads, fills defaults for
 * fields a save may lack, then calls changeTimeStatus(1) and hides the welcome screen. LoadGame
 * reads an encrypted file at savePath while the loadOld preference is 0 and the file exists, and
 * reads the ES3 "cundang.es3" slot otherwise.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GlobalSaveMgr : Singleton<GlobalSaveMgr>
{

    //存档变量的存储
    private class SaveStruct{
        /// <summary>
        /// Field names are the serialized keys for both JSON and ES3, so renaming a field stops
        /// existing saves from filling it.
        /// </summary>
        public Dictionary<int, Role> roleIndex;
        public Dictionary<int, Gangs> gangs;
        public List<Role> newDizi;
        public Dictionary<string, int> commonInt;
        public Dictionary<string, int> ItemList;
        public Dictionary<string, int> equipList;
        public Dictionary<string, int> consumableList;
        public Dictionary<string, int> otherList;
        public int settingSort;
        public int gameMode;
        public string userId;
        public Dictionary<int, int> levels;
        public int leftTime;
        public int CurBossId;
        public bool defeated;
        public Script.Model.MonsterNestData nestData;
        public Dictionary<int, Script.Model.EventEntity> events;
    }


    public string savePath;
    public string filePath;

    //下载云存档
    public void downString(string input)
    {
        // Inverse of getUpString. It goes through the account check, so a save made under another
        // nickname is rejected.
        input = Utils.AES.Decrypt(input);
        SaveStruct save = (SaveStruct)JsonConvert.DeserializeObject(input, typeof(SaveStruct));
        loadStruct(save);//从字符串得到存档
    }

    public string getUpString()
    {
        return Utils.AES.Encrypt(JsonConvert.SerializeObject(createStruct()));
    }

    //从变量中得到存档结构
    private SaveStruct createStruct()
    {
        // The snapshot holds the same collection objects the managers use, not copies, and its
        // callers serialize it right away.
        SaveStruct save = new SaveStruct();
        save.roleIndex = Singleton<GlobalDataMgr>.Instance.roleIndex;
        save.gangs = Singleton<GlobalDataMgr>.Instance.gangs;
        save.newDizi = Singleton<GlobalDataMgr>.Instance.newDizi;
        save.commonInt = Singleton<GlobalDataMgr>.Instance.commonInt;
        save.ItemList = Singleton<GlobalStoreMgr>.Instance.ItemList;
        save.equipList = Singleton<GlobalStoreMgr>.Instance.equipList;
        save.consumableList = Singleton<GlobalStoreMgr>.Instance.consumableList;
        save.otherList = Singleton<GlobalStoreMgr>.Instance.otherList;
        save.settingSort = Singleton<GlobalSetting>.Instance.pulilsSort;
        save.userId = PlayerPrefs.GetString("nickname");
        save.gameMode = PlayerPrefs.GetInt("gameMode");
        save.levels = Singleton<GlobalDataMgr>.Instance.bossData.levels;
        save.leftTime = Singleton<GlobalDataMgr>.Instance.bossData.leftTime;
        save.CurBossId = Singleton<GlobalDataMgr>.Instance.bossData.CurBossId;
        save.defeated = Singleton<GlobalDataMgr>.Instance.bossData.defeated;
        save.nestData = Singleton<GlobalDataMgr>.Instance.nestData;
        save.events = Singleton<GlobalDataMgr>.Instance.events;
        return save;
    }


    //存储到本地存档
    public void SaveGame()
    {
        // SaveGame and LoadGame share the "cundang.es3" slot, while saveLocal and loadLocal use
        // "localSave.es3".
        ES3.Save<SaveStruct>("myData", createStruct(), "cundang.es3");
    }

    public void saveLocal()
    {
        ES3.Save<SaveStruct>("myData", createStruct(), "localSave.es3");
        Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("保存成功");
    }
    //存档读取
    private bool loadStruct(SaveStruct save, bool old = false)
    {
        if(!old)
        {
		    // The check runs before any field is assigned, so a rejected save leaves the current
		    // game untouched.
		    if(save.userId != PlayerPrefs.GetString("nickname"))
		    {
			    Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("账号与存档不匹配");
                Singleton<GlobalUiMgr>.Instance.welcomeJs.showMenu(false);
			    return false;
		    }
            // gameMode is taken from the save only on checked loads. The file path keeps the
            // current preference.
            PlayerPrefs.SetInt("gameMode",save.gameMode);
		}
		
        Singleton<GlobalDataMgr>.Instance.gangs = save.gangs;
        Singleton<GlobalDataMgr>.Instance.roleIndex = save.roleIndex;

        Singleton<GlobalDataMgr>.Instance.newDizi = save.newDizi;

        Singleton<GlobalDataMgr>.Instance.commonInt = save.commonInt;

        // Saves without challengeLv get it at 0, the same value initData uses.
        if(!Singleton<GlobalDataMgr>.Instance.commonInt.ContainsKey("challengeLv"))
        {
            Singleton<GlobalDataMgr>.Instance.commonInt.Add("challengeLv", 0);
        }

        Singleton<GlobalStoreMgr>.Instance.ItemList = save.ItemList;
        Singleton<GlobalStoreMgr>.Instance.equipList = save.equipList;
        Singleton<GlobalStoreMgr>.Instance.consumableList = save.consumableList;
        if (save.otherList == null)
            save.otherList = new Dictionary<string, int>();
        Singleton<GlobalStoreMgr>.Instance.otherList = save.otherList;
        Singleton<GlobalSetting>.Instance.pulilsSort = save.settingSort;
		// createStruct stores bossData as four flat fields, and they are rebuilt here through the
		// WorldBossData constructor.
		Singleton<GlobalDataMgr>.Instance.bossData = new Script.Model.WorldBossData(save.levels, save.leftTime, save.CurBossId, save.defeated);
        if (save.nestData == null)
            save.nestData = new Script.Model.MonsterNestData();
        Singleton<GlobalDataMgr>.Instance.nestData = save.nestData;
        if (save.events == null)
            Singleton<GlobalDataMgr>.Instance.events = new Dictionary<int, Script.Model.EventEntity>();
        else
            Singleton<GlobalDataMgr>.Instance.events = save.events;
        Singleton<GlobalUiMgr>.Instance.changeTimeStatus(1);

		 Singleton<GlobalUiMgr>.Instance.welcomeJs.gameObject.SetActive(false);
        return true;
    }

    //加载进度
    public bool LoadGame()
    {
        SaveStruct save = null;
        // An empty file returns false before loadOld is set, so the next call tries the file
        // again. This branch passes old=true and skips the nickname check.
        if (PlayerPrefs.GetInt("loadOld", 0) == 0 && File.Exists(savePath))
        {
            string result = File.ReadAllText(savePath);
            if (result == "")
                return false;
            result = Utils.AES.Decrypt(result);
            save = (SaveStruct)JsonConvert.DeserializeObject(result, typeof(SaveStruct));
            loadStruct(save, true);
        }
        else
        {
            if (!ES3.KeyExists("myData", "cundang.es3"))
                return false;
            save = (SaveStruct)ES3.Load("myData", "cundang.es3");
            loadStruct(save, false);
        }
        // After a successful read, later calls go to the ES3 slot.
        PlayerPrefs.SetInt("loadOld", 1);
        return true;
    }

    public bool loadLocal()
    {
        if (!ES3.KeyExists("myData", "localSave.es3"))
            return false;
        SaveStruct save = (SaveStruct)ES3.Load("myData", "localSave.es3");
        // The notice is shown only when loadStruct accepted the save. A nickname mismatch returns
        // false here.
        if (!loadStruct(save, false))
            return false;
        
        string eventInfo = "读取存档完成";
        Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NOTICE, eventInfo, false);
        return true;
    }
}
