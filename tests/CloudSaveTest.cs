/*
 * Saves a game to the cloud or locally, starts a different game, and loads the first one back. The
 * first two tests drive the host program with command scripts and split its output at each ">
 * show". The third works in-process on the encrypted archive text that getUpString gives and
 * downString takes, and it changes the stored nickname to make the archive be refused. The pupil
 * count from the first game's panel serves as the check that the archive came back.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CloudSaveTest
{
    // A game of sect 青云门 (leader and player), then a new game 天剑宗 without the player (1 pupil).
    static readonly string[] NewGame = { "call Welcome Welcome.selectMode 1", "set Welcome/create/InputField 青云门",
        "call Welcome Welcome.beginGame 101", "step 3", "show BasePanel/Resources/pupil" };
    /// <summary>
    /// The game begins with Tips.clickYes, and the resulting game shows 1/30 pupils, which sets it
    /// apart from the first game.
    /// </summary>
    static readonly string[] OtherGame = { "call Tip Tips.clickYes", "call Welcome Welcome.selectMode 1",
        "set Welcome/create/InputField 天剑宗", "call Welcome Welcome.beginGame 1", "step 3", "show BasePanel/Resources/pupil" };

    /// <summary>
    /// This keeps the text from "pupil: " up to the end of its line; the line must be present, or
    /// Substring throws.
    /// </summary>
    static string Pupils(string shown) => shown.Substring(shown.IndexOf("pupil: ")).Split('\n')[0];

    [Fact]
    public void UploadThenDownloadBringsTheArchiveBack()
    {
        using var server = new TestServer();
        server.Add("alice", "pw1", "阿丽");
        using var host = new HostSession { Server = server.Url };
        // After the split, index 1 is the first game's pupils, 2 and 3 the two uploads (the second
        // is refused within the hour), 4 the other game, 5 the overwrite prompt and 6 the loaded
        // game.
        var shown = host.Run([.. new[] { "step", "set Login/input/user alice", "set Login/input/password pw1", "call Login Login.login", "step 2" },
            .. NewGame, "call Setting Setting.uploadYun", "step", "show Tip", "call Tip Tips.clickYes", "call Setting Setting.uploadYun", "show Tip",
            .. OtherGame, "call Setting Setting.downYun", "show Tip", "call Tip Tips.clickYes", "step 2", "show BasePanel"]).Split("> show");
        Assert.Contains("des: 上传成功", shown[2]);
        Assert.Contains("des: 每次上传需间隔1小时", shown[3]);
        Assert.Contains("pupil: 1/30", shown[4]);
        Assert.Contains("des: 确定覆盖本地存档", shown[5]);
        Assert.Contains("下载完成", shown[6]);
        Assert.Contains(Pupils(shown[1]), shown[6]);

        // The account is added again under a new nickname, and the server's archive is then
        // refused as not matching.
        server.Add("alice", "pw1", "阿丽二号");
        var other = host.Run("step 2", "call Setting Setting.downYun", "call Tip Tips.clickYes", "step", "show Tip");
        Assert.Contains("des: 账号与存档不匹配", other.Substring(other.LastIndexOf("> show")));
    }

    [Fact]
    public void GuestSavesAndLoadsLocally()
    {
        using var host = new HostSession();
        // A guest's upload saves to disk instead of the server, and download reads that file back.
        var shown = host.Run([.. new[] { "step", "call Login Login.guestLogin" }, .. NewGame, "call Setting Setting.uploadYun", "show Tip",
            .. OtherGame, "call Setting Setting.downYun", "step", "show BasePanel"]).Split("> show");
        Assert.Contains("des: 保存成功", shown[2]);
        Assert.Contains("pupil: 1/30", shown[3]);
        Assert.Contains("读取存档完成", shown[4]);
        Assert.Contains(Pupils(shown[1]), shown[4]);
    }

    [Fact]
    public void ArchiveTextRoundTripKeepsTheWholeGameAndARefusedOneChangesNothing()
    {
        // GAME_DATA points at a new temporary folder and is set back at the end.
        string before = Environment.GetEnvironmentVariable("GAME_DATA"), data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA", data);
        UnityEngine.Random.InitState(7);
        var root = new GameObject("Canvas");
        root.AddComponent<main>();
        root.AddComponent<Example>();
        // A step runs after the components are added and before the welcome panel is used.
        Engine.Step();
        var welcome = GlobalUiMgr.Instance.welcomeJs;
        welcome.selectMode(1);
        welcome.transform.Find("create/InputField").GetComponent<InputField>().text = "青云门";
        welcome.beginGame(101);
        Engine.Step();
        string up = GlobalSaveMgr.Instance.getUpString();
        welcome.transform.Find("create/InputField").GetComponent<InputField>().text = "天剑宗";
        welcome.beginGame(1);
        string nickname = PlayerPrefs.GetString("nickname");
        // With another nickname, downString leaves the current game untouched: its archive still
        // decrypts to the same text.
        PlayerPrefs.SetString("nickname", "别人");
        string other = Utils.AES.Decrypt(GlobalSaveMgr.Instance.getUpString());
        GlobalSaveMgr.Instance.downString(up);
        Assert.Equal(other, Utils.AES.Decrypt(GlobalSaveMgr.Instance.getUpString()));
        // With the nickname restored, the archive loads, and exporting it again gives the same
        // decrypted text.
        PlayerPrefs.SetString("nickname", nickname);
        GlobalSaveMgr.Instance.downString(up);
        Assert.Equal(Utils.AES.Decrypt(up), Utils.AES.Decrypt(GlobalSaveMgr.Instance.getUpString()));
        UnityEngine.Object.DestroyImmediate(root);
        Environment.SetEnvironmentVariable("GAME_DATA", before);
        Directory.Delete(data, true);
    }
}
