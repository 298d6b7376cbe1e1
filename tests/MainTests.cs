using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The character's room: touching, stamina, HP, meters, level, login bonus, questionnaire, share, news.</summary>
public class MainTests : GameTest
{
    const string FreeTalk = "ねえねえ、名無し、何してるの？";

    /// <summary>
    /// The first Animator on the shown Hitomi object, or null if it has none; its State names the
    /// clip she is in.
    /// </summary>
    Animator Rig { get { return Shown("Hitomi").GetComponents<Animator>().FirstOrDefault(); } }

    /// <summary>The state text's last text (the input hides it again unless she is speaking).</summary>
    static string StateText { get { return Host.Objects.First(o => o.name == "hitomiStateText").GetComponent<Text>().text; } }

    [Fact]
    public void EnteringMainAppliesTheSavedLookAndShowsHpLevelAndInputMode()
    {
        // With hp 80 of a maximum of 100, the meter reads 80/100 and the heart fill is 0.8; level
        // 7.5 shows as 7.
        PlayerPrefs.SetString("current_skin", "hitomi.skins.casual");
        PrefsUtility.SaveList("current_item", new System.Collections.Generic.List<string> { "hitomi.items.hane_white" });
        PlayerPrefs.SetInt("hp", 80);
        PlayerPrefs.SetFloat("level", 7.5f);
        EnterMain();
        player.RunFor(0.5f);
        Assert.Equal("Body", AxisMap.GetBodyPart(AxisMap.Body).GetComponent<SpriteRenderer>().sprite.name);
        Assert.NotNull(Shown("hitomi.items.hane_white"));
        Assert.Equal("80/100", TextOf("hpMeterText"));
        Assert.Equal(0.8f, Shown("HeartMeter_Sleep").GetComponent<Image>().fillAmount, 2);
        Assert.Equal("7", TextOf("progress"));
        Assert.Equal("送信", TextOf("sendButtonText"));
        Assert.Equal("ひとみにはなしかける", TextOf("inputPlaceHolder"));
    }

    [Fact]
    public void TouchingLaughsSlipsAndFreesHerAndWhileAsleepATapAsksToRecover()
    {
        EnterMain(voice: true);
        Assert.True(Says(FreeTalk));
        player.RunFor(1f);
        // A double tap on her body brings one of the listed lines, and a double tap on Secret
        // later plays cute_jump.
        Run("doubletap Body");
        player.RunFor(0.2f);
        Assert.True(player.RunUntil(() => new[] { "くすぐったい！", "わーいわーい！", "ぽっ", "にゃんにゃん", "にゃあ", "はにゃあ" }.Contains(TextOf("HitomiUtterance")), 5f));
        player.RunFor(1.5f);
        Run("doubletap Secret");
        // The gesture waits for the clips she plays while she says her line.
        Assert.True(player.RunUntil(() => Rig?.State == "cute_jump", 10f));
        player.RunFor(3f);

        // Dragging her head 1.5 units and releasing makes her slip with one of the listed lines;
        // once her slip pose has finished, dragging her body back frees her.
        Run("touch Head", "drag 1 0", "drag 1.5 0", "release");
        Assert.True(BehaviorManager.IsSlipping);
        Assert.True(player.RunUntil(() => new[] { "うわー！！", "ちょっとー！", "転んじゃう！！", "起こしてよー！！" }.Contains(TextOf("HitomiUtterance")), 5f));
        // She is posed in the slip first; touch waits for that.
        Assert.True(player.RunUntil(() => !ManagerList.AnimationManager.IsSelfAnimationPlaying, 5f));
        Run("touch Body", "drag -4 2", "release");
        Assert.False(BehaviorManager.IsSlipping);

        // While she is asleep, a tap on her body asks whether to recover HP.
        Run("BehaviorManager.Sleep True");
        player.RunFor(1.5f);
        Assert.True(player.RunUntil(() => ManagerList.BehaviorManager.CurrentBehavior == BehaviorManager.Sleeping, 3f));
        Run("tap Body");
        Assert.Equal(AlertTextList.PopupText[AlertTextList.RecoverHp], TextOf("PopupText"));
    }

