/*
 * Checks the data layer: the CSV import that builds regions, countries and satellites, the JSON
 * save written on a first start and read back when Start is given that directory again, and the
 * money, drone and data economy. Asserts read game state through Gm, Save and Saves, and the
 * host's log through Logged.
 */
using System.IO;
using BackOfSpace;
using UnityEngine;
using Xunit;

public class DataTests : GameTest {
    [Fact]
    public void TheRegionCsvsLoadIntoRegionsCountriesAndSatellites() {
        Start();
        CsvImporter csv = CsvImporter.main;
        Assert.Equal(new[] { 12, 14, 16, 18 }, csv.regions.ConvertAll(r => r.SatellitesCount()));
        // 60 is the four regions' counts summed: 12 + 14 + 16 + 18.
        Assert.Equal(60, csv.sattelites.Count);
        RegionData treasury = csv.regions[0];
        Assert.Equal("Treasury", treasury.name);
        Assert.Equal(new[] { "Norway", "Chile", "Kenya" }, treasury.countries.ConvertAll(c => c.name));
        Assert.Equal("ANDES-1", treasury.countries[1].sattelites[0].name);
        // Index 4 for the first satellite of the second country shows that satellite indices run
        // across the whole region, not per country.
        Assert.Equal(4, treasury.GetSatteliteIndex(treasury.countries[1].sattelites[0]));
    }

    [Fact]
    public void ThePartialLastRowIsDroppedAndACountryStaysWithItsFirstRegion() {
        Start();
        GameObject go = new GameObject("Importer");
        go.SetActive(false);
        CsvImporter csv = go.AddComponent<CsvImporter>();
        // Row S3,C2 has only two fields and is dropped; S4 names C1, which region A already holds,
        // so it joins that country (3 satellites) and region B keeps only C3.
        csv.regionsCsvs = new[] { new TextAsset("S1,C1,x\nS2,C1,x\nS3,C2") { name = "A" }, new TextAsset("S4,C1,x\nS5,C3,x\n") { name = "B" } };
        csv.sattelites = csv.GetImportSattelitesCSV();

        Assert.Equal(new[] { "S1", "S2", "S4", "S5" }, csv.sattelites.ConvertAll(s => s.name));
        Assert.Equal(new[] { "C1" }, csv.regions[0].countries.ConvertAll(c => c.name));
        Assert.Equal(3, csv.regions[0].countries[0].sattelites.Count);
        Assert.Equal(new[] { "C3" }, csv.regions[1].countries.ConvertAll(c => c.name));
    }

    [Fact]
    public void ANewSaveIsBuiltFromTheRegionsAndTheNextStartLoadsIt() {
        string dir = Start();
        string file = Path.Combine(dir, "Saves", "save.json");
        Assert.True(File.Exists(file));
        Assert.Equal(4, Save.regionsSaveData.Count);
        Assert.Equal(4, Save.regionsSaveData[1].countriesSaveData[1].sattelitesSaveData.Count);
        Assert.Equal(25f, Save.regionsSaveData[1].countriesSaveData[1].sattelitesSaveData[3].da);

        Gm.AddMoney(100);
        Gm.Buy();
        // These settings come back as quality 1, volumes 0.6 and 0.4 (0.2 a step) and a window
        // rather than full screen.
        Saves.saveData.settingsData = new SettingsSaveData(1, 3, 2, true);
        Saves.SetSc(2, 1234);
        Saves.SelectContinent(Continents.Oceania);

        Start(dir);
        Assert.True(Logged("Loaded Save from"));
        Assert.Equal(30f, Gm.money);
        Assert.Equal(15, Gm.drones);
        Assert.Equal(2, Gm.curDroneLevel);
        Assert.Equal(1234, Saves.GetSc(2));
        Assert.Equal(Continents.Oceania, Saves.GetSelectedContinent());
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal(0.6f, SoundManager.main.audioVolume, 4);
        Assert.Equal(0.4f, SoundManager.main.musicVolume, 4);
        Assert.False(Screen.fullScreen);

        Saves.FactoryReset();
        Assert.False(Directory.Exists(Path.Combine(dir, "Saves")));
    }

    [Fact]
    public void MoneyBuysWholeDroneTiersAndDataSellsForMoney() {
        Start();
        Assert.False(Gm.EnoughToBuy());
        Gm.AddMoney(100);
        Assert.True(Gm.EnoughToBuy());
        // The second tier costs 70, so 100 leaves $30 and 15 drones.
        Gm.Buy();
        Assert.Equal(15, Gm.drones);
        Assert.Equal(2, Gm.curDroneLevel);
        Assert.Equal("$30", Gm.GetMoneyString());
        Assert.True(Logged("Analytics event BUY"));
        Assert.False(Gm.EnoughToBuy());

        Gm.grandTotalDataCollected = 1500;
        // 1.5 PB is rounded to 2PB here, while ConvertTB with true keeps two decimals.
        Assert.Equal("2PB", Gm.GetGrandTotalData());
        Assert.Equal("1.50PB", Gm.ConvertTB(1500, true));
        // GetMoneyOnSell gives the balance after the sale, 30 + 1500 at a dollar a TB; moneyEarned
        // 1600 also counts the 100 from AddMoney.
        Assert.Equal(1530f, Gm.GetMoneyOnSell());
        Assert.True(Gm.EnoughToSell());
        Gm.SellData();
        Assert.Equal("$1530", Gm.GetMoneyString());
        Assert.Equal(0f, Save.dataTB);
        Assert.Equal(70f, Saves.statistics.moneySpent);
        Assert.Equal(1600f, Saves.statistics.moneyEarned);
        Assert.Equal(1500f, Saves.statistics.dataSold);
    }

    [Fact]
    public void NoTierIsBoughtPastTheSecondToLast() {
        Start();
        Gm.curDroneLevel = Gm.dronesToBuy.Count - 1;
        Gm.money = 1e9f;
        Gm.grandTotalDataCollected = 1e9f;
        // Even with a billion of money and data, both checks fail at the last index and Buy leaves
        // the money as it was.
        Assert.False(Gm.EnoughToBuy());
        Assert.False(Gm.EnoughToSell());
        Gm.Buy();
        Assert.Equal(1e9f, Gm.money);
    }

    [Fact]
    public void StatisticsCountClicksReactionsAndTotalsAndAreSaved() {
        string dir = Start();
        StartRun();
        Scene.Run("wait 0.5");
        Answer(true);
        // The first answer's reaction is the half-second wait plus one frame; AverageReaction
        // gives it in milliseconds, and the wrong answer counts only as a click.
        float reaction = 0.5f + Host.frameStep;
        Answer(false);
        Statistics stats = Saves.statistics;
        Assert.Equal(2, stats.clicks);
        Assert.Equal(1, stats.correctClicks);
        Assert.Equal(reaction * 1000, stats.AverageReaction(), 0);
        Assert.Equal(10f, stats.dataDownloaded);

        Start(dir);
        Assert.Equal(2, Saves.statistics.clicks);
        Assert.Equal(10f, Saves.statistics.dataDownloaded);
        // After the reboot the 10 TB downloaded also stand as the grand total collected.
        Assert.Equal(10f, Gm.grandTotalDataCollected);
    }
}
