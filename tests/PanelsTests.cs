/*
 * Drives the menu, taught-word, conversation-log, diary, account-transfer and service-page screens
 * through text commands sent to the running game. Each test then checks the shown texts, the saved
 * PlayerPrefs and the requests the local server recorded. Most tests enter Main and wait for the
 * greeting first, so her opening line does not race the input that follows. Restart followed by
 * EnterMain shows what a new run keeps. A request count taken before an action proves that a reply
 * was made without a server call.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Menu, taught words, conversation log, diary, account transfer and the service page.</summary>
public class PanelsTests : GameTest
{
    /// <summary>
    /// The line she greets with on entering Main; tests wait for it before sending input.
    /// </summary>
    const string FreeTalk = "ねえねえ、名無し、何してるの？";

    /// <summary>
    /// Taps the settings button and waits up to three seconds of game time for the settings panel;
    /// the first test shows this also makes Menu the active scene.
    /// </summary>
    void OpenMenu()
    {
        Run("UIManager.SettingButtonClicked");
        Assert.True(player.RunUntil(() => Shown("SettingPanel") is not null, 3f));
    }

    [Fact]
    public void MenuRowsComeFromTheServerAndAScenarioRowRunsItBackInMain()
    {
        EnterMain();
        Assert.True(Says(FreeTalk));
        // One second after the greeting lets her finish before the menu opens.
        player.RunFor(1f);
        OpenMenu();
        Assert.Equal("Menu", Host.ActiveScene);
        // The rows are built from the server's reply, so this text checks what the server sent.
        Assert.Contains("SettingText \"性格 : おっとり\"", Host.Screen());
        // The stored user name keeps a leading space, so an exact comparison must include it.
        Assert.Equal(" 名無し", ManagerList.UserManager.UserName);
        // The name row is a scenario row: tapping it returns to Main and asks the server for
        // run_scenario, checked below.
        Run("click 名前 : 名無し");
        Assert.True(player.RunUntil(() => Host.ActiveScene == "Main", 3f));
        Assert.True(Says("名無しって呼んでるけど、いいよね？", 20f));
        Assert.Contains("game.php run_scenario", server.Requests);
        // The settings stayed with the Menu: touching her works again.
        Assert.Null(Shown("SettingPanel"));
        Assert.False(ManagerList.PopupManager.IsDisplayed);
    }

    [Fact]
    public void ATaughtWordIsSavedWithinTheLimitAnsweredLocallyAndTheLimitCanGrow()
    {
        EnterMain();
        Assert.True(Says(FreeTalk));
        Run("UIManager.onKeywordButtonClicked");
        // The counter reads used over limit, so a new user starts at 0 of 5.
        Assert.True(player.RunUntil(() => TextOf("keywordCount") == "0/5", 1f));
        Run("input keywordInput おやつ", "input UtteranceInput プリンが好き！", "UIManager.SendButtonClicked");
        Assert.True(Says("へー、おやつってプリンが好き！なんだね！"));
        Assert.True(Says("教えてくれてありがとう"));
        Assert.Equal("1/5", TextOf("keywordCount"));
        // She slid aside (the slide goes step by step).
        Assert.Equal(-1f, AxisMap.GetBodyPart(AxisMap.Body).transform.localPosition.x, 1);
        // A word already taught stays as it is; an empty word is not saved.
        Run("input keywordInput おやつ", "input UtteranceInput ケーキ", "UIManager.SendButtonClicked", "input keywordInput ", "input UtteranceInput なにもない", "UIManager.SendButtonClicked");
        Assert.True(Says("教えてくれてありがとう"));
        // Neither the repeated keyword nor the empty one changed the count.
        Assert.Equal("1/5", TextOf("keywordCount"));
        Run("KeywordSetting.onBackButtonClicked");
        Assert.False(KeywordSetting.IsActive);
        // Closing the panel slides her back; the 0.05 tolerance allows for the slide moving in
        // steps over frames.
        Assert.True(player.RunUntil(() => System.Math.Abs(AxisMap.GetBodyPart(AxisMap.Body).transform.localPosition.x) < 0.05f, 2f));

        // The request count taken here proves that the answer to the taught word comes from the
        // local list, with no chat request.
        int sent = server.Requests.Count;
        Run("input UtteranceInput おやつ", "UIManager.SendButtonClicked");
        Assert.True(Says("プリンが好き！"));
        Assert.Equal(sent, server.Requests.Count);
        Run("PopupManager.PopupKeyword");
        // Each entry is listed as word, " : ", text and a newline.
        Assert.Equal("おやつ : プリンが好き！\n", TextOf("keywordText"));
        Run("PopupManager.CloseKeyword");

        // Four more words fill the list to its limit of five, so the next send asks to extend the
        // limit instead of saving.
        foreach (var word in new[] { "a", "b", "c", "d" }) UserKeywordList.SetKeywordSet(word, word);
        Run("UIManager.onKeywordButtonClicked");
        Assert.True(player.RunUntil(() => KeywordSetting.IsActive, 1f));
        Run("input keywordInput ねこ", "input UtteranceInput にゃー", "UIManager.SendButtonClicked");
        // The popup must show exactly the extend-keyword entry of the alert table.
        Assert.True(player.RunUntil(() => TextOf("PopupText") == AlertTextList.PopupText[AlertTextList.ExtendKeyword], 5f));
        Run("PopupManager.PanelYesButtonClicked");
        // Accepting raises the limit from 5 to 10; the counter shows 5/10 because the word typed
        // while the list was full was not saved.
        Assert.Equal(10, UserKeywordList.GetKeywordLimit());
        Assert.Equal("5/10", TextOf("keywordCount"));
    }

    [Fact]
    public void TheConversationLogListsEveryLineWithItsSpeakerAcrossARestart()
    {
        EnterMain();
        Assert.True(Says(FreeTalk));
        Run("input UtteranceInput こんにちは", "UIManager.SendButtonClicked");
        Assert.True(Says("こんにちは、名無し！来てくれてうれしいな。"));
        // Restart before reopening the log shows that the lines were saved, not only held in
        // memory.
        Restart();
        EnterMain();
        Run("PopupManager.PopupLog");
        // StartsWith leaves room for anything logged after these three lines; each line is
        // speaker, " : ", text.
        Assert.StartsWith("ひとみ : " + FreeTalk + "\n名無し : こんにちは\nひとみ : こんにちは、名無し！来てくれてうれしいな。\n", TextOf("logText"));

        // A deleted log keeps only what is said after it.
        Run("DialogManager.DeleteLog", "input UtteranceInput 元気？", "UIManager.SendButtonClicked");
        Assert.True(Says("わたしは元気だよ！名無しは元気？？"));
        Run("PopupManager.PopupLog");
        // Nothing from before DeleteLog remains, not even the user's line.
        Assert.DoesNotContain("こんにちは", TextOf("logText"));
        Assert.Contains("名無し : 元気？\nひとみ : わたしは元気だよ！名無しは元気？？\n", TextOf("logText"));
        // Closing the log goes back to the menu.
        Run("PopupManager.CloseLog");
        Assert.Null(Shown("LogPanel"));
        Assert.NotNull(Shown("MenuPanel"));
    }

    [Fact]
    public void SavedDataRefusesTypesThatAreNotTheGamesOwnOrInItsList()
    {
        // System.Version is neither a game type nor on the allowed list: saving goes through, but
        // loading must throw SerializationException.
        PrefsUtility.SaveList("versions", new System.Collections.Generic.List<System.Version> { new System.Version(1, 0) });
        Assert.Throws<System.Runtime.Serialization.SerializationException>(() => PrefsUtility.LoadList<System.Version>("versions"));
    }

    [Fact]
    public void TheDiaryKeepsOnePagePerDateWithItsLearnedWordsAndRunsTheDiaryScenario()
    {
        EnterMain();
        Assert.True(Says(FreeTalk));
        Run("input UtteranceInput 旅行に行きたい", "UIManager.SendButtonClicked");
        Assert.True(Says("「旅行に行きたい」なんだね。もっと聞かせて！"));
        Run("UIManager.onNoteButtonClicked");
        Assert.True(player.RunUntil(() => Shown("Note") is not null, 2f));
        Assert.Equal("今日も名無しとたくさんお話しました。", TextOf("_mainText"));
        // The learned line holds the sentence the user sent, word for word.
        Assert.Equal("旅行に行きたい", TextOf("learnedText"));

        Restart();
        EnterMain();
        Run("PopupManager.PopupNote");
        // The first child of itemList has exactly one active page, so the entries made before and
        // after the restart share one page for the date.
        Assert.Single(Shown("itemList").transform.Cast<Transform>().First().Cast<Transform>(), t => t.gameObject.activeSelf);
        Assert.Equal("今日も名無しとたくさんお話しました。", TextOf("_mainText"));
        Run("NoteManager.onDiaryButtonClicked");
        Assert.True(Says("日記を読んでくれたの？", 20f));
    }

    [Fact]
    public void AnAccountMovesToThisDeviceWithItsTemporaryToken()
    {
        EnterMain();
        // Waits until registration stores user id 1002; the token saved with it is kept for the
        // final comparison.
        Assert.True(player.RunUntil(() => PlayerPrefs.GetString("user_id", "-1") == "1002", 5f));
        string userToken = PlayerPrefs.GetString("user_token");
        OpenMenu();
        Run("LoadAccountManager.onGetTokenButtonClicked");
        Assert.True(player.RunUntil(() => TextOf("PopupText")?.Contains("有効期限") == true, 3f));
        // The temporary token is the last line of the popup, after the expiry notice.
        string token = TextOf("PopupText").Split('\n').Last();
        Assert.True(player.RunUntil(() => Shown("DisablePanel") is null, 1f));

        // The other device plays Taro, who has an item.
        Restart();
        // A separate data folder and a seeded id of 1001 make the next EnterMain act as another
        // device that plays a different account.
        Environment("STANDIN_DATA", dataDir + "-other");
        PlayerPrefs.SetString("user_id", "1001");
        PlayerPrefs.SetString("user_token", "token-1001");
        EnterMain();
        Assert.True(player.RunUntil(() => UserItemList.Contains("hitomi.items.mimi_cat"), 5f));
        OpenMenu();
        // The device's own user token is refused; only the temporary token from
        // onGetTokenButtonClicked, or an old-app token, is accepted.
        Run("LoadAccountManager.onInputTokenButtonClicked", "input tokenField " + PlayerPrefs.GetString("user_token"), "PopupManager.onTokenConfirmButtonClicked");
        Assert.Equal("不正なトークンです", TextOf("PopupText"));
        Run("PopupManager.PanelOKButtonClicked", "LoadAccountManager.onInputTokenButtonClicked", "input tokenField nothing", "PopupManager.onTokenConfirmButtonClicked");
        Assert.True(player.RunUntil(() => TextOf("PopupText") == "不正なトークンです", 3f));
        // The old-app path calls its own server action and shows that account's info without
        // switching.
        Run("PopupManager.PanelOKButtonClicked", "LoadAccountManager.onOldAppInputTokenButtonClicked", "input tokenField OLD-APP-1001", "PopupManager.onTokenConfirmButtonClicked");
        Assert.True(player.RunUntil(() => TextOf("accountInfo")?.Contains("たろう") == true, 3f));
        Assert.Contains("game.php load_user_data_from_old_app_token", server.Requests);
        // The temporary token from the first device shows that account's level before the switch.
        Run("PopupManager.CloseAccountInfoPanel", "LoadAccountManager.onInputTokenButtonClicked", "input tokenField " + token, "PopupManager.onTokenConfirmButtonClicked");
        Assert.True(player.RunUntil(() => TextOf("accountInfo")?.Contains("レベル：5") == true, 3f));
        Run("PopupManager.onSwitchAccountButtonClickd");
        Assert.True(player.RunUntil(() => Host.ActiveScene == "Main" && server.Requests.Contains("game.php set_new_user_token"), 3f));
        // After the switch the id, name and level come from the moved account, and this device's
        // diamonds and item are gone.
        Assert.Equal("1002", PlayerPrefs.GetString("user_id"));
        Assert.Equal("名無し", PlayerPrefs.GetString("user_name"));
        Assert.Equal(5f, PlayerPrefs.GetFloat("level", 0f));
        Assert.Equal(0, DiamondManager.Instance.GetNum());
        Assert.False(UserItemList.Contains("hitomi.items.mimi_cat"));
        // The switch also sets a new user token on the server, so the stored token changes from
        // the first device's one.
        Assert.True(player.RunUntil(() => PlayerPrefs.GetString("user_token") != userToken, 3f));
    }

    [Fact]
    public void TheServicePageShowsTheTokenAndOpensEachPage()
    {
        EnterMain();
        Assert.True(player.RunUntil(() => PlayerPrefs.GetString("user_id", "-1") != "-1", 5f));
        // ServiceInfo is loaded directly rather than through a menu button.
        SceneManager.LoadScene("ServiceInfo");
        player.RunFor(0.1f);
        // EndsWith allows for a label in front of the token and the version.
        Assert.EndsWith(PlayerPrefs.GetString("user_token"), TextOf("IdText"));
        Assert.EndsWith(JsonStructList.AppVersion, TextOf("VersionText"));
        // Each button must open its own URL constant in the web view, and closing must return to
        // ServiceInfo, the scene it was opened from.
        foreach (var (button, url) in new[] { ("TermsOfServiceClicked", ServiceInfoManager._termsOfService),
            ("PrivacyPlicyClicked", ServiceInfoManager._privacyPolicy), ("LicenseClicked", ServiceInfoManager._license),
            ("ContactCicked", ServiceInfoManager._contact), ("NotificationCicked", ServiceInfoManager._notification) })
        {
            Run("ServiceInfoManager." + button);
            Assert.Equal(url, Script<WebViewObject>().Url);
            Run("WebViewManager.CloseButtonClicked");
            Assert.Equal("ServiceInfo", Host.ActiveScene);
        }
        Run("ServiceInfoManager.BackButtonClicked");
        Assert.Equal("Main", Host.ActiveScene);
    }

    /// <summary>
    /// The method's name hides System.Environment inside this class, so its body names the full
    /// type.
    /// </summary>
    static void Environment(string name, string value) { System.Environment.SetEnvironmentVariable(name, value); }
}
