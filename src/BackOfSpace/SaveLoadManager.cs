/*
 * Persists game progress as a single JSON file under the application data folder, and acts as the
 * shared store that other managers query and update. Awake loads the file, or builds a fresh
 * progress tree from the imported regions and writes it, then pushes the loaded values into game,
 * skill, sound and display settings. Most setters change one field of gameSaveData and then call
 * Save, which first copies money and collected data from GameManager. SaveData wraps settings,
 * progress and statistics. GameSaveData holds flags and a region list that nests RegionSaveData,
 * CountrySaveData and SatteliteSaveData, all serialised through Unity's JsonUtility.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;


namespace BackOfSpace {
    public class SaveLoadManager : MonoBehaviour {

        /// <summary>
        /// saveFileName and saveDirectoryName are joined under Application.dataPath to form the
        /// only save path used here.
        /// </summary>
        public string saveFileName;

        public string saveDirectoryName;

        /// <summary>
        /// Every Save writes this object's settingsData back unchanged; the other two parts of the
        /// file come from gameSaveData and statistics.
        /// </summary>
        public SaveData saveData;
        public GameSaveData gameSaveData;

        public float timeRequiredForMax = 0.6f;
        public Statistics statistics;


        public DataManager dataManager;

        public static SaveLoadManager main;
        /// <summary>
        /// Load runs here, so the GameManager, RythmicFeelManager and MenuManager statics must
        /// already be set, and on a first run CsvImporter must already have filled its regions.
        /// </summary>
        void Awake() {
            main = this;
            Load();
        }

        void Start() {

        }

        /// <summary>
        /// Builds a fresh progress tree that mirrors CsvImporter.main.regions in order: one
        /// RegionSaveData per region, one CountrySaveData per country and one SatteliteSaveData per
        /// satellite. Later lookups by region index therefore line up with the imported data.
        /// </summary>
        void InitializeGameData() {
            Debug.Log("INITIALIZE GAME DATA");
            saveData = new SaveData();
            gameSaveData = new GameSaveData();
            gameSaveData.droneLevel = 0;
            statistics = new Statistics();
            
            foreach (RegionData rd in CsvImporter.main.regions) {
                RegionSaveData rsd = new RegionSaveData();

                foreach (Country c in rd.countries) {
                    CountrySaveData cData = new CountrySaveData();

                    foreach (Sattelite s in c.sattelites) {
                        // Each satellite starts with the satMaxData of the region info at its
                        // region's index, so regionInfos needs at least as many entries as there
                        // are regions; for example, every satellite of region 2 starts with
                        // regionInfos[2].satMaxData.
                        cData.sattelitesSaveData.Add(new SatteliteSaveData(dataManager.regionInfos[CsvImporter.main.regions.IndexOf(rd)].satMaxData));
                    }

                    rsd.countriesSaveData.Add(cData);
                }

                gameSaveData.regionsSaveData.Add(rsd);
            }
        }

        void Update() {

        }

        /// <summary>
        /// Only money and dataTB are copied from GameManager before writing; every other field must
        /// already be current in gameSaveData.
        /// </summary>
        public void Save() {
            Debug.Log("Saving game data...");

            gameSaveData.money = GameManager.main.money;
            gameSaveData.dataTB = GameManager.main.grandTotalDataCollected;

            // Check if save directory exists
            if (!Directory.Exists(Application.dataPath + "/" + saveDirectoryName))
            {
                //CREATE DIRECTORY
                Directory.CreateDirectory(Application.dataPath + "/" + saveDirectoryName);
            }

            // This StreamWriter constructor truncates an existing file, so each save replaces the
            // whole file.
            using (StreamWriter sw = new StreamWriter(Application.dataPath + "/" + saveDirectoryName + "/" + saveFileName)) {
                // The timestamp is stored as DateTime.ToString text, so its format follows the
                // current culture.
                string jsonFile = JsonUtility.ToJson(new SaveData(System.DateTime.Now, saveData.settingsData, gameSaveData, statistics));
                sw.Write(jsonFile);
            }
        }

        /// <summary>
        /// Reads the JSON file when it exists and pushes its values into the running managers.
        /// Otherwise it creates the directory and default data, then writes them.
        /// </summary>
        public void Load() {
            // If Save Directory exists
            if (Directory.Exists(Application.dataPath + "/" + saveDirectoryName) && File.Exists(Application.dataPath + "/" + saveDirectoryName + "/" + saveFileName)) {
                using (StreamReader sr = new StreamReader(Application.dataPath + "/" + saveDirectoryName + "/" + saveFileName)) {
                    // Deserialisation replaces saveData wholesale, and gameSaveData and statistics
                    // are then taken from it, so earlier in-memory values are discarded.
                    saveData = JsonUtility.FromJson<SaveData>(sr.ReadToEnd());
                    gameSaveData = saveData.gameSaveData;
                    statistics = saveData.statistics;

                    GameManager.main.curSelectedRegion = gameSaveData.selectedRegion;
                    GameManager.main.drones = gameSaveData.drones;
                    GameManager.main.curDroneLevel = gameSaveData.droneLevel;
                    GameManager.main.money = gameSaveData.money;
                    GameManager.main.grandTotalDataCollected = gameSaveData.dataTB;

                    RythmicFeelManager.main.spaceModeOn = gameSaveData.spaceModeOn;
                    RythmicFeelManager.main.level = gameSaveData.rfLevel;

                    // Only SkillManager and SoundManager are null-checked; the other managers are
                    // assumed present.
                    if (SkillManager.main != null)
                    {
                        SkillManager.main.rfLevel = gameSaveData.rfLevel;
                        SkillManager.main.dlLevel = gameSaveData.dlLevel;
                        SkillManager.main.tvLevel = gameSaveData.tvLevel;
                    }                    

                    // Only set the quality level if it differs
                    if (QualitySettings.GetQualityLevel() != saveData.settingsData.quality) {
                        QualitySettings.SetQualityLevel(saveData.settingsData.quality);
                    }

                    if (SoundManager.main != null)
                    {                        
                        SoundManager.main.SetAudioVolume(saveData.settingsData.audio * 0.2f);   // *0.2f because settings uses 1-5, audio uses 0-1
                        SoundManager.main.SetMusicVolume(saveData.settingsData.music * 0.2f);
                    }

                    // Fullscreen is requested when windowed is false, using the stored size and
                    // refresh rate.
                    Screen.SetResolution(saveData.settingsData.width, saveData.settingsData.height, !saveData.settingsData.windowed, saveData.settingsData.refreshRate);

                    Debug.Log("Loaded Save from " + saveData.savedTime);
                }
            }
            else {
                // This branch also runs when the directory exists but the file is missing.
                Debug.Log("Save directory: " + Application.dataPath + "/" + saveDirectoryName + " not found, creating one!");

                // Check if save directory exists
                if (!Directory.Exists(Application.dataPath + "/" + saveDirectoryName))
                {
                    //CREATE DIRECTORY
                    Directory.CreateDirectory(Application.dataPath + "/" + saveDirectoryName);
                }
                // Saving right away means the next launch takes the loading branch.
                InitializeGameData();
                Save();
            }

            // Runs after either branch, so the menus reflect the data now in memory.
            MenuManager.main.Refresh();
        }

        /// <summary>
        /// Deletes every file directly inside the save directory, then the directory itself.
        /// Directory.Delete without the recursive flag throws if any subdirectory remains.
        /// In-memory data is left as it is.
        /// </summary>
        public void FactoryReset() {

            DirectoryInfo saveDirectory = new DirectoryInfo(Application.dataPath + "/" + saveDirectoryName);

            FileInfo[] allFiles = saveDirectory.GetFiles();

            foreach (FileInfo file in allFiles)
            {
                file.Delete();
            }

            Directory.Delete(Application.dataPath + "/" + saveDirectoryName);
        }

        /// <summary>
        /// The index must be within regionsSaveData, which InitializeGameData sizes to the imported
        /// region count.
        /// </summary>
        public bool GetRegionIntroBool(int _region) {
            return gameSaveData.regionsSaveData[_region].intro;
        }

        /// <summary>
        /// Records a failed run. It reads the current percentage for this region and satellite,
        /// counts the loss, stores the percentage as the previous-run value, sends two analytics
        /// events and saves.
        /// </summary>
        public void RegionLoss(int _region, int _sat) {

            float _percentageDone = GameManager.main.GetCurPlayRegionSatPercentageDone(_region, _sat);


            Debug.Log(string.Format("Region Loss {0}, percent {1}", _sat, _percentageDone));
            gameSaveData.regionsSaveData[_region].lossTimes += 1;

            gameSaveData.regionPrevious[_region] = _percentageDone;

            // Adding the region index to the enum selects the member that many places after
            // DIE_TREASURY; for example, region 2 sends the member two places after it.
            AnalyticsManager.main.SendEvent(AnalyticEventType.DIE_TREASURY + _region);
            AnalyticsManager.main.SendEvent(AnalyticEventType.LOSE_REGION);
            Save();
        }

        /// <summary>
        /// Counts a completion and stores 100 as the previous-run value; the completed flag is left
        /// unchanged here.
        /// </summary>
        public void RegionComplete(int _region) {
            gameSaveData.regionsSaveData[_region].completedTimes += 1;
            gameSaveData.regionPrevious[_region] = 100f;

            Save();
        }

        public bool GetRegionCompleted(int _region) {
            return gameSaveData.regionsSaveData[_region].completed;
        }

        /// <summary>
        /// True only while completedTimes equals 1, so it turns false once a second completion is
        /// counted.
        /// </summary>
        public bool GetRegionCompletedFirstTime(int _region) {
            return gameSaveData.regionsSaveData[_region].completedTimes == 1;
        }

        public void SetCompleteRegionIntro(int _region, bool _complete) {
            gameSaveData.regionsSaveData[_region].intro = _complete;
            Save();
        }

        public bool GetRythmicFeel() {
            return gameSaveData.rythmicFeelUnlocked;
        }

        public bool GetDemonsLeverage() {
            return gameSaveData.demonsLeverageUnlocked;
        }

        public bool GetSignalAnalyzer() {
            return gameSaveData.signalAnalyzerUnlocked;
        }

        public bool GetTunnelVision() {
            return gameSaveData.tunnelVisionUnlocked;
        }

        public bool GetSnap() {
            return gameSaveData.snapUnlocked;
        }

        /// <summary>
        /// Counts regions whose completed flag is set, giving 0 up to the number of regions.
        /// Announcer uses this count to limit which NPC clips can play.
        /// </summary>
        public int GetCompletedRegions() {
            int completedRegions = 0;
            foreach (RegionSaveData region in gameSaveData.regionsSaveData) {
                if (region.completed) {
                    completedRegions += 1;
                }
            }
            return completedRegions;
        }

        /// <summary>
        /// Each unlock or lock method changes only the unlocked flag, sometimes sends an analytics
        /// event, and saves; the matching On flag keeps its value.
        /// </summary>
        public void UnlockRythmicFeel() {
            gameSaveData.rythmicFeelUnlocked = true;
            AnalyticsManager.main.SendEvent(AnalyticEventType.NPC_Skill_Unlock_MILF);
            Save();
        }

        public void UnlockDemonsLeverage() {
            gameSaveData.demonsLeverageUnlocked = true;
            AnalyticsManager.main.SendEvent(AnalyticEventType.NPC_Skill_Unlock_DEMON);
            Save();
        }

        public void LockDemonsLeverage() {
            gameSaveData.demonsLeverageUnlocked = false;
            Save();
        }

        public void LockRythmicFeel() {
            gameSaveData.rythmicFeelUnlocked = false;
            Save();
        }

        public void SetRythmicFeelOnOff(bool _On) {
            gameSaveData.rythmicFeelOn = _On;
            if (_On)
                AnalyticsManager.main.SendEvent(AnalyticEventType.USB_RHYTHMICFEEL_ON);
            else
                AnalyticsManager.main.SendEvent(AnalyticEventType.USB_RHYTHMICFEEL_OFF);
            Save();
        }

        public bool IsRythmicFeelOn() {
            return gameSaveData.rythmicFeelOn;
        }

        public void SetDemonsLeverageOnOff(bool _On) {
            gameSaveData.demonsLeverageOn = _On;
            if (_On)
                AnalyticsManager.main.SendEvent(AnalyticEventType.USB_DEMONSLEVERAGE_ON);
            else
                AnalyticsManager.main.SendEvent(AnalyticEventType.USB_DEMONSLEVERAGE_OFF);
            Save();
        }

        public bool IsDemonsLeverageOn() {
            return gameSaveData.demonsLeverageOn;
        }


        /// <summary>
        /// GameManager is told about the change before the save is written.
        /// </summary>
        public void UnlockSignalAnalyzer() {
            gameSaveData.signalAnalyzerUnlocked = true;
            AnalyticsManager.main.SendEvent(AnalyticEventType.NPC_Skill_Unlock_DEAR);
            GameManager.main.RefreshSignalAnalyzer();
            Save();
        }

        public void LockSignalAnalyzer() {
            gameSaveData.signalAnalyzerUnlocked = false;
            GameManager.main.LockSignalAnalyzer();
            Save();
        }

        /// <summary>
        /// Follows the same pattern as the other On/Off setters, using a conditional expression to
        /// choose the event.
        /// </summary>
        public void SetSignalAnalyzerOnOff(bool _On) {
            gameSaveData.signalAnalyzerOn = _On;
            AnalyticsManager.main.SendEvent(_On ? AnalyticEventType.USB_SIGNALANALYZER_ON : AnalyticEventType.USB_SIGNALANALYZER_OFF);
            Save();
        }
        public bool IsSignalAnalyzerOn() {
            return gameSaveData.signalAnalyzerOn;
        }

        /// <summary>
        /// The snap methods save without sending any analytics event.
        /// </summary>
        public void LockSnap() {
            gameSaveData.snapUnlocked = false;
            Save();
        }

        public void UnlockSnap() {
            gameSaveData.snapUnlocked = true;
            Save();
        }

        public void SetSnapOnOff(bool _On) {
            gameSaveData.snapOn = _On;
            Save();
        }

        public bool IsSnapOn() {
            return gameSaveData.snapOn;
        }

        public void LockTunnelVision() {
            gameSaveData.tunnelVisionUnlocked = false;
            Save();
        }

        public void UnlockTunnelVision() {
            gameSaveData.tunnelVisionUnlocked = true;
            AnalyticsManager.main.SendEvent(AnalyticEventType.NPC_Skill_Unlock_OLDTV);
            Save();
        }

        public void SetTunnelVisionOnOff(bool _On) {
            gameSaveData.tunnelVisionOn = _On;
            if (_On)
                AnalyticsManager.main.SendEvent(AnalyticEventType.USB_TUNNELVISION_ON);
            else
                AnalyticsManager.main.SendEvent(AnalyticEventType.USB_TUNNELVISION_OFF);
            Save();
        }
        public bool IsTunnelVisionOn() {
            return gameSaveData.tunnelVisionOn;
        }

        /// <summary>
        /// Counts the On flags that are set among the five tools, giving 0 to 5. A locked tool
        /// still counts if its On flag is set.
        /// </summary>
        public int GetUSBCount() {
            int result = 0;
            if (gameSaveData.rythmicFeelOn) result++;
            if (gameSaveData.signalAnalyzerOn) result++;
            if (gameSaveData.demonsLeverageOn) result++;
            if (gameSaveData.snapOn) result++;
            if (gameSaveData.tunnelVisionOn) result++;
            return result;
        }

        /// <summary>
        /// Counts unlocked tools the same way, from 0 to 5.
        /// </summary>
        public int GetUSBUnlockedCount() {
            int result = 0;
            if (gameSaveData.rythmicFeelUnlocked) result++;
            if (gameSaveData.signalAnalyzerUnlocked) result++;
            if (gameSaveData.demonsLeverageUnlocked) result++;
            if (gameSaveData.snapUnlocked) result++;
            if (gameSaveData.tunnelVisionUnlocked) result++;
            return result;
        }

        /// <summary>
        /// An NPC is available only if it has not finished talking, its own region's satellites are
        /// at 100 percent, and no lower-numbered NPC is untyped while its region is also at 100
        /// percent. For example, for npcID 2, with NPC 1 untyped and region 1 done, the result
        /// stays false until NPC 1 is typed.
        /// </summary>
        public bool GetNPCUnlockedState(int npcID)
        {
            // If already finished talking, it is no longer unlocked
            if (gameSaveData.npcFinishedTalking[npcID] == true)
            {
                return false;
            }            

            // Loop, and check each one, lower than selected value
            for (int i = 0; i < npcID; i++)
            {
                // If an earlier npc is ready but still hasn't talked, return false
                if (gameSaveData.npcTyped[i] == false)
                {
                    // The NPC index is passed as the region index, so NPC i is tied to region i.
                    if (GameManager.main.GetCurRegionSatPercentageDone(i) >= 100.0f)
                    {
                        return false;
                    }
                }
            }
            if (GameManager.main.GetCurRegionSatPercentageDone(npcID) >= 100.0f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// These forwarders need statistics to be set, which Load or InitializeGameData does; they
        /// do not save.
        /// </summary>
        public void OnMoneySpent(float _amount) {
            statistics.OnMoneySpent(_amount);
        }

        public void OnMoneyEarned(float _amount) {
            statistics.OnMoneyEarned(_amount);
        }

        public void OnDataReceived(float _amount) {
            statistics.OnDataDownloaded(_amount);
        }

        public void OnDataSell(float _amount) {
            statistics.OnDataSell(_amount);
        }

        public void RecordClick(bool _isCorrect, float _reactionTime, ColorType _color, StroopText _text, bool _flipScreen, bool _inverseControl, bool _inverseText) {
            statistics.RecordClick(_isCorrect, _reactionTime, _color, _text, _flipScreen, _inverseControl, _inverseText);
        }

        /// <summary>
        /// The flag guard makes repeat calls do nothing, so the event, the refresh and the save
        /// happen once per NPC.
        /// </summary>
        public void NPCTyped(int i) {
            if (gameSaveData.npcTyped[i] == false){
                // As with the region-loss event, the index is an offset from NPC_TYPED_0; for
                // example, NPC 3 sends the member three places after it.
                AnalyticsManager.main.SendEvent(AnalyticEventType.NPC_TYPED_0 + i);
                Debug.Log(string.Format("NPC TYPED {0}",i));
                gameSaveData.npcTyped[i] = true;
                // The flag is set before Refresh because Refresh reads npcTyped to pick the next
                // clip.
                Announcer.main.Refresh(GameManager.main.curSelectedRegion);
                Save();
            }
        }

        public void RegionTyped(int i) {
            if (gameSaveData.regionTyped[i] == false) {
                Debug.Log(string.Format("REGION TYPED {0}", i));
                gameSaveData.regionTyped[i] = true;
                Announcer.main.Refresh(GameManager.main.curSelectedRegion);
                Save();
            }
        }

        /// <summary>
        /// EnterTyping and the terminal event run on every call, while the discovery flag, refresh
        /// and save run only the first time. By then Refresh sees isTypingDB already true.
        /// </summary>
        public void DBDiscovered() {
            Announcer.main.EnterTyping();
            AnalyticsManager.main.SendEvent(AnalyticEventType.ENTER_TERMINAL);
            if (gameSaveData.databaseDiscovered == false) {
                Debug.Log("DATABASE DISCOVERED");
                gameSaveData.databaseDiscovered = true;
                Announcer.main.Refresh(GameManager.main.curSelectedRegion);
                Save();
            }
        }
        public bool IsDatabaseDiscovered() {
            return gameSaveData.databaseDiscovered;
        }

        public void SettingDiscovered() {
            if (gameSaveData.settingsDiscovered == false) {
                Debug.Log("Settings DISCOVERED");
                gameSaveData.settingsDiscovered = true;
                Announcer.main.Refresh(GameManager.main.curSelectedRegion);
                Save();
            }
        }

        /// <summary>
        /// Unlike the other discovery methods, this refreshes only the menu, not the announcer.
        /// </summary>
        public void StatsDiscovered() {
            AnalyticsManager.main.SendEvent(AnalyticEventType.ENTER_STATS);
            if (gameSaveData.statDiscovered == false) {
                Debug.Log("STATS DISCOVERED");
                gameSaveData.statDiscovered = true;
                MenuManager.main.Refresh();
                Save();
            }
        }

        /// <summary>
        /// The system event is sent on every call; the flag and both refreshes happen only the
        /// first time.
        /// </summary>
        public void SysDiscovered() {
            AnalyticsManager.main.SendEvent(AnalyticEventType.ENTER_SYSTEM);
            if (gameSaveData.sysDiscovered == false) {
                gameSaveData.sysDiscovered = true;
                Announcer.main.Refresh(GameManager.main.curSelectedRegion);
                MenuManager.main.Refresh();
                Save();
            }
        }

        public void SellDiscovered() {
            if (gameSaveData.sellDiscovered == false) {
                Debug.Log("Sell DISCOVERED");
                gameSaveData.sellDiscovered = true;
                Announcer.main.Refresh(GameManager.main.curSelectedRegion);
                MenuManager.main.Refresh();
                Save();
            }
        }

        public bool IsSellDiscovered() {
            return gameSaveData.sellDiscovered;
        }

        public void BuyDiscovered() {
            if (gameSaveData.buyDiscovered == false) {
                Debug.Log("Buy DISCOVERED");
                gameSaveData.buyDiscovered = true;
                Announcer.main.Refresh(GameManager.main.curSelectedRegion);
                MenuManager.main.Refresh();
                Save();
            }
        }

        /// <summary>
        /// Sets the flag unconditionally and saves; afterwards GetNPCUnlockedState returns false
        /// for this NPC.
        /// </summary>
        public void FinishedTalkingWithNPC(int i) {
            gameSaveData.npcFinishedTalking[i] = true;
            Save();
        }

        public bool IsProgressiveModeOn() {
            return gameSaveData.progressiveModeOn;
        }

        public void SetProgressiveMode(bool _value) {
            gameSaveData.progressiveModeOn = _value;
            Save();
        }

        /// <summary>
        /// Valid indices run from 0 to 7, matching the regionPrevious array size set in
        /// GameSaveData.
        /// </summary>
        public void SaveRegionPreviousRun(int _region, float _value) {
            gameSaveData.regionPrevious[_region] = _value;
            Save();
        }

        public float GetRegionPreviousRun(int _region) {
            return gameSaveData.regionPrevious[_region];
        }

        /// <summary>
        /// The leaderboard nickname is updated before the save is written.
        /// </summary>
        public void SelectContinent(Continents _continent) {
            gameSaveData.selectedContinent = _continent;
            gameSaveData.continentIsSelected = true;
            LeaderboardManager.main.UpdateNickname();
            Save();
        }

        public Continents GetSelectedContinent() {
            return gameSaveData.selectedContinent;
        }

        public double GetSc(int i) {
            return gameSaveData.sc[i];
        }

        /// <summary>
        /// Unlike most setters, this does not save; the value reaches disk with the next Save call
        /// made elsewhere. Indices run from 0 to 3.
        /// </summary>
        public void SetSc(int i, double val) {
            gameSaveData.sc[i] = val;
        }
    }

    /// <summary>
    /// Top-level object serialised to the save file. The parameterless constructor gives default
    /// settings and progress, and Save builds the four-argument form.
    /// </summary>
    [System.Serializable]
    public class SaveData {
        public string savedTime;
        public SettingsSaveData settingsData;
        public GameSaveData gameSaveData;

        public Statistics statistics;

        public SaveData() {
            settingsData = new SettingsSaveData();
            gameSaveData = new GameSaveData();
        }

        public SaveData(System.DateTime _savedTime, SettingsSaveData _settingsData, GameSaveData _gameSaveData, Statistics _statistics) {
            savedTime = _savedTime.ToString();
            settingsData = _settingsData;
            gameSaveData = _gameSaveData;
            statistics = _statistics;
        }
    }

    [System.Serializable]
    public class SettingsSaveData {

        public bool windowed;
        public int quality = 3;
        public int audio = 5;
        public int music = 5;

        public int width = 1920;
        public int height = 1080;
        public int refreshRate = 60;

        public int sellShortcut = 28;
        public int systemShortcut = 1;
        public int settingsShortcut = 2;

        /// <summary>
        /// This constructor reverses the shortcut defaults, so a new SettingsSaveData() ends with
        /// systemShortcut 2 and settingsShortcut 1, while the four-argument constructor keeps 1 and
        /// 2.
        /// </summary>
        public SettingsSaveData() {
            quality = 3;
            audio = 5;
            music = 5;
            windowed = false;

            systemShortcut = 2;
            settingsShortcut = 1;
        }

        public SettingsSaveData(int _quality, int _audio, int _music, bool _windowed) {
            quality = _quality;
            audio = _audio;
            music = _music;
            windowed = _windowed;
        }
    }

    /// <summary>
    /// Per-player progress: tool flags, discovery flags, money and data totals, the region tree,
    /// and several fixed-size per-NPC and per-region arrays.
    /// </summary>
    [System.Serializable]
    public class GameSaveData {

        // UTILBELT
        public bool rythmicFeelUnlocked = false;
        public bool rythmicFeelOn = false;

        public bool signalAnalyzerUnlocked = false;
        public bool signalAnalyzerOn = false;
        public bool tunnelVisionUnlocked = false;
        public bool tunnelVisionOn = false;

        public bool snapUnlocked = false;
        public bool snapOn = false;

        public bool demonsLeverageUnlocked = false;
        public bool demonsLeverageOn = false;

        public float dataTB = 0.0f;
        public float money = 0.0f;
        public int droneLevel;
        public bool databaseDiscovered = false;
        public bool sysDiscovered = false;
        public bool sellDiscovered = false;
        public bool buyDiscovered = false;
        public bool settingsDiscovered = false;
        public bool statDiscovered = false;
        public List<RegionSaveData> regionsSaveData = new List<RegionSaveData>();
        public int selectedRegion;
        public int rfLevel = 1;
        public int dlLevel = 1;
        public int tvLevel = 1;
        public int drones = 1;
        public bool spaceModeOn = false;
        public bool[] npcTyped;
        public bool[] npcFinishedTalking;
        public bool[] regionTyped;
        public float[] regionPrevious;

        public bool progressiveModeOn = false;

        public Continents selectedContinent;
        public bool continentIsSelected = false;
        public double[] sc; //used to calc lbs through formula

        /// <summary>
        /// These sizes fix the valid indices: 5 for the NPC and region-typed arrays, 8 for
        /// regionPrevious and 4 for sc. Indexing past them throws.
        /// </summary>
        public GameSaveData() {
            npcTyped = new bool[5];
            regionTyped = new bool[5];
            npcFinishedTalking = new bool[5];
            regionPrevious = new float[8];
            sc = new double[4];

            rfLevel = 1;
            dlLevel = 1;
            tvLevel = 1;
            drones = 1;
            droneLevel = 0;
        }

        /// <summary>
        /// Gives the same count as SaveLoadManager.GetCompletedRegions, without needing the manager
        /// instance.
        /// </summary>
        public int GetCompletedRegions() {
            int completedRegions = 0;
            foreach (RegionSaveData region in regionsSaveData) {
                if (region.completed) {
                    completedRegions += 1;
                }
            }
            return completedRegions;
        }
    }

    [System.Serializable]
    public class RegionSaveData {
        public List<CountrySaveData> countriesSaveData = new List<CountrySaveData>();
        public bool completed = false;
        public bool intro = false;
        public int completedTimes = 0;
        public int lossTimes = 0;

        /// <summary>
        /// Sums da over every satellite of every country, skipping values at or below zero; for
        /// example, 3, -1 and 2 give 5.
        /// </summary>
        public float DataLeft() {
            float _da = 0;
            foreach (CountrySaveData country in countriesSaveData) {
                foreach (SatteliteSaveData sat in country.sattelitesSaveData) {
                    if (sat.da > 0) _da += sat.da;
                }
            }
            return _da;
        }
    }

    [System.Serializable]
    public class CountrySaveData {
        public List<SatteliteSaveData> sattelitesSaveData = new List<SatteliteSaveData>();
        public bool completed = false;
        public bool decrypted = false;

        /// <summary>
        /// Counts satellites that pass the Maxed check, meaning their da is exactly 0.
        /// </summary>
        public int GetCompletedSats() {
            int sats = 0;
            foreach (SatteliteSaveData sat in sattelitesSaveData) {
                if (sat.Maxed()) sats += 1;
            }
            return sats;
        }

        /// <summary>
        /// Counts satellites whose d flag is set.
        /// </summary>
        public int GetDecryptedSats() {
            int sats = 0;
            foreach (SatteliteSaveData sat in sattelitesSaveData) {
                if (sat.d) sats += 1;
            }
            return sats;
        }

        /// <summary>
        /// A completed country reports all of its satellites; otherwise the count matches
        /// GetDecryptedSats.
        /// </summary>
        public int GetDoneSats() {
            if (completed) return sattelitesSaveData.Count;
            else {
                int sats = 0;
                foreach (SatteliteSaveData sat in sattelitesSaveData) {
                    if (sat.d) sats += 1;
                }
                return sats;
            }
        }
    }

        [System.Serializable]
    public class SatteliteSaveData {
        public List<SatRun> r = new List<SatRun>();
            public bool d = false;
            public float da;
            /// <summary>
            /// dd starts at -1, while da starts at 0 unless the one-argument constructor sets it.
            /// </summary>
            public float dd = -1;

            public SatteliteSaveData() { }
            public SatteliteSaveData(float _data) {
                da = _data;
            }

            /// <summary>
            /// This is an exact float comparison, so a small leftover such as 0.001 does not count
            /// as maxed.
            /// </summary>
            public bool Maxed() {
                if (da == 0) return true;
                return false;
            }
        }


    [System.Serializable]
    public class SatRun {
        public int d;

        public float s;

        public SatRun() { }
        public SatRun(int _drones, float _signal) {
            d = _drones;
            s = _signal;
        }
    }


}
