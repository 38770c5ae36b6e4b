/*
 * Checks sign-in against a TestServer by driving the host program's Login panel with commands.
 * Output is split at "> show", and tips, the panels in the tree and the saved PlayerPrefs.json in
 * the session's folder are read from it. Later Run calls reuse the same save folder to test
 * restarting with the stored token. A server that cannot be reached is also covered.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

public class LoginTest
{
    static string Prefs(HostSession host) => File.ReadAllText(Path.Combine(host.GameData, "PlayerPrefs.json"));

    [Fact]
    public void SignInOnTheLoginPanelAndRestartWithTheToken()
    {
        using var server = new TestServer();
        server.Add("alice", "pw1", "阿丽");
        using var host = new HostSession { Server = server.Url };
        // Each attempt supplies one more field: none, then the user only, a wrong password, and
        // finally the right one.
        var shown = host.Run("step", "call Login Login.login", "show Tip",
            "set Login/input/user alice", "call Login Login.login", "show Tip",
            "set Login/input/password bad", "call Login Login.login", "step", "show Tip",
            "set Login/input/password pw1", "call Login Login.login", "step 2", "show").Split("> show");
        Assert.Contains("des: 请输入账号", shown[1]);
        Assert.Contains("des: 请输入密码", shown[2]);
        Assert.Contains("des: 账号或密码错误", shown[3]);
        // After sign-in the tree lists Welcome and no longer Login.
        Assert.Contains("\n  Welcome(Clone)", shown[4]);
        Assert.DoesNotContain("\n  Login(Clone)", shown[4]);
        Assert.Contains("\"nickname\":\"阿丽\"", Prefs(host));

        // A second run reuses GameData, so the stored token opens Welcome without signing in
        // again.
        Assert.Contains("\n  Welcome(Clone)", host.Run("step 2", "show").Split("> show")[1]);

        // The server's tokens are emptied, so the saved token fails on the next start and Login
        // shows again.
        var data = JObject.Parse(File.ReadAllText(server.DataFile));
        data["tokens"] = new JObject();
        File.WriteAllText(server.DataFile, data.ToString());
        var again = host.Run("step 2", "show").Split("> show")[1];
        Assert.Contains("\n  Login(Clone)", again);
        Assert.DoesNotContain("\n  Welcome(Clone)", again);
    }

    [Fact]
    public void RegisterPageAnswerSignsIn()
    {
        using var server = new TestServer();
        string token = server.Add("bob", "pw2", "小波");
        using var host = new HostSession { Server = server.Url };
        var output = host.Run("step", "call Login Login.register", "show myWebView",
            "call myWebView UniWebView.Deliver uniwebview://register?token=" + token, "step", "show");
        var shown = output.Split("> show");
        Assert.Contains("title: 注册", shown[1]);
        Assert.Contains("\n  Welcome(Clone)", shown[2]);
        Assert.DoesNotContain("\n  Login(Clone)", shown[2]);
        Assert.DoesNotContain("\n  myWebView(Clone)", shown[2]);
        Assert.Contains("\"nickname\":\"小波\"", Prefs(host));
    }

    [Fact]
    public void UnreachableServerFailsAndUserInfoRetries()
    {
        // Nothing answers on port 1, so every request fails.
        using var host = new HostSession { Server = "http://127.0.0.1:1" };
        var shown = host.Run("step", "set Login/input/user alice", "set Login/input/password pw1",
            "call Login Login.login", "step", "show Tip",
            "call Login Login.register", "call myWebView UniWebView.Deliver uniwebview://register?token=t", "step", "show Tip",
            "call Tip Tips.clickYes", "show Tip", "step", "show Tip").Split("> show");
        Assert.Contains("des: 请求失败", shown[1]);
        Assert.Contains("des: 请求失败，解决问题后重试，错误：", shown[2]);
        // Clicking yes clears the tip; the next step retries the user info and fails again.
        Assert.DoesNotContain("des:", shown[3]);
        Assert.Contains("des: 请求失败，解决问题后重试，错误：", shown[4]);
    }
}