    [Fact]
    public void StaminaFallsWithTalkMakesHerSleepyThenAsleepAndRecoversWithTime()
    {
        // Two sent utterances take HP from 11 to 9, showing the sleepy text with the music
        // stopped; five more bring it to 5, where she sleeps and the music plays.
        PlayerPrefs.SetInt("hp", 11);
        EnterMain(voice: true);
        Assert.True(Says(FreeTalk));
        var music = Shown("BackGroundMusic").GetComponent<AudioSource>();
        Run("input UtteranceInput a", "UIManager.SendButtonClicked", "input UtteranceInput b", "UIManager.SendButtonClicked");
        Assert.Equal(9, ManagerList.HPManager.HP);
        Assert.Equal("どうやらひとみは眠そうです...", StateText);
        Assert.False(music.IsPlaying);
        for (int i = 0; i < 5; i++) Run("input UtteranceInput c", "UIManager.SendButtonClicked");
        Assert.Equal(5, ManagerList.HPManager.HP);
        Assert.Equal("ひとみは疲れて眠っているようです...", StateText);
        Assert.True(player.RunUntil(() => ManagerList.BehaviorManager.CurrentBehavior == BehaviorManager.Sleeping, 3f));
        Assert.True(music.IsPlaying);

        // 121 seconds of play give back 1 HP, from 5 to 6.
        player.RunFor(121f, 0.5f);
        Assert.Equal(6, ManagerList.HPManager.HP);
        // In the background the app may be ended without quitting: the time of the pause is saved already.
        Run("pause");
        Assert.Contains("\"timeOnPause\"", File.ReadAllText(Path.Combine(dataDir, "playerprefs.json")));

        Restart();
        // A pause 40 minutes ago restores 20 HP on entry, one per two minutes: 6 + 20 = 26, and
        // she is awake.
        PlayerPrefs.SetString("timeOnPause", DateTime.Now.AddMinutes(-40).ToBinary().ToString());
        EnterMain();
        Assert.Equal(26, ManagerList.HPManager.HP);
        Assert.NotEqual(BehaviorManager.Sleeping, ManagerList.BehaviorManager.CurrentBehavior);
    }

    [Fact]
    public void TheHpMeterExtendsMaxHpForDiamondsOrRecoversWithARewardedAd()
    {
        PlayerPrefs.SetInt("hp", 50);
        EnterAsTaro();
        // From 5 diamonds, extending max HP costs 3: max and current HP become 110, and the count
        // is 2, saved as free diamonds.
        Run("UIManager.onHpMeterClicked", "PopupManager.PanelYesButtonClicked");
        Assert.Equal(AlertTextList.PopupText[AlertTextList.AddHp], TextOf("alertText"));
        Run("PopupManager.onDiamondConfirmYesButtonClicked");
        Assert.True(player.RunUntil(() => ManagerList.HPManager.GetMaxHp() == 110, 3f));
        Assert.Equal(110, ManagerList.HPManager.HP);
        // The server takes the price and answers its counts; the input is free again.
        Assert.True(player.RunUntil(() => DiamondManager.Instance.GetNum() == 2 && !ManagerList.PopupManager.IsDisplayed, 2f));
        Assert.Equal(2, PlayerPrefs.GetInt("free_diamond", 0));

        // With 2 diamonds left, a second extension asks to buy diamonds instead.
        Run("UIManager.onHpMeterClicked", "PopupManager.PanelYesButtonClicked");
        Assert.Equal(AlertTextList.PopupText[AlertTextList.BuyDiamond], TextOf("alertText"));
        Run("PopupManager.CloseDiamondConfirm");

        // At 40 HP, a rewarded ad adds 15, bringing it to 55.
        ManagerList.HPManager.HP = 40;
        Run("UIManager.onHpMeterClicked", "PopupManager.PanelCenterButtonClicked");
        Assert.Equal(AlertTextList.PopupText[AlertTextList.AdsRecovery], TextOf("PopupText"));
        Run("PopupManager.PanelYesButtonClicked");
        Assert.Equal(55, ManagerList.HPManager.HP);
        Assert.True(player.RunUntil(() => TextOf("PopupText")?.StartsWith("動画を鑑賞しました！") == true, 3f));

        // The device shows more diamonds than the server holds: the server refuses with its message.
        DiamondManager.Instance.SetAllNum(0, 5);
        // The server still holds 2 from the earlier purchase, so it refuses the extension and max
        // HP stays 110.
        Run("PopupManager.PanelOKButtonClicked", "UIManager.onHpMeterClicked", "PopupManager.PanelYesButtonClicked", "PopupManager.onDiamondConfirmYesButtonClicked");
        Assert.True(player.RunUntil(() => TextOf("PopupText") == "ダイアモンドが足りません。", 3f));
        Assert.Equal(110, ManagerList.HPManager.GetMaxHp());
    }

