/*
 * Drives the main menu through Scene commands and checks region browsing, the completion bar with
 * its chips and NPC name, tool unlocks, discovery markers, the order NPCs unlock in and the
 * announcer's voice hints. CompleteRegion edits the loaded save so finished regions need not be
 * played.
 */
using System.Globalization;
using BackOfSpace;
using TMPro;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest {
    /// <summary>
    /// Marks a region completed; with _maxed each satellite's da is also set to 0, which the first
    /// test shows as a maxed region: 200% and ten gold chips.
    /// </summary>
    static void CompleteRegion(int _region, bool _maxed) {
        Save.regionsSaveData[_region].completed = true;
        foreach (CountrySaveData country in Save.regionsSaveData[_region].countriesSaveData)
            foreach (SatteliteSaveData sat in country.sattelitesSaveData)
                if (_maxed) sat.da = 0;
    }

    [Fact]
    public void BrowsingStopsAtTheCompletedCountAndTheBarCountsUpToGold() {
        Start();
        // With no region completed, Right cannot leave region 0.
        Scene.Run("Right");
        Assert.Equal(0, Gm.curSelectedRegion);

        CompleteRegion(0, true);
        Save.regionPrevious[1] = 50;
        Scene.Run("Right");
        Scene.Run("Right");
        // Two presses after one completion still stop at 1: browsing goes no further than the
        // number of completed regions.
        Assert.Equal(1, Gm.curSelectedRegion);
        Assert.Equal("ARMORY", Gm.txtProgressBarRegion.text);
        Assert.Equal("PREV.50%", Find<TextMeshPro>("PreviousResultLabel").text);
        Assert.Equal("CONDOR-1", Gm.txtSatteliteName.text);

        Scene.Run("Left");
        Scene.Run("wait 2");
        // Back on the maxed region 0, the bar counts up for two seconds to 200%.
        Assert.Equal("200%", Gm.progressTxt.text);
        Assert.Equal("ADA VOSS", Find<TextMeshPro>("NPCName").text);
        // The announcer's hint: the first completed region's NPC is waiting.
        Scene.Run("show");
        Assert.True(Logged("chips: lit 10, gold 10") && Logged("on: NewStats NewSystem NewSell NewBuy PressSpace Skills TV"));

        // The database terminal holds the arrows.
        Scene.Run("active Database true");
        Scene.Run("Right");
        Assert.Equal(0, Gm.curSelectedRegion);
    }

    [Fact]
    public void APartlyDoneRegionLightsItsTensAndPulsesTheNextChip() {
        Start();
        // 4 of Treasury's 12 satellites is 33%, so Chip0 to Chip2 light for the three tens, Chip3
        // shows as the next chip and Chip4 stays hidden.
        for (int i = 0; i < 4; i++) Save.regionsSaveData[0].countriesSaveData[0].sattelitesSaveData[i].d = true;
        Gm.AnimateCompletionBar(0);
        Scene.Run("wait 2");
        Assert.Equal("33%", Gm.progressTxt.text);
        Assert.True(Host.Find("Chip3").activeSelf);
        Assert.False(Host.Find("Chip4").activeSelf);
        Assert.Equal("ChipTreasury", Find<MeshRenderer>("Chip0").material.name);
        // The name is checked only by its shape: it starts with AD and has its space at index 3.
        Assert.Equal(3, Find<TextMeshPro>("NPCName").text.IndexOf(' '));
        Assert.StartsWith("AD", Find<TextMeshPro>("NPCName").text);
    }

    [Fact]
    public void EachToolUnlocksTogglesAndCounts() {
        Start();
        Saves.UnlockSignalAnalyzer();
        Saves.SetSignalAnalyzerOnOff(true);
        Saves.UnlockTunnelVision();
        Saves.SetTunnelVisionOnOff(true);
        Saves.UnlockDemonsLeverage();
        Saves.UnlockRythmicFeel();
        Saves.SetRythmicFeelOnOff(false);
        Saves.UnlockSnap();
        Saves.SetSnapOnOff(true);
        Saves.LockSnap();
        // Five unlocks less the locked Snap leave 4 unlocked, while GetUSBCount reads 3; the
        // expected events name none for Snap.
        Assert.Equal(4, Saves.GetUSBUnlockedCount());
        Assert.Equal(3, Saves.GetUSBCount());
        foreach (string e in new[] { "NPC_Skill_Unlock_DEAR", "USB_SIGNALANALYZER_ON", "NPC_Skill_Unlock_OLDTV", "USB_TUNNELVISION_ON", "NPC_Skill_Unlock_DEMON", "NPC_Skill_Unlock_MILF", "USB_RHYTHMICFEEL_OFF" })
            Assert.True(Logged("Analytics event " + e), e);

        // The analyzer's bar follows the countdown; its mark stands where full data ends.
        StartRun();
        Scene.Run("wait 1");
        Scene.Run("show");
        // The bar is curSignal over 8 with two decimals in the invariant culture, so the expected
        // line does not depend on the machine's locale.
        Assert.True(Logged($"signal analyzer: bar {(Gm.curSignal / 8).ToString("F2", CultureInfo.InvariantCulture)}, full data from 0.56"));
        Saves.LockSignalAnalyzer();
        Assert.False(Gm.signalAnalyzer.activeSelf);
    }

    [Fact]
    public void DiscoveriesClearTheirMarkersAndAreSaved() {
        string dir = Start();
        Assert.True(Host.Find("NewStats").activeSelf);
        Saves.DBDiscovered();
        Saves.StatsDiscovered();
        Saves.SysDiscovered();
        Saves.SellDiscovered();
        Saves.SettingDiscovered();
        Saves.NPCTyped(0);
        Saves.NPCTyped(0);
        Saves.RegionTyped(0);
        Assert.True(Announcer.main.isTypingDB);
        // Typing NPC 0 twice logs its event once.
        Assert.Equal(1, Count("Analytics event NPC_TYPED_0"));
        Assert.True(Logged("Analytics event ENTER_TERMINAL") && Logged("Analytics event ENTER_STATS") && Logged("Analytics event ENTER_SYSTEM"));

        Start(dir);
        Assert.True(Save.databaseDiscovered && Save.settingsDiscovered && Save.npcTyped[0] && Save.regionTyped[0]);
        // After the reboot every flag is read back and only the Buy marker still shows, until
        // BuyDiscovered.
        Assert.False(Host.Find("NewStats").activeSelf || Host.Find("NewSystem").activeSelf || Host.Find("NewSell").activeSelf);
        Assert.True(Host.Find("NewBuy").activeSelf);
        Saves.BuyDiscovered();
        Assert.False(Host.Find("NewBuy").activeSelf);
    }

    [Fact]
    public void NPCsUnlockInRegionOrderUntilTheyFinishTalking() {
        Start();
        Assert.False(Saves.GetNPCUnlockedState(0));
        CompleteRegion(0, false);
        CompleteRegion(1, false);
        // NPC 0 unlocks once regions are completed; NPC 1 waits until NPC 0 is typed, and
        // finishing the talk with it locks it again.
        Assert.True(Saves.GetNPCUnlockedState(0));
        Assert.False(Saves.GetNPCUnlockedState(1));
        Saves.NPCTyped(0);
        Assert.True(Saves.GetNPCUnlockedState(1));
        Saves.FinishedTalkingWithNPC(1);
        Assert.False(Saves.GetNPCUnlockedState(1));
    }

    [Fact]
    public void TheAnnouncerPrefersTheSellHintThenTheFirstUntypedNPC() {
        Start();
        AudioSource voice = Announcer.main.audioSource;
        CompleteRegion(0, false);
        CompleteRegion(1, false);
        Saves.NPCTyped(0);
        Announcer.main.EnterTyping();
        Announcer.main.Refresh(0);
        // With NPC 0 typed, the voice loops NPC_1's clip at 0.6 volume.
        Assert.Equal("NPC_1", voice.clip.name);
        Assert.True(voice.loop && voice.isPlaying);
        Assert.Equal(0.6f, voice.volume);

        Gm.money = 1000;
        Announcer.main.Refresh(0);
        // Money of 1000 switches it to the sell hint, which comes before any NPC.
        Assert.Equal("Sell_Hint", voice.clip.name);

        Saves.SellDiscovered();
        Saves.NPCTyped(1);
        Assert.True(Announcer.main.typeRegionGO.activeSelf);
        Assert.False(Announcer.main.pressSpaceText.activeSelf);
        // With selling discovered and both NPCs typed, the region prompt shows, the clip is
        // cleared and the volume is back at 1.
        Assert.Null(voice.clip);
        Assert.Equal(1f, voice.volume);

        Saves.SetProgressiveMode(true);
        Save.npcTyped[1] = false;
        Announcer.main.Refresh(0);
        // Progressive mode keeps an untyped NPC silent.
        Assert.False(voice.isPlaying);
    }
}
