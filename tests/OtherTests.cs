/*
 * Covers the database terminal, the leaderboard rows, the colour quiz and the sound manager, each
 * driven through Scene input or direct calls on the singletons and checked against UI fields or
 * log lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BackOfSpace;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OtherTests : GameTest {
    [Fact]
    public void TheTerminalUpperCasesAndEnterSubmitsTheRegionCode() {
        Start();
        Scene.Run("active Database true");
        InputField field = Find<InputField>("Terminal");
        Text sts = Find<Text>("STS");
        // Typed letters arrive in upper case.
        Scene.Run("type abc");
        Assert.Equal("ABC", field.text);
        Scene.Run("Return");
        // ABC is not a code: Return clears the field and STS stays white.
        Assert.Equal("", field.text);
        Assert.Equal(Color.white, sts.color);
        // st and s typed apart still join into STS, which turns its label green on Return.
        Scene.Run("type st");
        Scene.Run("type s");
        Scene.Run("Return");
        Assert.Equal("", field.text);
        Scene.Run("show");
        Assert.True(Logged("STS: STS #00FF00FF"));
    }

    [Fact]
    public void ACompletedRegionsTimeGoesOnItsBoardAndTheSumOnceAllHaveOne() {
        Start();
        Saves.SelectContinent(Continents.Europe);
        Save.sc[1] = Save.sc[2] = Save.sc[3] = 1000;
        StartRun();
        // Europe is chosen and region 0's 12 satellites are answered right.
        for (int i = 0; i < 12; i++) Answer(true);

        LeadeboardLineUI first = Find<LeadeboardLineUI>("Row1");
        Assert.Equal("1.", first.rank.text);
        Assert.Equal("Europe", first.continent.text);
        Assert.Equal("PLAYER", first.player.text);
        // The rows show the last board filled: the sum of the four regions' times.
        Assert.Equal("00:03.20", first.time.text);
        // With the other three boards at 1000 each, the sum is 3000 plus about 200 for region 0,
        // shown as 00:03.20.
        Assert.InRange(SteamLeaderboards.DownloadEntries(0)[0].score, 199, 200);
        Assert.Equal(first.firstPlace, first.player.color);
        Assert.Equal(new List<string> { "PLAYER", "PLAYER" }, Find<PlayMakerFSM>("Row1").events);
        // Rows with no entry are encrypted; after 0.1 s row 2 shows nine characters.
        Assert.True(Find<LeadeboardLineUI>("Row2").encrypted);
        Scene.Run("wait 0.1");
        Assert.Equal(9, Find<LeadeboardLineUI>("Row2").player.text.Length);
    }

    [Fact]
    public void RowsKeepTheBestTimeAndMarkThePlayersOwnAndTheContinentFollowsTheChoice() {
        Start();
        // The persona name is set only around the rival's upload, so the later scores are the
        // player's.
        Environment.SetEnvironmentVariable("STEAM_PERSONA_NAME", "RIVAL");
        SteamLeaderboards.UploadScore(0, 5000, 0);
        Environment.SetEnvironmentVariable("STEAM_PERSONA_NAME", null);
        LeaderboardManager.main.AddScore(0, 8000);
        LeaderboardManager.main.AddScore(0, 9000);
        LeadeboardLineUI first = Find<LeadeboardLineUI>("Row1");
        LeadeboardLineUI second = Find<LeadeboardLineUI>("Row2");
        Assert.Equal("RIVAL", first.player.text);
        Assert.Equal("2.", second.rank.text);
        // RIVAL's 5000 leads, and the player's 9000 does not replace the kept 8000, so lower times
        // rank better; the player's own row is coloured localPlace.
        Assert.Equal("00:08.00", second.time.text);
        Assert.Equal(second.localPlace, second.time.color);
        Assert.Equal("EXIT", Find<PlayMakerFSM>("Row1").events[^1]);
        Assert.False(second.encrypted);
        Assert.True(Find<LeadeboardLineUI>("Row3").encrypted);

        Saves.SelectContinent(Continents.Asia);
        LeaderboardManager.main.AddScore(0, 9000);
        // Changing the continent relabels only the player's row; the rival keeps Africa.
        Assert.Equal("Asia", second.continent.text);
        Assert.Equal("Africa", first.continent.text);
    }

    [Fact]
    public void TheQuizJudgesTheClaimAgainstTheInkAndRefillsItsDeck() {
        Start();
        GSGameController quiz = Find<GSGameController>("ColorQuiz");
        Dictionary<string, string> inks = new Dictionary<string, string> { { "Red", "#FF0000FF" }, { "Green", "#00FF00FF" }, { "Blue", "#0000FFFF" } };
        // The player reads the word and its ink from show.
        bool Matching() {
            Scene.Run("show");
            string[] shown = Host.log.Last(l => l.StartsWith("QuizColor: ")).Split(' ');
            return inks[shown[1]] == shown[2];
        }
        quiz.StartGame(1);
        // Mouse0 answers that the word names its ink and Mouse1 that it does not, so Matching
        // picks the right button and its inverse the wrong one.
        for (int i = 0; i < 7; i++) Scene.Run(Matching() ? "Mouse0" : "Mouse1");
        Assert.Equal(7, Count("Correct"));
        // Three cards a deck: it was refilled twice and one card is left.
        Assert.Equal(1, quiz.list_Colors.Count);
        Scene.Run(Matching() ? "Mouse1" : "Mouse0");
        Assert.Equal(1, Count("Wrong"));
    }

    [Fact]
    public void SoundsPlayByNameWithPitchAndAtTheSavedVolumes() {
        string dir = Start();
        Saves.saveData.settingsData.audio = 3;
        Saves.saveData.settingsData.music = 4;
        Saves.Save();
        Start(dir);
        SoundManager sound = SoundManager.main;
        sound.PlayOneShot("max_sat", 1.3f);
        // Audio 3 and music 4 play at 0.60 and 0.80, 0.2 a step, and clip names match regardless
        // of case.
        Assert.True(Logged("sound Max_Sat pitch 1.30 volume 0.60"));
        sound.PlayOneShot("Arrival");
        Assert.True(Logged("sound Arrival pitch 1.00 volume 0.60"));
        sound.PlayOneShot("%_In2", 0.9f, 1.1f);
        // Two pitch values give a pitch somewhere between them.
        Assert.InRange(sound.aSource.pitch, 0.9f, 1.1f);
        sound.PlayOneShotMusic("Timer_End");
        Assert.True(Logged("sound Timer_End pitch 1.00 volume 0.80"));
        // An effect's pitch leaves the music that is playing alone.
        sound.PlayOneShot("max_sat", 1.3f);
        Assert.Contains(sound.gameObject.GetComponents<AudioSource>(), s => s.isPlaying && s.pitch == 1f);
        sound.PlayOneShot("Missing");
        // A missing name only logs a warning.
        Assert.True(Logged("Warning: Audio Clip: Missing was not found"));
    }
}