    [Fact]
    public void TheMetersFeedHerAndPutHerToSleepAndWakeHer()
    {
        // With voice off, the empty line that she says on falling asleep ends as speech does and wakes her.
        EnterMain(voice: true);
        Assert.True(Says(FreeTalk));
        player.RunFor(1f);
        // Feeding puts her in Eating, plays eat_potato_start, and sends have_food.
        Run("UIManager.FoodMeterClicked", "PopupManager.PanelYesButtonClicked");
        Assert.True(player.RunUntil(() => ManagerList.BehaviorManager.CurrentBehavior == BehaviorManager.Eating, 3f));
        Assert.Equal("eat_potato_start", Rig.State);
        Assert.True(player.RunUntil(() => server.Requests.Contains("game.php have_food"), 2f));

        // The life meter offers sleep while she is awake and waking while she sleeps; each change
        // sends change_state, two in all, and waking brings her waking line.
        Run("UIManager.LifeMeterClicked");
        Assert.Equal(AlertTextList.PopupText[AlertTextList.Sleep], TextOf("PopupText"));
        Run("PopupManager.PanelYesButtonClicked");
        Assert.True(player.RunUntil(() => server.Requests.Contains("game.php change_state"), 3f));
        Run("UIManager.LifeMeterClicked");
        Assert.Equal(AlertTextList.PopupText[AlertTextList.Awake], TextOf("PopupText"));
        Run("PopupManager.PanelYesButtonClicked");
        Assert.True(Says("起きたーー！！"));
        Assert.Equal(2, server.Requests.Count(r => r == "game.php change_state"));
    }

    [Fact]
    public void TalkRaisesTheLevelAndEveryFifthDropsADiamond()
    {
        // Each sent utterance adds 0.02 to the level: 9.97 goes to 9.99, then to 10.01. Crossing
        // 10 plays the stage animation once, sends set_level and drops one more ball.
        PlayerPrefs.SetFloat("level", 9.97f);
        EnterMain();
        Assert.True(Says(FreeTalk));
        // No random ball falls while the balls are counted.
        ManagerList.FallingSkillManager.enabled = false;
        int balls = SkillBallScript.BallCount;
        Run("input UtteranceInput こんにちは", "UIManager.SendButtonClicked");
        Assert.Equal(9.99f, PlayerPrefs.GetFloat("level", 0f), 3);
        Run("input UtteranceInput こんにちは", "UIManager.SendButtonClicked");
        Assert.Equal(10.01f, PlayerPrefs.GetFloat("level", 0f), 3);
        Assert.Equal(1, Shown("stage").GetComponent<Animation>().PlayCount);
        Assert.True(player.RunUntil(() => server.Requests.Contains("game.php set_level"), 2f));
        Assert.Equal(balls + 1, SkillBallScript.BallCount);
    }

    [Fact]
    public void TheFirstMainOfTheDayDropsADiamondThatATapTurnsIntoAFreeDiamond()
    {
        EnterMain();
        // Before 4 o'clock the test only checks that no ball fell. Otherwise a tap turns the ball
        // into 1 diamond through increase_coin with a sound, and a restart the same day drops
        // none.
        bool bonusTime = DateTime.Now.Hour >= 4;
        Assert.Equal(bonusTime ? 1 : 0, SkillBallScript.BallCount);
        if (!bonusTime) return;
        Run("click SkillBall");
        Assert.True(player.RunUntil(() => DiamondManager.Instance.GetNum() == 1, 3f));
        Assert.Contains("game.php increase_coin", server.Requests);
        Assert.NotEmpty(Shown("SESpeaker").GetComponent<AudioSource>().Played);

        Restart();
        EnterMain();
        Assert.Equal(0, SkillBallScript.BallCount);
    }

