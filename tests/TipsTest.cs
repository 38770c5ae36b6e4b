/*
 * Runs every help popup and several other tips through the host and checks the text each one
 * prints. It also checks that nothing in the run throws.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class TipsTest
{
    [Fact]
    public void PopupsAndHelpTextsShowTheirText()
    {
        using var host = new HostSession();
        // Each of help items 1 to 15 is opened and then printed.
        var help = Enumerable.Range(1, 15).SelectMany(i => new[] { "call Setting BaseUI.whatThis " + i, "show Tip" });
        var o = host.Run(SaveTest.NewGame(0).Concat(help).Concat(new[] { "call Tip Tips.clickYes", "show Tip",
            "call / main.openView 3", "call pupils/scroll/Viewport/Content/#1 PupilItem.more", "call Info RoleInfo.gaiMing",
            "call Tip Tips.clickInput", "show Tip", "call Setting Setting.ShowGonglue", "show Tip",
            "call Tip Tips.showSkill 连射箭", "show Tip", "call Tip Tips.showEquip 便衣", "show Tip" }).ToArray());

        // Only the output before clickYes holds the help popups. Fifteen distinct des lines mean
        // each help index shows its own text.
        var texts = Regex.Matches(o.Substring(0, o.IndexOf("clickYes")), @"\n    des: (.+)").Select(m => m.Groups[1].Value).Distinct();
        Assert.Equal(15, texts.Count());
        Assert.Contains("des: 妖兽巢穴每50年刷新一次", o);
        // After clickYes, "show Tip" prints nothing, so the popup has closed.
        Assert.Contains("clickYes\n> show Tip\n> call", o);
        Assert.Contains("clickInput\n> show Tip\nTip(Clone)\n  input\n    InputField []\n      Placeholder: 输入新的名字", o);
        Assert.Contains("exception: 1、开局可稍微刷个过得去的人物撑撑场面", o);
        Assert.Matches(@"skill\n    title: 连射箭.*\n    des: .+\n    release: 释放时间：\d+", o);
        // The lazy multi-line group skips the equipment's other rows until it finds the defence
        // bonus row.
        Assert.Matches(@"equip\n    title: 便衣.*\n    des: .+\n(.*\n)*?\s+GameObject(\(Clone\))?: 防御 \+5%\n", o);
        Assert.DoesNotContain("Exception", o);
    }
}
