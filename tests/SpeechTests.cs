/*
 * Checks her voice, spoken input, background music and sound effects against the played lists of
 * audio sources and the synthesis requests the local server saw. With voice on, each line is
 * synthesized and played, and server.Spoken holds each request's text; with voice off nothing is
 * synthesized. Spoken input is driven by say commands, and the music volume shows the drop while
 * listening. Settings are read back from PlayerPrefs, and Restart shows that a new run applies
 * them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The character's voice through the text-to-speech stand-in, spoken input, music and sound effects.</summary>
public class SpeechTests : GameTest
{
    const string FreeTalk = "ねえねえ、名無し、何してるの？";

    /// <summary>
    /// Looked up again on each access, so the speaker in the current scene is read.
    /// </summary>
    AudioSource Speaker { get { return Shown("HitomiSpeaker").GetComponent<AudioSource>(); } }

    [Fact]
    public void VoiceOnSynthesizesEachLineFromItsSsmlAndPlaysItForItsLengthBeforeTheNext()
    {
        EnterMain(voice: true);
        Assert.True(Says(FreeTalk));
        var first = Speaker.Played.Last();
        var spoken = server.Spoken.Single(s => s.Contains(FreeTalk));
        // The sample count must equal the clip length times 16000; for example, a 2.5-second clip
        // gives samples=40000.
        Assert.EndsWith(" samples=" + System.Math.Round(first.length * 16000), spoken);
        Assert.InRange(first.length, 0.5f, 10f);

        Run("BehaviorManager.Say 高い声 HighVoice", "BehaviorManager.Say 速い声 FastVoice");
        Assert.True(Says("高い声"));
        float shown = Time.time;
        Assert.True(Says("速い声"));
        // The second line may show only after the first clip has played, allowing 0.5 seconds of
        // slack.
        Assert.True(Time.time - shown >= Speaker.Played[Speaker.Played.Count - 2].length - 0.5f);
        // The voice style names become pitch=2.0 and rate=4.0 in the request text.
        Assert.Contains(server.Spoken, s => s.StartsWith("pitch=2.0") && s.Contains("高い声"));
        Assert.Contains(server.Spoken, s => s.Contains("rate=4.0") && s.Contains("速い声"));

        // A line that starts with "-" is spoken too, and the next follows it.
        Run("input UtteranceInput -_-こんにちは", "UIManager.SendButtonClicked");
        Assert.True(Says("-_-こんにちは、名無し！来てくれてうれしいな。"));
        Run("input UtteranceInput 元気？", "UIManager.SendButtonClicked");
        Assert.True(Says("わたしは元気だよ！名無しは元気？？"));

        // A synthesis that fails is asked for again, and the line is spoken once the service answers.
        server.Failing.Add("textToSpeech");
        Run("BehaviorManager.Say もう一度");
        player.RunFor(1f);
        server.Failing.Clear();
        Assert.True(Says("もう一度"));
    }

    [Fact]
    public void VoiceOffShowsTheLineWithoutSynthesisAndFinishesWhenTheTypingEnds()
    {
        EnterMain();
        Assert.True(Says(FreeTalk));
        Assert.Empty(server.Spoken);
        // The sound queue empties and speaking ends within a second, leaving her behavior as
        // Nothing.
        Assert.True(player.RunUntil(() => ManagerList.SoundManager.GetSQueueCount() == 0 && !ManagerList.SoundManager.IsSpeaking, 1f));
        Assert.Equal(BehaviorManager.Nothing, ManagerList.BehaviorManager.CurrentBehavior);
    }

    [Fact]
    public void TappingTheUtteranceStopsTheSpeech()
    {
        EnterMain(voice: true);
        Assert.True(player.RunUntil(() => Speaker.IsPlaying, 15f));
        Run("UIManager.HitomiUtteranceClicked");
        // Tapping stops the clip at once but keeps the whole line shown; the speaking flag clears
        // within 1.5 seconds.
        Assert.False(Speaker.IsPlaying);
        Assert.Equal(FreeTalk, TextOf("HitomiUtterance"));
        Assert.True(player.RunUntil(() => !ManagerList.SoundManager.IsSpeaking, 1.5f));
    }

    [Fact]
    public void SpokenInputGoesToTheChatAndSilenceShowsTheFailure()
    {
        EnterMain();
        Assert.True(Says(FreeTalk));
        var music = Shown("BackGroundMusic").GetComponent<AudioSource>();
        Run("UIManager.ChangeInputMode");
        Assert.Equal(UserManager.SPEECH_INPUT, PlayerPrefs.GetInt("input_type", 0));
        Run("UIManager.SendButtonClicked");
        // Music drops to 0.01 while listening and returns to 0.15 once text is recognized.
        Assert.Equal(0.01f, music.volume);
        Run("say 元気？");
        Assert.Equal(0.15f, music.volume);
        Assert.True(Says("わたしは元気だよ！名無しは元気？？"));

        // In speech mode the recognizer opens again by itself once she has spoken.
        Assert.True(player.RunUntil(() => TextOf("inputPlaceHolder").StartsWith("音声認識中"), 1f));
        // A say with no words counts as silence: the placeholder shows the failure, then its
        // longer form within three seconds, and the music volume is restored.
        Run("say");
        Assert.Equal("認識失敗", TextOf("inputPlaceHolder"));
        Assert.True(player.RunUntil(() => TextOf("inputPlaceHolder") == "認識失敗・・・", 3f));
        Assert.Equal(0.15f, music.volume);
    }

    [Fact]
    public void MusicFollowsTheBgmSettingAndEffectsPlayByName()
    {
        EnterMain();
        var music = Shown("BackGroundMusic").GetComponent<AudioSource>();
        Assert.True(music.IsPlaying);
        var effects = SoundEffectManager.GetInstance();
        // Play returns a state machine: a known effect runs until SUCCEEDED, and an unknown name
        // is FAILED at once.
        var played = effects.Play("ポテチ");
        Assert.NotEqual(GeneralStateMachine.State.FAILED, played.Now);
        Assert.True(player.RunUntil(() => played.Now == GeneralStateMachine.State.SUCCEEDED, 1f));
        Assert.Single(Shown("SESpeaker").GetComponent<AudioSource>().Played);
        Assert.Equal(GeneralStateMachine.State.FAILED, effects.Play("ない音").Now);

        // With bgm and se saved as 0 before Restart, the next run starts without music and drops
        // effects.
        PlayerPrefs.SetInt("bgm", 0);
        PlayerPrefs.SetInt("se", 0);
        Restart();
        EnterMain();
        Assert.False(Shown("BackGroundMusic").GetComponent<AudioSource>().IsPlaying);
        SoundEffectManager.GetInstance().Play("ポテチ");
        Assert.Empty(Shown("SESpeaker").GetComponent<AudioSource>().Played);
    }

    [Fact]
    public void SettingsRowsSwitchSaveAndBgmStartsOrStopsTheMusicAndBackCloses()
    {
        EnterMain();
        Run("UIManager.SettingButtonClicked");
        Assert.True(player.RunUntil(() => Shown("SettingPanel") is not null, 3f));
        var music = Shown("BackGroundMusic").GetComponent<AudioSource>();
        Assert.True(music.IsPlaying);
        // BGM and SE switch from ON to OFF and Voice from OFF to ON; each click saves its value at
        // once and updates the row text.
        Run("click BGM : ON", "click SE : ON", "click Voice : OFF");
        Assert.False(music.IsPlaying);
        Assert.Equal(new[] { 0, 0, 1 }, new[] { PlayerPrefs.GetInt("bgm", -1), PlayerPrefs.GetInt("se", -1), PlayerPrefs.GetInt("voice", -1) });
        Assert.Contains("SettingText \"BGM : OFF\"", Host.Screen());
        Run("click BGM : OFF");
        Assert.True(music.IsPlaying);
        Run("SettingPanel.onBackButtonClicked");
        Assert.Null(Shown("SettingPanel"));
    }
}
