/*
 * Plays runs in Treasury, region 0, and checks progress and completion, restarts after a wrong
 * answer or the countdown's end, the drone multiplier and signal, download pay and the three
 * skills. StartRun begins an attempt, Answer gives a right or wrong answer and SatIndex is the
 * satellite reached.
 */
using BackOfSpace;
using TMPro;
using UnityEngine;
using Xunit;

public class RunTests : GameTest {
    [Fact]
    public void RightAnswersDownloadEachSatelliteAndTheLastCompletesTheRegion() {
        Start();
        StartRun();
        for (int i = 0; i < 4; i++) Answer(true);
        // A new country: the bar is shown full, then eases back to the new country's start.
        Assert.Equal("100%", Gm.txtBarPercentage.text);
        Assert.True(Logged("fsm Saved/SAVED UPDATE"));
        Scene.Run("wait 0.5");
        // Half a second in, the bar is still easing; after a second it rests at the country's
        // start scale 0.15 with 0%.
        Assert.InRange(Gm.goBar.transform.localScale.x, 0.15f, 0.5f);
        Scene.Run("wait 0.5");
        Assert.Equal(0.15f, Gm.goBar.transform.localScale.x);
        Assert.Equal("0%", Gm.txtBarPercentage.text);
        for (int i = 4; i < 11; i++) Answer(true);

        Assert.Equal(11, SatIndex);
        // Each satellite downloads 10, so eleven give 110; with the bar per country, 75% is three
        // of the last country's four.
        Assert.Equal(110f, Gm.dataCollected);
        Assert.True(Save.regionsSaveData[0].countriesSaveData[0].completed);
        Assert.True(Logged("sound Arrival") && Logged("sound 10 pitch") && Logged("sound 1 pitch"));
        // The first country max plays one clip and the second the other.
        Assert.True(Logged("sound Max_Country pitch") && Logged("sound Max_Country2 pitch"));
        Assert.Equal("75%", Gm.txtBarPercentage.text);

        // The twelfth answer completes the region: the timer stops, the menu returns and the index
        // goes back to 0.
        Answer(true);
        Assert.True(Save.regionsSaveData[0].completed);
        Assert.True(Logged("fsm Gameplay/Gameplay REGION_COMPLETE"));
        Assert.True(Logged("Analytics event COMPLETE_TREASURY"));
        Assert.False(Gm.timerStarted);
        Assert.True(Gm.isMainMenu);
        Assert.Equal(0, SatIndex);
    }

    [Fact]
    public void AWrongAnswerOrTheCountdownsEndStartsTheAttemptOver() {
        Start();
        StartRun();
        Answer(true);
        Answer(true);
        Answer(false);

        // The wrong third answer restarts at 0 with the timer still running; 2 of 12 is 16.67%,
        // stored as 16.6.
        Assert.Equal(0, SatIndex);
        Assert.True(Gm.timerStarted);
        Assert.Equal(1, Save.regionsSaveData[0].lossTimes);
        Assert.Equal(16.6f, Save.regionPrevious[0]);
        Assert.True(Logged("Analytics event DIE_TREASURY"));

        // Reaching the satellites done before shows the new-record banner.
        Answer(true);
        Assert.False(Gm.newRecordGO.activeSelf);
        Answer(true);
        Assert.True(Gm.newRecordGO.activeSelf);

        // At 4.7 s the timer shows seconds and hundredths; a second later the countdown's end
        // restarts like a wrong answer, counts a second loss and puts the signal back to 6.
        Scene.Run("wait 4.7");
        Assert.Matches(@"^0\d\.\d\d$", Gm.txtTimer.text);
        Assert.True(Logged("anim Camera Cam_Timer_End") && Logged("sound Timer_End"));
        Scene.Run("wait 1");
        Assert.True(Logged("fsm Gameplay/Gameplay TIMER_END"));
        Assert.Equal(0, SatIndex);
        Assert.Equal(2, Save.regionsSaveData[0].lossTimes);
        Assert.Equal(6f, Gm.signal);
    }

