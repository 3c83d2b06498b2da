// The host's part: builds the scene the scripts expect (the scene file itself is not written),
// wakes it, and plays commands read from standard input, one a line, running frames at 60 a
// second. dotnet run --project example [-- --seed N --data DIR]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BackOfSpace;
using TMPro;
using UnityEngine;

/// <summary>
/// Entry point that reads the optional --data and --seed pairs, builds the scene once, then passes
/// every standard-input line to Scene.Run until input ends.
/// </summary>
public static class Program {
    public static void Main(string[] _args) {
        string data = Directory.GetCurrentDirectory();
        int seed = 0;
        // Arguments are read in pairs, so an unknown flag skips its value and a flag left without
        // a value at the end is ignored; a seed that is not an integer makes int.Parse throw
        // before anything is built.
        for (int i = 0; i + 1 < _args.Length; i += 2) {
            if (_args[i] == "--data") data = _args[i + 1];
            else if (_args[i] == "--seed") seed = int.Parse(_args[i + 1]);
        }
        Host.echo = true;
        // The data folder is made absolute before Build hands it to Host.Reset, so a relative
        // --data stays tied to the directory the program started in.
        Scene.Build(Path.GetFullPath(data), seed);
        string line;
        // ReadLine gives null at the end of input, which ends the program; each command is echoed
        // with a leading "> " before it runs, so its output follows it.
        while ((line = Console.ReadLine()) != null) {
            Console.WriteLine("> " + line);
            Scene.Run(line);
        }
    }
}

/// <summary>
/// Builds the objects, then turns text commands into key presses, waits, typed text and reflected
/// calls.
/// </summary>
public static class Scene {
    /// <summary>
    /// A region's index here is also its index in the signals, satMaxData and colorsPerRegion
    /// tables below, and its name picks the CSV file read for it.
    /// </summary>
    private static readonly string[] regions = { "Treasury", "Armory", "Archive", "Command" };

