/*
 * These tests cover saving and loading. Two host tests run a second session on the same
 * HostSession folder, so it finds the files the first session left. One resumes after the month-9
 * autosave, the other loads an older encrypted save.json when no ES3 file exists. The in-process
 * tests point GAME_DATA at a host folder and build the scene themselves with StartScene and Begin.
 * They compare the decrypted save text before and after a reload, and they check that a save from
 * another account or an empty legacy file leads back to the menu.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class SaveTest
{
    /// <summary>
    /// Starts a game in the given mode and adds one step.
    /// </summary>
    public static string[] NewGame(int mode)
    {
        return HostSession.NewGame(mode, 0, "step");
    }

    /// <summary>The pupils' names, or the storehouse's items on its three tabs, as the last look shows them.</summary>
    static string[] Names(string output, string what)
    {
        // LastIndexOf ensures only the final run of Look is read.
        var part = output.Substring(output.LastIndexOf("> call / main.openView 3"));
        // Pupil names sit between the pupils view and view 4, and storehouse names come after view
        // 4.
        part = what == "Text" ? part.Remove(part.IndexOf("> call / main.openView 4")) : part.Substring(part.IndexOf("> call / main.openView 4"));
        // Sorting makes the comparison ignore row order.
        return Regex.Matches(part, @"\n\s+" + what + @": (\S+)").Select(m => m.Groups[1].Value).OrderBy(n => n).ToArray();
    }

    const string Pupils = "Text", Store = "itemName";
    /// <summary>
    /// Look shows the pupil list, then the storehouse on its default tab, tab 2 and tab 4.
    /// </summary>
    static readonly string[] Look = { "call / main.openView 3", "show pupils/scroll", "call / main.openView 4", "show StoreHouse/itemList",
        "call StoreHouse StorehouseManager.changeType 2", "show StoreHouse/itemList", "call StoreHouse StorehouseManager.changeType 4", "show StoreHouse/itemList" };

    [Fact]
    public void AutosaveInMonthNineAndOnQuitResumesTheGame()
    {
        using var host = new HostSession();
        // A market item goes to the storehouse; the session ends without quit, just after the month-9 autosave.
        var first = host.Run(NewGame(0).Concat(new[] { "call / main.openView 5", "call StoreHouse/itemList/#0 ItemRow.itemOnclick",
            "call StoreHouse StorehouseManager.useItem", "step 470" }).Concat(Look).ToArray());
        Assert.NotEmpty(Names(first, Store));
        Assert.NotEmpty(Names(first, Pupils));

        // A new session on the same folder. The bare show prints the whole scene before any call,
        // which is the part checked below.
        var second = host.Run(new[] { "step", "show" }.Concat(Look).Concat(new[] { "step 70", "quit" }).ToArray());
        var shown = second.Substring(0, second.IndexOf("> call"));
        Assert.Contains("date: 第1年10月", shown);
        // A resumed game must not bring up the Welcome menu.
        Assert.DoesNotContain("Welcome(Clone)", shown);
        Assert.Equal(Names(first, Pupils), Names(second, Pupils));
        // Every stored item from the first session must come back, though the second session may
        // list more.
        Assert.All(Names(first, Store), item => Assert.Contains(item, Names(second, Store)));

        // Steps 70 and quit save again, so a third session continues from 第1年12月.
        Assert.Contains("date: 第1年12月", host.Run("step", "show BasePanel/Resources"));
    }

    [Fact]
    public void LegacySaveIsLoadedOnceThenTheEasySaveFile()
    {
        using var host = new HostSession();
        // Quitting a normal game writes cundang.es3, which is then rewritten below into the legacy
        // form.
        host.Run(NewGame(0).Concat(new[] { "quit" }).ToArray());
        // The older format: the encrypted save without user id, game mode, bag, nest, events or challenge level.
        Environment.SetEnvironmentVariable("GAME_DATA", host.GameData);
        // A JSON round trip gives a JObject, so keys can be removed.
        var old = JObject.Parse(JsonConvert.SerializeObject(ES3.Load("myData", "cundang.es3")));
        foreach (var key in new[] { "userId", "gameMode", "otherList", "nestData", "events" }) old.Remove(key);
        ((JObject)old["commonInt"]).Remove("challengeLv");
        // Month 40 shows as 第4年6月 on the first load.
        old["commonInt"]["month"] = 40;
        File.WriteAllText(Path.Combine(host.GameData, "save.json"), Utils.AES.Encrypt(old.ToString()));
        // With the ES3 file deleted, only the encrypted save.json is left to load.
        File.Delete(Path.Combine(host.GameData, "cundang.es3"));

        var first = host.Run("step", "show", "quit");
        Assert.Contains("date: 第4年6月", first);
        Assert.DoesNotContain("Welcome(Clone)", first);
        Assert.DoesNotContain("Exception", first);
        // The next session continues from the saved state at 第4年7月, which checks that the legacy
        // file was not loaded again.
        Assert.Contains("date: 第4年7月", host.Run("step", "show BasePanel/Resources"));
    }

    /// <summary>
    /// Points GAME_DATA at the folder and stores the guest token. It then builds a Canvas with main
    /// and steps once. The caller must destroy the returned root.
    /// </summary>
    static UnityEngine.GameObject StartScene(HostSession folder)
    {
        Environment.SetEnvironmentVariable("GAME_DATA", folder.GameData);
        PlayerPrefs.SetString("token", Login.GUEST_TOKEN);
        var root = new UnityEngine.GameObject("Canvas");
        root.AddComponent<main>();
        Engine.Step();
        return root;
    }

    /// <summary>
    /// Follows the host's new-game path with the name 青云门 and beginGame 101.
    /// </summary>
    static void Begin(int mode)
    {
        var welcome = GlobalUiMgr.Instance.welcomeJs;
        welcome.selectMode(mode);
        welcome.transform.Find("create").Find("InputField").GetComponent<UnityEngine.UI.InputField>().text = "青云门";
        welcome.beginGame(101);
    }

    /// <summary>
    /// Decrypts the upload string, so saved states can be compared as plain text.
    /// </summary>
    static string Saved() { return Utils.AES.Decrypt(GlobalSaveMgr.Instance.getUpString()); }

    [Fact]
    public void SavedStateComesBackWhole()
    {
        UnityEngine.Random.InitState(5);
        using var folder = new HostSession();
        var root = StartScene(folder);
        Begin(2);
        var data = GlobalDataMgr.Instance;
        // This test assumes the events list has at least seven entries after addEvent, since
        // events[6] is set below.
        data.commonInt["month"] = 1200;
        data.gangs[Gangs.MONSTER_NEST_ID].createNest(0);
        data.nestData.defeated = false;
        Script.Scene.SheShi.EventLogic.Instance.addEvent();
        data.events[6].enemy = GlobalStoreMgr.Instance.preloadBoss[0];
        data.bossData.levels[0] = 5;
        GlobalStoreMgr.Instance.AddItem("兽血-九婴血脉", 4, 1);
        GlobalUiMgr.Instance.settingJs.changeMode(3);
        // Snapshot taken after the nest, event, boss level, bag item and setting changes have all
        // been made.
        var before = Saved();
        GlobalSaveMgr.Instance.saveLocal();
        // A fresh game overwrites the state, so only loadLocal can bring the snapshot back.
        Begin(0);
        GlobalSaveMgr.Instance.loadLocal();
        UnityEngine.Object.DestroyImmediate(root);
        Assert.Equal(before, Saved());
        // The enemy must come back as a Boss, not as a plain role.
        Assert.IsType<Boss>(data.events[6].enemy);
        Assert.Contains(data.roleIndex.Values, r => r is Boss);
    }

    [Fact]
    public void AnotherAccountsSaveOrAnEmptyLegacyFileOpensTheMenu()
    {
        using var folder = new HostSession();
        var root = StartScene(folder);
        Begin(0);
        PlayerPrefs.SetString("nickname", "甲");
        GlobalSaveMgr.Instance.SaveGame();
        PlayerPrefs.SetString("nickname", "乙");
        // The save was written under another nickname, so loading shows the mismatch alert and
        // reopens the Welcome menu.
        GlobalSaveMgr.Instance.LoadGame();
        var ui = GlobalUiMgr.Instance;
        Assert.Equal("账号与存档不匹配", ui.tipJs.transform.Find("alert").Find("des").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(ui.welcomeJs.gameObject.activeSelf);

        PlayerPrefs.SetInt("loadOld", 0);
        // An empty save file with loadOld set to 0 must make LoadGame return false.
        File.WriteAllText(GlobalSaveMgr.Instance.savePath, "");
        Assert.False(GlobalSaveMgr.Instance.LoadGame());
        UnityEngine.Object.DestroyImmediate(root);
    }
}