    [Fact]
    public void TheMultiplierCarriesItsFractionAndThePreviewMatchesIt() {
        Start();
        Gm.drones = 5;
        Assert.Equal(1.444f, Gm.GetMultiplierNew(), 3);

        // 18 drones give x2.4: two steps, two steps, then three with the carried fraction.
        Gm.drones = 18;
        // Each answer adds 2.4 to the carried fraction: 2.4 steps 2, 2.8 steps 2, 3.2 steps 3, so
        // the index goes 2, 4, 7 and the label shows the last step, x3.
        Assert.Equal("x2.4", Gm.GetMultiplierString());
        Assert.Equal(Gm.GetMultiplierNew(), Gm.GetMultiplierBasedOnDrones(18), 4);
        Assert.Equal(3f, Gm.GetMultiplierBasedOnDrones(30), 4);
        StartRun();
        Answer(true);
        Answer(true);
        Assert.Equal(4, SatIndex);
        Answer(true);
        Assert.Equal(7, SatIndex);
        Assert.Equal("x3", Gm.multiplierTxt.text);

        Gm.drones = 1000;
        // A thousand drones stop at the cap of 8.
        Assert.Equal(8f, Gm.GetMultiplierNew());
    }

    [Fact]
    public void TheSignalRunsFromStartToEndAndDronesPullItToTheMax() {
        Start();
        Assert.Equal(6f, Gm.signal);
        // InitializeRegion(0, 2, 3) sets the signal to 4; 100 drones reach 8 and 50 give Lerp(4,
        // 8, 49/99), about 5.98, so drones 1 to 100 span the range.
        Gm.InitializeRegion(0, 2, 3);
        Assert.Equal(4f, Gm.signal);
        Gm.drones = 100;
        Gm.CalculateSignal();
        Assert.Equal(8f, Gm.signal);
        Gm.drones = 50;
        Gm.CalculateSignal();
        Assert.Equal(Mathf.Lerp(4, 8, 49f / 99f), Gm.signal, 4);
    }

    [Fact]
    public void DownloadPaysAFullRunWholeAndOtherwiseOnlyTheImprovement() {
        Start();
        RegionInfo info = DataManager.main.regionInfos[0];
        SatteliteSaveData sat = new SatteliteSaveData(10);
        // A SatteliteSaveData of 10 pays 0.4 × 10 = 4 on the first run; 0.7 pays only the rise to
        // 7, so 3; 0.5 is under the best and pays 0; a full run pays da whole, 3; all four runs go
        // into r.
        Assert.Equal(4f, Gm.CalculateDownload(sat, new SatRun(1, 0.4f), info), 4);
        Assert.Equal(3f, Gm.CalculateDownload(sat, new SatRun(1, 0.7f), info), 4);
        Assert.Equal(0f, Gm.CalculateDownload(sat, new SatRun(1, 0.5f), info));
        sat.da = 3;
        Assert.Equal(3f, Gm.CalculateDownload(sat, new SatRun(1, 1f), info));
        Assert.Equal(4, sat.r.Count);
    }

    [Fact]
    public void SkippingStopsAtTheRegionsEnd() {
        Start();
        StartRun();
        // From index 0, a skip of 20 counts 11 skipped, completes the region once and plays no
        // Max_Sat.
        Assert.Equal("region_done", Gm.SkipSatellites(20));
        Assert.Equal(11, Saves.statistics.stroopsSkippedRF);
        Assert.True(Save.regionsSaveData[0].completed);
        Assert.Equal(1, Count("REGION_COMPLETE"));
        Assert.False(Logged("sound Max_Sat"));
    }

    [Fact]
    public void TunnelVisionStartsOnAFastStreakAndItsSkipsPassWrongAnswers() {
        Start();
        // The seeded sum of 1 over 1 click makes the average reaction one second.
        Saves.statistics.correctClicks = 1;
        Saves.statistics.correctReactionSum = 1;
        Gm.InitializeRegion(0);
        Saves.SetTunnelVisionOnOff(true);
        StartRun();
        for (int i = 0; i < 4; i++) Answer(true);
        Assert.False(SkillManager.main.isTVActive);
        Answer(true);
        Assert.True(SkillManager.main.isTVActive);
        Assert.Equal(1, SkillManager.main.skipsLeft);

        Answer(false);
        // A wrong answer while the skill is active moves on to index 6 instead of restarting, and
        // ends the skill.
        Assert.Equal(6, SatIndex);
        Assert.Equal(2, Saves.statistics.stroopsSkippedTV);
        Assert.False(SkillManager.main.isTVActive);

        // A slow answer breaks the streak.
        Answer(true);
        Assert.Equal(1, SkillManager.main.currentTVCorrectStroops);
        Scene.Run("wait 1.5");
        Answer(true);
        Assert.Equal(0, SkillManager.main.currentTVCorrectStroops);
    }