    [Fact]
    public void AQuestionFromTheServerIsAskedAnsweredAndLeavesTheQueue()
    {
        EnterAsTaro();
        // User 1001's question queue starts with q1; agreeing asks it, and after the blackout she
        // reads the question out.
        Assert.Equal("q1", ManagerList.QuestionManager.GetNewQuestion().question_id);
        Run("UIManager.NotificationClicked");
        Assert.Equal(AlertTextList.PopupText[AlertTextList.Question], TextOf("PopupText"));
        Run("PopupManager.PanelYesButtonClicked");
        Run("Overlay.OnBlackedOut");
        Assert.True(Says("こんにちは。私はさくらのひとみです。実はさくらさんはカレーが大好きなんだって。あなたの好きな食べ物は？", 30f));
        // The answer panel is ready once its x scale reaches 1; sending the answer hides it,
        // empties the queue and sends add_answer.
        Assert.True(player.RunUntil(() => Shown("QuestionAnswer")?.transform.localScale.x == 1f, 2f));
        Run("input AnswerInput ラーメン", "UIManager.AnswerSendButtonClicked");
        Assert.Null(Shown("QuestionAnswer"));
        Assert.Null(ManagerList.QuestionManager.GetNewQuestion());
        Assert.True(player.RunUntil(() => server.Requests.Contains("game.php add_answer"), 2f));
    }

    [Fact]
    public void SharingWritesAScreenshotAndHandsItToTheShareSheet()
    {
        EnterMain();
        Run("UIManager.onShareButtonClicked");
        Assert.Equal(AlertTextList.PopupText[AlertTextList.TakePicture], TextOf("PopupText"));
        // Agreeing writes a screenshot file and hands its path, a text with the hashtag and an
        // install link to SocialConnector.
        Run("PopupManager.PanelYesButtonClicked");
        Assert.True(player.RunUntil(() => SocialConnector.SocialConnector.LastImagePath is not null, 3f));
        Assert.True(File.Exists(SocialConnector.SocialConnector.LastImagePath));
        Assert.Contains("#わたしのAIひとみ", SocialConnector.SocialConnector.LastText);
        Assert.EndsWith("/install/", SocialConnector.SocialConnector.LastUrl);
    }

    [Fact]
    public void TheNewsButtonOpensTheNewsAndItsCloseReturnsToMain()
    {
        EnterMain();
        Assert.True(Says(FreeTalk));
        // Her reply to the news question says there is news; the button then opens the latest news
        // page in the web view, and closing it keeps Main.
        Run("input UtteranceInput ニュースある？", "UIManager.SendButtonClicked");
        Assert.True(Says("新しいお知らせがあるよ！"));
        Run("UIManager.onNewsButtonClicked");
        Assert.Equal("https://news.example/hitomi/latest", Script<WebViewObject>().Url);
        Run("WebViewManager.CloseButtonClicked");
        Assert.Equal("Main", Host.ActiveScene);
    }

    [Fact]
    public void TheFlashbackTypesItsTextOnItsPanel()
    {
        EnterMain();
        // The flashback types its text in steps: first the short line, then the same line with
        // more dots.
        Run("UIManager.StartFlashBack");
        Assert.True(player.RunUntil(() => Shown("flashBack") is not null, 2f));
        Assert.True(player.RunUntil(() => TextOf("flashText") == "おや。", 3f));
        Assert.True(player.RunUntil(() => TextOf("flashText") == "おや。。。。？", 2f));

        // Her age goes on from the saved one (成長体 by default) to the next.
        Run("LevelManager.RaiseAge");
        Assert.True(player.RunUntil(() => TextOf("ageText") == "成熟体", 3f));
    }
}