    /// <summary>
    /// Builds the scene with its inspector values, wakes it in the order the scripts need, runs
    /// the first frame and enters the main menu.
    /// </summary>
    public static void Build(string _dataPath, int _seed = 0) {
        // Host is reset before any object is created, and the random generator is reseeded, so the
        // same seed replays the same random choices.
        Host.Reset(_dataPath);
        UnityEngine.Random.InitState(_seed);

        GameObject cameraRig = Go("CameraRig");
        GameObject camera = Go("Camera", cameraRig);
        camera.AddComponent<Camera>();
        camera.AddComponent<Animator>();

        GameObject gameplay = Go("Gameplay");
        // The Gameplay FSM is kept so its REGION_COMPLETE action can be set once the managers
        // exist.
        PlayMakerFSM gameplayFsm = Fsm(gameplay, "Gameplay");
        Fsm(gameplay, "EFFECTS");
        GameObject maxBar = Go("MaxBar");
        maxBar.AddComponent<AudioSource>();
        Fsm(maxBar, "MAX SAT");
        // Go with false creates the object and then deactivates it, so CountryMax starts hidden.
        GameObject countryMax = Go("CountryMax", null, false);
        countryMax.AddComponent<AudioSource>();
        GameObject saved = Go("Saved");
        Fsm(saved, "SAVED");

        List<GameObject> chips = new List<GameObject>();
        // Ten chips, each with a renderer and a light; Show counts the active ones as lit and
        // those whose material carries the gold material's name as gold.
        for (int i = 0; i < 10; i++) {
            GameObject chip = Go("Chip" + i);
            chip.AddComponent<MeshRenderer>();
            chip.AddComponent<Light>();
            chips.Add(chip);
        }
        MeshRenderer completedMark = Go("CompletedMark").AddComponent<MeshRenderer>();
        completedMark.material = new Material { name = "Completed" };

        // The analyzer starts inactive; its bar and full-data mark are children, so they are
        // hidden with it, and Show reports them only while it is active.
        SignalAnalyzerUI analyzer = Go("SignalAnalyzer", null, false).AddComponent<SignalAnalyzerUI>();
        analyzer.bar = Go("SignalBar", analyzer.gameObject).transform;
        analyzer.fullDataMark = Go("FullDataMark", analyzer.gameObject).transform;

        MenuManager menu = Go("Menu").AddComponent<MenuManager>();
        menu.newStats = Go("NewStats", menu.gameObject);
        menu.newSystem = Go("NewSystem", menu.gameObject);
        menu.newSell = Go("NewSell", menu.gameObject);
        menu.newBuy = Go("NewBuy", menu.gameObject);

        TextMeshPro previous = Text("PreviousResult");
        Text("PreviousResultLabel", previous.gameObject);

        List<LeadeboardLineUI> rows = new List<LeadeboardLineUI>();
        // Rows 1 to 5 each get a Blink FSM, four text fields and three colors; first place is (1,
        // 0.84, 0), which Hex prints as #FFD600FF.
        for (int i = 1; i <= 5; i++) {
            LeadeboardLineUI row = Go("Row" + i).AddComponent<LeadeboardLineUI>();
            Fsm(row.gameObject, "Blink");
            row.rank = Text("Rank", row.gameObject);
            row.continent = Text("Continent", row.gameObject);
            row.player = Text("Player", row.gameObject);
            row.time = Text("Time", row.gameObject);
            row.normal = Color.white;
            row.firstPlace = new Color(1f, 0.84f, 0f);
            row.localPlace = new Color(0f, 1f, 1f);
            rows.Add(row);
        }

        // Database starts inactive, so the Terminal and STS objects under it are inactive in the
        // hierarchy too.
        GameObject database = Go("Database", null, false);
        database.AddComponent<UIDatabase>();
        GameObject terminal = Go("Terminal", database);
        terminal.AddComponent<UnityEngine.UI.InputField>();
        // The UI Text lives on the STS object but is handed to the terminal's CustomInputField;
        // its starting text is set on the next line.
        terminal.AddComponent<CustomInputField>().stsText = Go("STS", database).AddComponent<UnityEngine.UI.Text>();
        terminal.GetComponent<CustomInputField>().stsText.text = "STS";

        GSGameController quiz = Go("ColorQuiz").AddComponent<GSGameController>();
        quiz.txt_Color = Text("QuizColor", quiz.gameObject);
        quiz.txt_Satellite = Text("QuizSatellite", quiz.gameObject);

        // The managers, in the order they must wake; SaveLoadManager loads last.
        CsvImporter csv = Go("CsvImporter").AddComponent<CsvImporter>();
        // The CSVs come from Data/Regions under the program's own base directory, not from the
        // --data folder; each TextAsset is named after its region, and a missing file makes
        // File.ReadAllText throw.
        csv.regionsCsvs = regions.Select(r => new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "Regions", r + ".csv"))) { name = r }).ToArray();

        DataManager data = Go("DataManager").AddComponent<DataManager>();
        data.dronePrice = 5;
        data.terrabytePrice = 1;
        data.goldChipMaterial = new Material { name = "Gold" };
        // Each row is the start, end and max signal of one region, in regions order: Treasury gets
        // 6, 4 and 8.
        int[][] signals = { new[] { 6, 4, 8 }, new[] { 5, 3, 7 }, new[] { 5, 3, 7 }, new[] { 4, 2, 6 } };
        float[] satMaxData = { 10, 25, 60, 150 };
        for (int i = 0; i < regions.Length; i++) {
            data.regionInfos.Add(new BackOfSpace.RegionInfo {
                startingSignal = signals[i][0], endingSignal = signals[i][1], maxSignal = signals[i][2],
                minDroneCap = 1, droneCap = 100, timerEndDelay = 1f, timerEndSoundName = "Timer_End", satMaxData = satMaxData[i]
            });
            // regionName is the upper-case region, e.g. TREASURY, and the chip material is named
            // Chip plus the region, e.g. ChipTreasury.
            data.regionColors.Add(new RegionColors {
                regionName = regions[i].ToUpper(), chipMaterial = new Material { name = "Chip" + regions[i] },
                startChipColor = new Color(1, 1, 1), endChipColor = new Color(0.2f, 0.6f, 1f),
                startFadeColor = new Color(0.1f, 0.1f, 0.1f), endFadeColor = new Color(0.2f, 0.6f, 1f)
            });
        }

        // Inspector values are all set before Host.WakeScene, so every script sees them when it
        // wakes.
        GameManager gm = Go("GameManager").AddComponent<GameManager>();
        gm.availableRegions = regions.Length;
        gm.isMainMenu = true;
        gm.timerMultiplier = 1;
        gm.drones = 1;
        gm.maxTime = 1.5f;
        gm.goBar = Go("Bar");
        gm.maxBar = maxBar;
        gm.countryMax = countryMax;
        gm.txtBarPercentage = Text("BarPercentage");
        gm.txtSatteliteName = Text("SatelliteName");
        gm.txtCountryName = Text("CountryName");
        gm.txtTimer = Text("Timer");
        gm.txtData = Text("Data");
        gm.txtSavedData = Text("SavedData");
        gm.txtSavedDataType = Text("SavedDataType");
        gm.txtDataType = Text("DataType");
        gm.dataDownloadedTxt = Text("DataDownloaded");
        gm.dataTypeDownloadTxt = Text("DataTypeDownload");
        gm.multiplierTxt = Text("Multiplier");
        // The multiplier text starts hidden.
        gm.multiplierTxt.gameObject.SetActive(false);
        gm.mainGO = gameplay;
        gm.barLight = Go("BarLight").AddComponent<Light>();
        // A straight line from (0, 0) to (1, 1): with this curve Evaluate(0.25) gives 0.25.
        gm.easeOutCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        gm.completedRenders.Add(completedMark);
        gm.chips = chips;
        gm.progressTxt = Text("Progress");
        gm.txtProgressBarRegion = Text("ProgressBarRegion");
        gm.signalAnalyzer = analyzer.gameObject;
        gm.menuManagerGO = menu.gameObject;
        gm.dronesToBuy = new List<int> { 4, 10, 25, 60, 150, 400 };
        // Each balance entry pairs starting drones with a multiplier, e.g. the second starts with
        // 50 drones and multiplier 4.
        gm.regionsBalance = new List<RegionBalance> {
            new RegionBalance { dronesAtStart = 10, multiplier = 2 },
            new RegionBalance { dronesAtStart = 50, multiplier = 4 },
            new RegionBalance { dronesAtStart = 250, multiplier = 8 }
        };
        gm.savedFSM = saved;
        // This one text is shared: its transform goes to the GameManager and the component itself
        // to the ColorManager below.
        TextMeshPro colorText = Text("ColorText");
        gm.colorText = colorText.transform;
        gm.flippedControls = Go("FlippedControls", null, false);
        gm.newRecordGO = Go("NewRecord", null, false);
        gm.previousResultTxt = previous;

        GameObject rfGo = Go("RythmicFeel");
        rfGo.AddComponent<AudioSource>();
        RythmicFeelManager rf = rfGo.AddComponent<RythmicFeelManager>();
        rf.correctAnswer = Clip("RF_Correct");
        rf.correctAnswer14 = Clip("RF_Correct14");
        rf.correctAnswer15 = Clip("RF_Correct15");
        rf.incorrectAnswer = Clip("RF_Incorrect");
        rf.testAudio = Clip("Beat");
        rf.playtestAudio = true;
        rf.answerGracePeriod = 0.15f;
        rf.levelValues = new List<int> { 10, 3, 5, 8 };
        rf.level = 1;
        rf.mainFSM = gameplay;
        rf.rfFSM = Go("RF");
        Fsm(rf.rfFSM, "RF");
        rf.skillsGO = Go("Skills");
        rf.tvGO = Go("TV");
        rf.bytesAnim = Go("Bytes").AddComponent<Animator>();
        rf.timerAnim = Go("TimerAnim").AddComponent<Animator>();
        rf.satAnim = Go("Sat").AddComponent<Animator>();
        rf.musicSource = Go("Music").AddComponent<AudioSource>();
        rf.regionAudioSource = Go("RegionAudio").AddComponent<AudioSource>();

        SkillManager skills = Go("SkillManager").AddComponent<SkillManager>();
        // Each skill list is indexed by skill level, with level 0 giving zeros: level 2 gives
        // chance 30, duration 3.5, 4 download skips, 4 stroops needed and 3 TV skips.
        skills.dlChancePerLevel = new List<float> { 0, 20, 30, 40 };
        skills.dlDurationPerLevel = new List<float> { 0, 3, 3.5f, 4 };
        skills.dlSkipsPerLevel = new List<int> { 0, 3, 4, 5 };
        skills.tvStroopsNeededPerLevel = new List<int> { 0, 5, 4, 3 };
        skills.tvSkipsPerLevel = new List<int> { 0, 2, 3, 4 };

        GameObject soundGo = Go("SoundManager");
        soundGo.AddComponent<AudioSource>();
        SoundManager sound = soundGo.AddComponent<SoundManager>();
        // sfxList ends up with 16 clips in this order: the six named ones at indices 0 to 5, then
        // clips named 1 to 10 at indices 6 to 15.
        foreach (string clip in new[] { "Arrival", "Max_Country", "Max_Country2", "Max_Sat", "%_In2", "Timer_End" })
            sound.sfxList.Add(Clip(clip));
        for (int i = 1; i <= 10; i++) sound.sfxList.Add(Clip(i.ToString()));

        GameObject announcerGo = Go("Announcer");
        Announcer announcer = announcerGo.AddComponent<Announcer>();
        announcer.audioSource = announcerGo.AddComponent<AudioSource>();
        announcer.databaseNotDiscoveredClip = Clip("DB_NotDiscovered");
        // Five NPC clips, named NPC_0 to NPC_4.
        for (int i = 0; i < 5; i++) announcer.npcClips.Add(Clip("NPC_" + i));
        announcer.sellClip = Clip("Sell_Hint");
        announcer.buyClip = Clip("Buy_Hint");
        announcer.sysClip = Clip("Sys_Hint");
        // MainMenuFSM is a bare GameObject; no PlayMakerFSM is added to it.
        announcer.mainMenuFSM = Go("MainMenuFSM");
        announcer.pressSpaceText = Text("PressSpace").gameObject;
        announcer.typeRegionGO = Text("TypeRegion").gameObject;

        ColorManager colors = Go("ColorManager").AddComponent<ColorManager>();
        colors.txtColor = colorText;
        colors.colorsPerRegion = new List<int> { 3, 6, 9, 11 };

        Go("AnalyticsManager").AddComponent<AnalyticsManager>();
        NPCNameGenerator npc = Go("NPCNameGenerator").AddComponent<NPCNameGenerator>();
        npc.npcNames = new List<string> { "ADA VOSS", "KOFI MENSAH", "LENA ORTIZ", "RAVI SHARMA" };
        npc.nameText = Text("NPCName");
        Go("Leaderboards").AddComponent<LeaderboardManager>().lines = rows;
        Go("SteamManager").AddComponent<SteamManager>();

        // It is handed the DataManager built above directly, plus the Saves folder name and the
        // save.json file name.
        SaveLoadManager save = Go("SaveLoadManager").AddComponent<SaveLoadManager>();
        save.saveDirectoryName = "Saves";
        save.saveFileName = "save.json";
        save.dataManager = data;

        // What the Gameplay FSM does when the last satellite is passed: back to the menu.
        gameplayFsm.actions["REGION_COMPLETE"] = () => {
            gm.FinishTheTimer();
            gm.isMainMenu = true;
            gm.InitializeRegion(gm.curSelectedRegion);
            gm.AnimateCompletionBar(gm.curSelectedRegion);
        };

        // Waking comes only after every component and field is in place; one frame then runs, and
        // the selected region's completion bar is animated so the menu shows it.
        Host.WakeScene();
        Host.Frame();
        gm.AnimateCompletionBar(gm.curSelectedRegion);
    }

    /// <summary>
    /// Runs one command: a key (Left, Right, Space, Return, Mouse0, Mouse1) pressed for a frame,
    /// wait S, type TEXT, call Component.Method args, set Component.field value,
    /// active Object true|false, or show.
    /// </summary>
    public static void Run(string _line) {
        // Split only at the first space, so "type HELLO WORLD" gives the command type and the text
        // HELLO WORLD; Trim keeps leading spaces from producing an empty command.
        string[] words = _line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : "";
        switch (words[0]) {
            case "":
                return;
            case "wait":
                // The wait is in seconds and parsed with the invariant culture, so 0.5 works in
                // any locale; text that is not a number throws.
                Host.Frames(float.Parse(rest, CultureInfo.InvariantCulture));
                return;
            case "type":
                // One frame runs so the typed text reaches the scripts during it.
                Host.Type(rest);
                Host.Frame();
                return;
            case "call":
            case "set":
                // Arguments are split on spaces, so a single argument cannot contain one.
                Invoke(words[0] == "set", rest.Split(' '));
                return;
            case "active":
                // Needs an object name and then true or false; bool.Parse accepts either letter
                // case.
                string[] target = rest.Split(' ');
                GameObject found = Host.Find(target[0]);
                if (found == null) Host.Print("no object " + target[0]);
                else found.SetActive(bool.Parse(target[1]));
                return;
            case "show":
                Show();
                return;
        }
        // Lines starting with # are comments; this check comes after the switch, whose cases never
        // start with #.
        if (words[0].StartsWith("#")) return;
        // Left and Right are short for LeftArrow and RightArrow; other names must match a KeyCode
        // exactly, since TryParse is case-sensitive here, and a number also parses as the KeyCode
        // with that value.
        if (!Enum.TryParse(words[0] == "Left" || words[0] == "Right" ? words[0] + "Arrow" : words[0], out KeyCode key)) {
            Host.Print("unknown command: " + _line);
            return;
        }
        // The key is pressed and then one frame runs, so it is down during that frame only.
        Host.Press(key);
        Host.Frame();
    }

    /// <summary>
    /// Takes Component.Member and its arguments; the component is the first in Host.All whose
    /// runtime type name matches, so when several share a type only that one is reached.
    /// </summary>
    private static void Invoke(bool _set, string[] _words) {
        string[] member = _words[0].Split('.');
        Component component = Host.All<Component>().FirstOrDefault(c => c.GetType().Name == member[0]);
        string[] args = _words.Skip(1).ToArray();
        if (component == null) {
            Host.Print("no component " + member[0]);
            return;
        }
        if (_set) {
            // GetField finds public fields only; the text value is converted to the field's type
            // before it is stored.
            FieldInfo field = component.GetType().GetField(member[1]);
            Host.Call(() => {
                field.SetValue(component, Convert(args[0], field.FieldType));
                return true;
            });
            return;
        }
        // Picks the first public method with that name that can take the given count: it may have
        // more parameters only if every extra one is optional, e.g. one argument matches M(int a,
        // bool b = false) but not M(int a, bool b).
        MethodInfo method = component.GetType().GetMethods().FirstOrDefault(m => m.Name == member[1] && m.GetParameters().Length >= args.Length
            && m.GetParameters().Skip(args.Length).All(p => p.IsOptional));
        if (method == null) {
            Host.Print("no method " + _words[0]);
            return;
        }
        ParameterInfo[] parameters = method.GetParameters();
        // Given arguments are converted by position and the rest take their defaults: "3" for
        // M(int a, bool b = false) gives { 3, false }.
        object[] values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        Host.Call(() => {
            object result = method.Invoke(component, values);
            // Only a non-void method's result is printed, after "= ".
            if (method.ReturnType != typeof(void)) Host.Print("= " + result);
            return true;
        });
    }

    private static object Convert(string _value, Type _type) {
        // Enum names are matched ignoring case, and numbers are accepted too; everything else goes
        // through ChangeType with the invariant culture, so "0.5" becomes 0.5f for a float and
        // "true" becomes a bool.
        if (_type.IsEnum) return Enum.Parse(_type, _value, true);
        return System.Convert.ChangeType(_value, _type, CultureInfo.InvariantCulture);
    }

    private static void Show() {
        // Every active, non-empty text is listed by object name with its color as RGBA hex.
        foreach (TMP_Text text in Host.All<TMP_Text>().Where(t => t.gameObject.activeInHierarchy && t.text != ""))
            Host.Print($"{text.name}: {text.text} {Hex(text.color)}");
        foreach (UnityEngine.UI.Text text in Host.All<UnityEngine.UI.Text>().Where(t => t.gameObject.activeInHierarchy && t.text != ""))
            Host.Print($"{text.name}: {text.text} {Hex(text.color)}");
        foreach (UnityEngine.UI.InputField field in Host.All<UnityEngine.UI.InputField>().Where(t => t.gameObject.activeInHierarchy))
            Host.Print($"{field.name}: {field.text}");
        string[] marked = { "NewStats", "NewSystem", "NewSell", "NewBuy", "PressSpace", "TypeRegion", "NewRecord", "FlippedControls", "CountryMax", "Database", "Skills", "TV" };
        // Lists which of these named objects are active in the hierarchy, in this fixed order.
        Host.Print("on: " + string.Join(" ", marked.Where(n => Host.Find(n).activeInHierarchy)));
        List<GameObject> chips = GameManager.main.chips;
        // A chip counts as gold when its material has the gold material's name; the ?. keeps a
        // chip with no material from throwing and leaves it uncounted.
        int gold = chips.Count(c => c.GetComponent<MeshRenderer>().material?.name == DataManager.main.goldChipMaterial.name);
        // Lit counts chips by their own active flag, not by their parents.
        Host.Print($"chips: lit {chips.Count(c => c.activeSelf)}, gold {gold}");
        SignalAnalyzerUI analyzer = SignalAnalyzerUI.main;
        // Bar scale and mark position are printed with two decimals in the invariant culture, e.g.
        // bar 0.50.
        if (analyzer.gameObject.activeInHierarchy)
            Host.Print(string.Format(CultureInfo.InvariantCulture, "signal analyzer: bar {0:F2}, full data from {1:F2}", analyzer.bar.localScale.x, analyzer.fullDataMark.localPosition.x));
        Host.Print($"word {ColorManager.main.currentStroop.text} ink {ColorManager.main.currentStroop.color}");
    }

    private static string Hex(Color32 _color) {
        // Each channel becomes two hex digits: Color32(255, 214, 0, 255) gives #FFD600FF.
        return $"#{_color.r:X2}{_color.g:X2}{_color.b:X2}{_color.a:X2}";
    }

    /// <summary>
    /// The parent is attached first; an inactive object is made by deactivating it after creation,
    /// so SetActive's propagation runs as for any other deactivation.
    /// </summary>
    private static GameObject Go(string _name, GameObject _parent = null, bool _active = true) {
        GameObject go = new GameObject(_name);
        if (_parent != null) go.transform.parent = _parent.transform;
        if (!_active) go.SetActive(false);
        return go;
    }

    private static TextMeshPro Text(string _name, GameObject _parent = null) {
        return Go(_name, _parent).AddComponent<TextMeshPro>();
    }

    private static AudioClip Clip(string _name) {
        // A named clip with no sound data; only its name identifies it.
        return new AudioClip { name = _name };
    }

    private static PlayMakerFSM Fsm(GameObject _gameObject, string _name) {
        PlayMakerFSM fsm = _gameObject.AddComponent<PlayMakerFSM>();
        // The FSM is told apart from the others on its object by this name, e.g. Gameplay and
        // EFFECTS.
        fsm.FsmName = _name;
        return fsm;
    }
}
