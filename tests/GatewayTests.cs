using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The gateway to the game server: new and returning players, chat, idle talk, notifications, errors.</summary>
public class GatewayTests : GameTest
{
    [Fact]
    public void NewPlayerGetsAnIdAndTokenThenNotificationsAndTheFreeTalk()
    {
        EnterMain();
        Assert.True(player.RunUntil(() => PlayerPrefs.GetString("user_id", "-1") != "-1", 5f));
        Assert.Equal("1002", PlayerPrefs.GetString("user_id"));
        Assert.StartsWith("token-", PlayerPrefs.GetString("user_token"));
        Assert.True(Says("ねえねえ、名無し、何してるの？"));
        var sent = server.Requests.Where(r => r.StartsWith("game.php")).ToList();
        // Comparing the whole list fixes both which game.php requests are sent first and their
        // order; an extra or reordered request fails.
        Assert.Equal(new[] { "game.php add_new_user", "game.php get_notification", "game.php get_personal_notification", "game.php free" }, sent);
    }

    [Fact]
    public void ReturningPlayerOpensAndMakesItemsAndSkillsMatchTheServerReportingEachDifference()
    {
        PlayerPrefs.SetString("user_id", "1001");
        PlayerPrefs.SetString("user_token", "token-1001");
        // The device holds the school skin, hane_black and the LuckyItem skill. After the sync,
        // mimi_cat is added, hane_black is removed and the skills are emptied, with the item and
        // skill differences reported as incorrect_item and incorrect_skill, and the disable panel
        // is gone.
        UserItemList.LoadUserItemList();
        UserItemList.AddUserItem("hitomi.skins.school");
        UserItemList.AddUserItem("hitomi.items.hane_black");
        UserSkillList.DeleteAllSkill();
        UserSkillList.AddSkill("LuckyItem");
        EnterMain();
        Assert.True(player.RunUntil(() => server.Requests.Contains("game.php incorrect_skill"), 5f));
        Assert.Contains("game.php game_param", server.Requests);
        Assert.Contains("game.php incorrect_item", server.Requests);
        Assert.True(UserItemList.Contains("hitomi.items.mimi_cat"));
        Assert.False(UserItemList.Contains("hitomi.items.hane_black"));
        Assert.Empty(UserSkillList.GetSkillList());
        Assert.Null(Shown("DisablePanel"));
    }

    [Fact]
    public void ChatRepliesAreSpokenLoggedAndTheirChoicesAnswerBack()
    {
        EnterMain();
        Assert.True(Says("ねえねえ、名無し、何してるの？"));
        Run("input UtteranceInput 好きだよ", "UIManager.SendButtonClicked");
        Assert.Equal("好きだよ", TextOf("UserUtterance"));
        Assert.True(Says("好きだよって言ってくれるの？どれくらい？"));
        Assert.True(player.RunUntil(() => Shown("ChoicePanel") is not null, 2f));
        // The reply's third choice reads ひみつ; clicking it gets an answer that quotes it and hides
        // the choice panel.
        Assert.Equal("ひみつ", Shown("choice3").GetComponentInChildren<UnityEngine.UI.Text>().text);
        Run("PopupManager.onChoice3Clicked");
        Assert.True(Says("ひみつ、かあ。えへへ、ありがとう！"));
        Assert.Null(Shown("ChoicePanel"));
        // The dialog log holds both the player's line and her reply.
        var log = ManagerList.DialogManager.GetLog().Select(l => l.text).ToList();
        Assert.Contains("好きだよ", log);
        Assert.Contains("好きだよって言ってくれるの？どれくらい？", log);
    }

    [Fact]
    public void EmptyInputIsNotSent()
    {
        EnterMain();
        Assert.True(Says("ねえねえ、名無し、何してるの？"));
        // Sending with an empty input adds no request within the following second.
        int sent = server.Requests.Count;
        Run("UIManager.SendButtonClicked");
        player.RunFor(1f);
        Assert.Equal(sent, server.Requests.Count);
    }

