/*
 * Checks a first launch: the login panel shows until a guest login, and the next run of the same
 * host goes straight to the welcome menu.
 */
using Xunit;

public class StartTest
{
    [Fact]
    public void FreshStartShowsLoginAndGuestTokenIsKept()
    {
        using var host = new HostSession();
        var first = host.Run("step", "show", "call Login Login.guestLogin", "step", "show Welcome");
        Assert.DoesNotContain("Exception", first);
        // Only the output from the first "show" onward is checked. Before the login call there
        // must be a login panel, with no settings panel and no welcome menu.
        var shown = first.Substring(first.IndexOf("> show"));
        Assert.Contains("\n  Login(Clone)", shown);
        Assert.DoesNotContain("\n  Setting(Clone)", shown);
        Assert.DoesNotContain("\n  Welcome(Clone)", shown.Substring(0, shown.IndexOf("> call")));
        Assert.Contains("Welcome(Clone)", first.Substring(first.LastIndexOf("> show")));

        // The second run starts from the data the first run left, so a kept guest token skips the
        // login panel.
        var second = host.Run("step", "show Welcome");
        Assert.Contains("Welcome(Clone)", second.Substring(second.LastIndexOf("> show")));
    }
}