    [Fact]
    public void DemonsLeverageNeedsFourAnswersAfterAResetThenOpensItsWindowUntilAFail() {
        Start();
        // A chance of 100 makes the trigger certain, so only the answer count holds it back: after
        // four answers skipsLeft reads -4.
        SkillManager.main.dlChancePerLevel[1] = 100;
        Saves.SetDemonsLeverageOnOff(true);
        Gm.drones = 5;
        StartRun();
        for (int i = 0; i < 4; i++) Answer(true);
        Assert.False(SkillManager.main.isDLActive);
        Assert.Equal(-4, SkillManager.main.skipsLeft);

        Answer(true);
        Assert.True(SkillManager.main.isDLActive && SkillManager.main.isDLWindowActive);
        // While active, the signal is 3 and the multiplier 1 rather than five drones' 1.444, and a
        // wrong answer advances one satellite.
        Assert.Equal(3f, Gm.signal);
        Assert.Equal(1f, Gm.GetMultiplierNew());
        int before = SatIndex;
        Answer(false);
        Assert.Equal(before + 1, SatIndex);
        Assert.Equal(2, Saves.statistics.stroopsSkippedDL);

        // The countdown's end 3.1 s later closes the skill and its window and puts skipsLeft at 0.
        Scene.Run("wait 3.1");
        Assert.True(Logged("TIMER_END"));
        Assert.False(SkillManager.main.isDLActive || SkillManager.main.isDLWindowActive);
        Assert.Equal(0, SkillManager.main.skipsLeft);
    }

    /// <summary>Presses Space on the frame after each of the next beats.</summary>
    static void ClickBeats(int _beats) {
        for (int beat = 0; beat < _beats; beat++) {
            int heard = Count("sound Beat");
            while (Count("sound Beat") == heard) Host.Frame();
            Scene.Run("Space");
        }
    }

    [Fact]
    public void ARhythmicStreakRaisesThePitchAndTriggersRFWhichSkipsAtOneStep() {
        Start();
        RythmicFeelManager rf = RythmicFeelManager.main;
        Saves.SetRythmicFeelOnOff(true);
        rf.SetSpaceMode(true);
        Gm.drones = 30;
        rf.StartPlay(120);
        ClickBeats(4);
        Scene.Run("wait 0.1");

        Assert.Equal(4, Saves.statistics.correctRF);
        // The hits play RF_Correct at rising pitch, 1.00 then 1.10, and trigger RF.
        Assert.True(Logged("sound RF_Correct pitch 1.00") && Logged("sound RF_Correct pitch 1.10"));
        Assert.True(Logged("sound RF_Correct14") && Logged("sound RF_Correct15"));
        Assert.True(Logged("fsm Gameplay/EFFECTS RF"));
        // On a new save RF is at level 1: it skips levelValues[1] satellites, one step each.
        Assert.Equal(3, SatIndex);
        Assert.Equal(3, Saves.statistics.stroopsSkippedRF);
        Assert.True(SkillManager.main.isRFActive);
        // Thirty drones would give 3, but the multiplier reads 1 while RF is active.
        Assert.Equal(1f, Gm.GetMultiplierNew());

        // A missed beat breaks the streak.
        Scene.Run("wait 1");
        Assert.True(Logged("sound RF_Incorrect"));
        Assert.Equal(0, rf.GetAmountOfLastRightAnswers());
        Scene.Run("wait 9");
        Assert.False(SkillManager.main.isRFActive);

        // ScaleTime eases rather than sets: the time scale is still 1 at once and 0.5 after 0.6 s,
        // with the music pitch following.
        rf.ScaleTime(0.5f);
        Assert.Equal(1f, Time.timeScale);
        Scene.Run("wait 0.6");
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Equal(0.5f, rf.musicSource.pitch);
    }

    [Fact]
    public void TheStreakCountsOnlyTheHitsAfterTheLastMiss() {
        Start();
        RythmicFeelManager rf = RythmicFeelManager.main;
        rf.clicksOnBeat.AddRange(new[] { true, false, true, true });
        // Only hits after the last miss count: true, false, true, true gives 2, and two more trues
        // make 4.
        Assert.Equal(2, rf.GetAmountOfLastRightAnswers());
        rf.clicksOnBeat.AddRange(new[] { true, true });
        Assert.Equal(4, rf.GetAmountOfLastRightAnswers());
    }

    [Fact]
    public void TheSavedRFLevelSetsTheSkipAmountAfterALoad() {
        string dir = Start();
        RythmicFeelManager.main.LevelUp();
        Assert.Equal(2, Save.rfLevel);
        Start(dir);
        // Level 2 survives the reboot and sets a skip of 5; two more LevelUps stop at level 3.
        Assert.Equal(5, RythmicFeelManager.main.GetRFSkipAmount());
        RythmicFeelManager.main.LevelUp();
        RythmicFeelManager.main.LevelUp();
        Assert.Equal(3, Save.rfLevel);
    }
}