    [Fact]
    public void SixtySecondsWithoutInputBringsIdleTalk()
    {
        EnterMain();
        Assert.True(Says("ねえねえ、名無し、何してるの？"));
        player.RunFor(30f);
        // At 30 seconds, free talk has been requested just once, for the opening line; the idle
        // line then comes within the next 40 seconds.
        Assert.Single(server.Requests, "game.php free");
        Assert.True(Says("ひまだなー。名無し、お話しようよ。", 40f));
    }

    [Fact]
    public void NotificationsShowTheCountOldestFirstAndADiamondNoticeGivesFreeDiamondsOnce()
    {
        EnterMain();
        // Three notices wait. The first shown is the one-diamond notice, whose button raises the
        // count to 1 through increase_coin and lowers the badge to 2.
        Assert.True(player.RunUntil(() => TextOf("notificationCount") == "3", 5f));
        Run("NotificationManager.onNotificationButtonClicked");
        Assert.Equal("名無しさん、いつも遊んでくれてありがとう！ダイヤモンドを1個どうぞ。", TextOf("notificationContent"));
        Assert.Equal("受け取る", TextOf("notificationButtonText"));
        Run("PopupManager.onNotificationPanelButtonClicked");
        Assert.True(player.RunUntil(() => DiamondManager.Instance.GetNum() == 1, 2f));
        Assert.Contains("game.php increase_coin", server.Requests);
        Assert.Equal("2", TextOf("notificationCount"));
        Run("NotificationManager.onNotificationButtonClicked");
        Assert.Equal("ようこそ！ひとみとたくさんお話してね。", TextOf("notificationContent"));
        Run("PopupManager.onNotificationPanelButtonClicked");

        // What was not read stays for the next start; what was read does not come back.
        Restart();
        // After the restart the badge reads 1, so the two read notices are gone; the last one
        // gives 3, making the count 1 + 3 = 4.
        EnterMain();
        Assert.True(player.RunUntil(() => TextOf("notificationCount") == "1", 5f));
        Run("NotificationManager.onNotificationButtonClicked");
        Assert.Equal("リリース記念にダイヤモンドを3個プレゼント！", TextOf("notificationContent"));
        Run("PopupManager.onNotificationPanelButtonClicked");
        Assert.True(player.RunUntil(() => DiamondManager.Instance.GetNum() == 4, 2f));

        Restart();
        // With the request list cleared, the badge must read 0 once free talk has been requested.
        server.Requests.Clear();
        EnterMain();
        Assert.True(player.RunUntil(() => server.Requests.Contains("game.php free"), 5f));
        Assert.Equal("0", TextOf("notificationCount"));
    }

    [Fact]
    public void ServerErrorInChatShowsTheErrorAndATimeoutTheRetryThatFreesTheNextUtterance()
    {
        EnterMain();
        Assert.True(Says("ねえねえ、名無し、何してるの？"));
        // With chat unanswered, the retry popup shows within 15 seconds; after OK, IsAsking is
        // false, so the next utterance goes out and is answered.
        server.Unanswered.Add("chat");
        Run("input UtteranceInput こんにちは", "UIManager.SendButtonClicked");
        Assert.True(player.RunUntil(() => TextOf("PopupText") == AlertTextList.PopupText[AlertTextList.RetryWWW], 15f));
        server.Unanswered.Clear();
        Run("PopupManager.PanelOKButtonClicked");
        Assert.False(ManagerList.RalvaliaGateway.IsAsking);
        Run("input UtteranceInput 元気？", "UIManager.SendButtonClicked");
        Assert.True(Says("わたしは元気だよ！名無しは元気？？"));

        // With chat failing, the error dialog shows instead of the retry popup.
        server.Failing.Add("chat");
        Run("input UtteranceInput おはよう", "UIManager.SendButtonClicked");
        Assert.True(player.RunUntil(() => TextOf("PopupText") == AlertTextList.PopupText[AlertTextList.ErrorDialog], 5f));
    }
}
