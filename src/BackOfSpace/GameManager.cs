/*
 * Runs a timed satellite-download game loop and its region menu. Update drains curSignal each
 * frame and calls SignalEnd once it passes zero. Each GetNext call banks data for the current
 * satellite and moves on through satellites, countries and finally the region, recording progress
 * in SaveLoadManager's save data. CalculateSignal sets each satellite's countdown from region
 * balance data, the satellite's position and the drone count, and GetMultiplierNew turns the drone
 * count into how many satellites one GetNext call advances. A failure goes through OnFail, which
 * records the loss and calls InitializeRegion to restart the region from its first satellite. In
 * the menu, the arrow keys pick a region and IAnimateCompletionBar lights chips to show its
 * progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using HutongGames.PlayMaker;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace BackOfSpace
{
    public class GameManager : MonoBehaviour
    {
        public int availableRegions;
        public bool isMainMenu;
        /// <summary>
        /// Scales how fast Update drains curSignal; at 1 the countdown falls one unit per second,
        /// and at 0 it stops.
        /// </summary>
        public float timerMultiplier;
        /// <summary>
        /// Full countdown length for the current satellite, set by CalculateSignal; signal -
        /// curSignal gives the time spent so far, which GetNext and RecordClick use.
        /// </summary>
        public float signal;
        /// <summary>
        /// Remaining countdown, drained in Update; dropping below zero triggers SignalEnd.
        /// </summary>
        public float curSignal;
        /// <summary>
        /// Subtracted from signal in GetNext's progress ratio and passed to SignalAnalyzerUI.Init;
        /// nothing in this class changes it.
        /// </summary>
        public float maxTime;
        public int drones;
        /// <summary>
        /// Refreshed every frame in Update with GetMultiplierNew, so it holds the live multiplier.
        /// </summary>
        public float testMulti;
        public float money;
        /// <summary>
        /// Data banked during the session, shown by GetDownloadedTB and SaveTempData; only GetNext
        /// adds to it.
        /// </summary>
        public float dataCollected;
        /// <summary>
        /// Data gathered since the last SaveTempData or OnFail, both of which zero it.
        /// </summary>
        public float tempDataCollected;
        /// <summary>
        /// Unsold data, mirrored into gameSaveData.dataTB by GetNext; SellData turns it into money
        /// and zeroes it.
        /// </summary>
        public float grandTotalDataCollected;
        /// <summary>
        /// Balance data for the selected region, chosen by SelectDataType; CalculateSignal and the
        /// download math read it, so it must be set before either runs.
        /// </summary>
        public RegionInfo regionInfoSelected;

        public bool timerStarted;

        public RegionData currentRegion;
        public Country currentCountry;
        public Sattelite currentSattelite;
        public SatteliteSaveData curSatelliteSaveData;

        [Header("GOs")] public GameObject goBar;

        public GameObject maxBar, countryMax;
        /// <summary>
        /// Pulled from maxBar and countryMax in Start; OnSatelliteMax and OnCountryMax set pitch
        /// and volume on them before each play.
        /// </summary>
        private AudioSource maxBarAudio;
        private AudioSource maxCountryAudio;

        [Header("TextMesh Pro")] public TextMeshPro txtBarPercentage;

        public TextMeshPro txtSatteliteName;
        public TextMeshPro txtCountryName;
        public TextMeshPro txtTimer;

        public TextMeshPro txtData;
        public TextMeshPro txtSavedData;
        public TextMeshPro txtSavedDataType;
        public TextMeshPro txtDataType;
        public TMP_Text dataDownloadedTxt;
        public TMP_Text dataTypeDownloadTxt;

        public TMP_Text multiplierTxt;

        /// <summary>
        /// Set by SignalEnd before it fires TIMER_END, and to 100 when a region finishes, so FSM
        /// states that read it afterwards see the final value.
        /// </summary>
        [Header("PM Useful variables")] public float regionSatsPercentageDone;

        [Header("Events")] public UnityAction onSignalZero1;
        [Header("PM Objects")] public GameObject mainGO;
        [Header("Lights")] public Light barLight;
        [Header("Curves")] public AnimationCurve easeOutCurve;
        public Animator camAnimator;

        /// <summary>
        /// Once-per-satellite guards: Update sets cameraEndedPlayed when the end animation starts,
        /// and GetNext plays the recover animation only if it did; GetNext and OnFail clear both.
        /// </summary>
        private bool cameraEndedPlayed;
        private bool cameraRecovered;

        /// <summary>
        /// Average reaction scaled by 0.001, refreshed in InitializeRegion; RecordClick compares it
        /// with signal - curSignal for the TunnelVision check.
        /// </summary>
        private float avgReactionTemp;

        /// <summary>
        /// Set in Awake, so this object must be awake before anything reads GameManager.main.
        /// </summary>
        public static GameManager main;
        /// <summary>
        /// Index of the region in play or highlighted in the menu; InitializeRegion copies it into
        /// gameSaveData.selectedRegion.
        /// </summary>
        [Header("Progress Bar")] public int curSelectedRegion;

        public List<MeshRenderer> completedRenders = new();
        public List<GameObject> chips = new();
        /// <summary>
        /// Built in Start in the same order as chips, so index i in chips, chipsRenders and
        /// chipsLights always refers to the same chip.
        /// </summary>
        private List<MeshRenderer> chipsRenders = new();
        private List<Light> chipsLights = new();

        public TMP_Text progressTxt;
        public float testValue;
        public TextMeshPro txtProgressBarRegion;
        public GameObject signalAnalyzer;
        public GameObject menuManagerGO;
        public int curDroneLevel;

        /// <summary>
        /// Drone batch sizes per purchase level, indexed by curDroneLevel; Buy and both Enough
        /// checks stop before the last index.
        /// </summary>
        public List<int> dronesToBuy = new();

        /// <summary>
        /// Breakpoints of the drone multiplier curve, walked in order; dronesAtStart has to rise
        /// from entry to entry for the interpolation to hold.
        /// </summary>
        public List<RegionBalance> regionsBalance = new();
        public GameObject savedFSM;
        public Transform colorText;
        public GameObject flippedControls;
        public GameObject newRecordGO;
        public TMP_Text previousResultTxt;
        /// <summary>
        /// Kept so GetNext and DelayAndShowFullBarValue can kill a running bar tween before
        /// starting another.
        /// </summary>
        private Tweener tweener;
        private Coroutine delayAndShow;
        /// <summary>
        /// Carries the fractional part of the multiplier between GetNext calls; StartTheTimer
        /// resets it to zero.
        /// </summary>
        public float decimalMultiplier;

        /// <summary>
        /// Limits the new-record banner to once per InitializeRegion.
        /// </summary>
        private bool recordPassed;

        /// <summary>
        /// Formats to one decimal, e.g. a multiplier of 1.44 becomes x1.4.
        /// </summary>
        public string GetMultiplierString()
        {
            return "x" + GetMultiplierNew().ToString("F1");
        }

        /// <summary>
        /// Piecewise-linear curve: finds the first entry whose dronesAtStart is at least the drone
        /// count and interpolates between the previous entry's endMultiplier (or 1 at one drone for
        /// the first entry) and this entry's. Example: first entry with dronesAtStart 10 and
        /// endMultiplier 2, drones 5 gives Lerp(1, 2, 4/9) ≈ 1.44. Mathf.Lerp clamps, so fewer than
        /// one drone still yields 1. regionsBalance must hold at least one entry.
        /// </summary>
        public float GetMultiplierNew()
        {
            // While RF or DL is active the multiplier is 1, so each GetNext advances exactly one
            // satellite and adds nothing to decimalMultiplier.
            if (SkillManager.main.isRFActive || SkillManager.main.isDLActive)
                return 1;

            for (var i = 0; i < regionsBalance.Count; i++)
            {
                if (drones <= regionsBalance[i].dronesAtStart)
                    return Mathf.Lerp(i == 0 ? 1 : regionsBalance[i - 1].endMultiplier(),
                        regionsBalance[i].endMultiplier(),
                        (drones - (i == 0 ? 1 : regionsBalance[i - 1].dronesAtStart)) /
                        ((float)regionsBalance[i].dronesAtStart - (i == 0 ? 1 : regionsBalance[i - 1].dronesAtStart)));
            }

            // Drone counts past the last breakpoint stay at the final endMultiplier.
            return regionsBalance[regionsBalance.Count - 1].endMultiplier();
        }

        /// <summary>
        /// Same curve for an arbitrary drone count, such as a preview of a purchase. It also
        /// returns 1 while TV is active.
        /// </summary>
        public float GetMultiplierBasedOnDrones(int _drones)
        {
            if (SkillManager.main.isRFActive || SkillManager.main.isDLActive || SkillManager.main.isTVActive)
                return 1;

            for (var i = 0; i < regionsBalance.Count; i++)
            {
                if (_drones <= regionsBalance[i].dronesAtStart)
                    return Mathf.Lerp(i == 0 ? 1 : regionsBalance[i - 1].endMultiplier(),
                        regionsBalance[i].endMultiplier(),
                        (_drones - (i == 0 ? 1 : regionsBalance[i - 1].dronesAtStart)) /
                        ((float)regionsBalance[i].dronesAtStart - (i == 0 ? 1 : regionsBalance[i - 1].dronesAtStart)));
            }
            
            return regionsBalance[regionsBalance.Count - 1].endMultiplier();
        }
        
        public void SetTimerMultiplier(float _newMulti)
        {
            timerMultiplier = _newMulti;
        }

        /// <summary>
        /// Spends cash only, not unsold data, buying whole batches level by level while EnoughToBuy
        /// holds, then writes money, drones and level to gameSaveData and saves. Example:
        /// dronesToBuy {5, 10, 20}, dronePrice 100, money 1600: buys 5 (money 1100), then 10 (money
        /// 100), then stops at level 2 because it is the last index.
        /// </summary>
        public void Buy()
        {
            while (EnoughToBuy())
            {
                drones += dronesToBuy[curDroneLevel];
                money -= dronesToBuy[curDroneLevel] * DataManager.main.dronePrice;

                SaveLoadManager.main.OnMoneySpent(dronesToBuy[curDroneLevel] * DataManager.main.dronePrice);
                curDroneLevel++;
            }

            // Checks the level reached after the loop, not how many batches this call bought.
            if (curDroneLevel > 1) AnalyticsManager.main.SendEvent(AnalyticEventType.BUY);

            SaveLoadManager.main.gameSaveData.money = money;
            SaveLoadManager.main.gameSaveData.drones = drones;
            SaveLoadManager.main.gameSaveData.droneLevel = curDroneLevel;
            SaveLoadManager.main.Save();
        }

        /// <summary>
        /// Registers the static instances in Awake, before any Start runs, so MenuManager.main and
        /// SignalAnalyzerUI.main are reachable from Start on.
        /// </summary>
        private void Awake()
        {
            main = this;
            MenuManager.main = menuManagerGO.GetComponent<MenuManager>();
            SignalAnalyzerUI.main = signalAnalyzer.GetComponent<SignalAnalyzerUI>();
        }

        public void Start()
        {
            foreach (var chip in chips)
            {
                chipsRenders.Add(chip.GetComponentInChildren<MeshRenderer>());
                chipsLights.Add(chip.GetComponentInChildren<Light>());
            }

            maxBarAudio = maxBar.GetComponent<AudioSource>();
            maxCountryAudio = countryMax.GetComponent<AudioSource>();

            // Replaces any Inspector value with the Animator on the main camera.
            camAnimator = Camera.main.GetComponent<Animator>();

            // Loads the saved region's balance data first; InitializeRegion selects it again and
            // then computes the signal.
            SelectDataType(SaveLoadManager.main.gameSaveData.selectedRegion);

            InitializeRegion(SaveLoadManager.main.gameSaveData.selectedRegion);

            // Shows 0.00 in the temp data counter before any data arrives.
            SetTempDataText(0.ToString("F2"));
        }

        /// <summary>
        /// Derives the countdown length with two lerps: first from startingSignal to endingSignal
        /// by how far the current satellite sits in the region, then from that toward maxSignal by
        /// the drone count between minDroneCap and droneCap. Example: starting 3, ending 1.5,
        /// satellite 10 of 21 gives 2.25; with maxSignal 4 and drones halfway between the caps,
        /// Lerp(2.25, 4, 0.5) gives 3.125. Lerp clamps both ratios, so drones below minDroneCap add
        /// nothing and drones above droneCap give maxSignal.
        /// </summary>
        public void CalculateSignal()
        {
            // During the DL window the position and drone math is skipped and the countdown is the
            // DL duration for the current level.
            if (SkillManager.main.isDLWindowActive)
            {
                signal = SkillManager.main.GetDLDurationPerLevel();
                curSignal = signal;
                return;
            }
            
            signal = Mathf.Lerp(regionInfoSelected.startingSignal, regionInfoSelected.endingSignal,
                (float)currentRegion.GetSatteliteIndex(currentSattelite) /
                (currentRegion.SatellitesCount() - 1));
            signal = Mathf.Lerp(signal, regionInfoSelected.maxSignal,
                (drones - regionInfoSelected.minDroneCap) /
                (regionInfoSelected.droneCap - (float)regionInfoSelected.minDroneCap));
            // Restarts the countdown at full length.
            curSignal = signal;
        }

        public void Update()
        {
            testMulti = GetMultiplierNew();

            // Menu navigation is ignored while a UIDatabase window is open.
            if (isMainMenu && (UIDatabase.main == null || !UIDatabase.main.gameObject.activeInHierarchy))
            {
                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    // The highest selectable region is the number of completed regions, capped at
                    // the last available index. Example: 2 completed of 4 available allows index
                    // 2; 5 completed allows 3.
                    var lastSelectableRegion = Mathf.Clamp(SaveLoadManager.main.GetCompletedRegions(), 0,
                        availableRegions - 1);
                    if (curSelectedRegion < lastSelectableRegion)
                    {
                        curSelectedRegion++;
                        AnimateCompletionBar(curSelectedRegion);
                        InitializeRegion(curSelectedRegion);
                    }
                }

                if (Input.GetKeyDown(KeyCode.LeftArrow) && curSelectedRegion > 0)
                {
                    curSelectedRegion--;
                    AnimateCompletionBar(curSelectedRegion);
                    InitializeRegion(curSelectedRegion);
                }
            }

            // Everything below runs only between StartTheTimer and FinishTheTimer.
            if (!timerStarted) return;
            
            curSignal -= Time.deltaTime * timerMultiplier;
            // Plays the ending camera once per satellite when the remaining signal reaches
            // timerEndDelay, skipped during the DL window; speed 1/timerEndDelay stretches each
            // second of the clip over timerEndDelay seconds.
            if (!cameraEndedPlayed && !SkillManager.main.isDLWindowActive &&
                curSignal <= regionInfoSelected.timerEndDelay)
            {
                camAnimator.speed = 1 / regionInfoSelected.timerEndDelay;
                camAnimator.Play("Cam_Timer_End");
                cameraEndedPlayed = true;
                SoundManager.main.PlayOneShot(regionInfoSelected.timerEndSoundName);
            }

            // Clamps before SignalEnd, whose OnFail path refills curSignal, so the analyzer bar
            // and timer text below already show the refilled value.
            if (curSignal < 0)
            {
                curSignal = 0;
                SignalEnd();
            }

            // The analyzer bar only moves when the setting is on and its object is active.
            if (SaveLoadManager.main.gameSaveData.signalAnalyzerOn && signalAnalyzer.activeSelf)
                SignalAnalyzerUI.main.UpdateBar(curSignal);

            txtTimer.text = DataManager.FormatFloat00(curSignal);
        }

        /// <summary>
        /// Resets the run to a given country and satellite of a region (the first of each by
        /// default), persists the selection, recomputes signal and UI, points curSatelliteSaveData
        /// at the matching save entry and saves. SelectDataType must come before CalculateSignal
        /// because CalculateSignal reads regionInfoSelected. Indices go unchecked into both
        /// CsvImporter and gameSaveData, so they must be in range for both.
        /// </summary>
        public void InitializeRegion(int regionID, int countryID = 0, int satteliteID = 0)
        {
            curSelectedRegion = regionID;
            SaveLoadManager.main.gameSaveData.selectedRegion = curSelectedRegion;

            currentRegion = CsvImporter.main.regions[regionID];
            currentCountry = currentRegion.countries[countryID];
            Debug.Log("currentSattelite = currentCountry.sattelites[satteliteID];");
            currentSattelite = currentCountry.sattelites[satteliteID];

            SelectDataType(regionID);
            CalculateSignal();
            avgReactionTemp = SaveLoadManager.main.statistics.AverageReaction() * 0.001f;

            // Shows or hides the analyzer from the saved setting, then reinitialises it with the
            // new signal.
            signalAnalyzer.SetActive(SaveLoadManager.main.gameSaveData.signalAnalyzerOn);
            if (SignalAnalyzerUI.main != null && SaveLoadManager.main.gameSaveData.signalAnalyzerOn)
                SignalAnalyzerUI.main.Init(regionInfoSelected.maxSignal, curSignal, maxTime);

            RefreshUI();

            curSatelliteSaveData = SaveLoadManager.main.gameSaveData.regionsSaveData[regionID]
                .countriesSaveData[countryID]
                .sattelitesSaveData[satteliteID];

            ColorManager.main.GetNextStroop(curSelectedRegion);

            Debug.Log($"InitializeRegion {regionID}");
            SaveLoadManager.main.Save();

            // Lets the new-record banner show again for this attempt.
            recordPassed = false;
        }

        /// <summary>
        /// Places the PREV marker along the bar: the previous percentage maps linearly to x from
        /// -1.39 at 0% to 1.39 at 100%, and the label child shifts inward by up to 0.285 in the
        /// outer 13% at each end. Example: 6.5% gives child x 0.1425, 50% gives 0, 93.5% gives
        /// -0.1425.
        /// </summary>
        public void ApplyPreviousTextInMenu()
        {
            var previous = SaveLoadManager.main.gameSaveData.regionPrevious[curSelectedRegion];
            var child = previousResultTxt.transform.GetChild(0);
            // The int cast truncates, so 87.9 shows as PREV.87%.
            child.GetComponent<TMP_Text>().text = $"PREV.{(int)previous}%";

            var pos = Mathf.Lerp(-1.39f, 1.39f, previous / 100);

            if (previous <= 13)
            {
                child.localPosition = new Vector3(Mathf.Lerp(0.285f, 0f, previous / 13), child.localPosition.y,
                    child.localPosition.z);
            }
            else if (previous >= 87)
            {
                child.localPosition = new Vector3(Mathf.Lerp(0f, -0.285f, (previous - 87) / 13), child.localPosition.y,
                    child.localPosition.z);
            }
            else
            {
                child.localPosition = new Vector3(0, child.localPosition.y,
                    child.localPosition.z);
            }

            previousResultTxt.transform.localPosition = new Vector3(pos, previousResultTxt.transform.localPosition.y,
                previousResultTxt.transform.localPosition.z);
        }

        /// <summary>
        /// Redraws the timer and the country and satellite names, then applies their completion
        /// tint.
        /// </summary>
        public void RefreshUI()
        {
            txtTimer.text = DataManager.FormatFloat00(curSignal);
            txtCountryName.text = currentCountry.name;
            txtSatteliteName.text = currentSattelite.name;

            UpdateCompleteRenders();
        }

        /// <summary>
        /// Used after a country change: after 0.3 s the bar snaps to full width (x 0.51) and
        /// shrinks to to_x over 0.3 s, and the percentage text changes 0.45 s after the snap, once
        /// the tween has ended. Any earlier tween is killed first so two tweens never drive the
        /// scale at once.
        /// </summary>
        IEnumerator DelayAndShowFullBarValue(float to_x = 0.15f, string _percentSatFound = "")
        {
            yield return new WaitForSeconds(0.3f);
            goBar.transform.localScale = new Vector3(0.51f, 0.0581629f, 1.28216f);
            if (tweener != null) tweener.Kill();
            tweener = goBar.transform.DOScaleX(to_x, 0.3f);
            yield return new WaitForSeconds(0.45f);
            txtBarPercentage.text = _percentSatFound + "%";
        }
        
        /// <summary>
        /// Dims the country name, satellite name and every completion renderer to alpha 0.4 when
        /// the current satellite's save entry is Maxed, otherwise alpha 1. Indices come from
        /// IndexOf, so currentRegion, currentCountry and currentSattelite must be in CsvImporter's
        /// lists.
        /// </summary>
        public void UpdateCompleteRenders()
        {
            var regionInd = CsvImporter.main.regions.IndexOf(currentRegion);
            var countryInd = currentRegion.countries.IndexOf(currentCountry);
            var satInd = currentCountry.sattelites.IndexOf(currentSattelite);

            // Keeps the country label's RGB and changes only alpha.
            var color = txtCountryName.color;

            if (SaveLoadManager.main.gameSaveData.regionsSaveData[regionInd].countriesSaveData[countryInd]
                .sattelitesSaveData[satInd].Maxed())
                color.a = 0.4f;
            else color.a = 1;

            txtCountryName.color = color;
            txtSatteliteName.color = color;

            foreach (var rend in completedRenders) rend.material.color = color;
        }

        /// <summary>
        /// Advances the run by one or more satellites, banking data for each, and returns
        /// region_done when the region's last satellite is passed, else an empty string. Steps per
        /// call are the multiplier's whole part plus any whole unit accumulated in
        /// decimalMultiplier.
        /// </summary>
        public string GetNext(bool _playSound = true)
        {
            // If the ending camera played for this satellite, it is recovered and its sound
            // stopped before moving on.
            if (cameraEndedPlayed && !cameraRecovered)
            {
                // Recover Anim
                camAnimator.speed = 1;
                camAnimator.Play("Cam_Timer_Recover");
                cameraRecovered = true;
                SoundManager.main.StopSound();
            }

            signalAnalyzer.SetActive(SaveLoadManager.main.gameSaveData.signalAnalyzerOn);
            
            // Stops the temp data count-down so it does not overwrite the new amount shown below.
            if (tempDataRoutine != null) StopCoroutine(tempDataRoutine);
            var regionIndex = CsvImporter.main.regions.IndexOf(currentRegion);
            var satIndex = currentCountry.sattelites.IndexOf(currentSattelite);
            var countryIndex = currentRegion.countries.IndexOf(currentCountry);

            var changedCountry = false;
            var changedSatellite = false;
            var regionDone = false;

            // Time spent on this satellite.
            var diff = signal - curSignal;

            var moneyMulti = GetMultiplierNew();

            // Example: multiplier 2.4 gives two steps and adds 0.4 to decimalMultiplier; on the
            // third such call the carry reaches 1.2, adding a third step and leaving 0.2.
            var quantitySteps = (int)moneyMulti;
            var fraction = moneyMulti - (int)moneyMulti;

            var countryMaxPlayedThisClick = false;
            var satMaxPlayedThisClick = false;
            
            decimalMultiplier += fraction;

            if (decimalMultiplier >= 1)
            {
                quantitySteps += (int)decimalMultiplier;
                decimalMultiplier -= (int)decimalMultiplier;
            }

            // The multiplier label is turned on only when more than one step is taken.
            if (quantitySteps > 1)
            {
                multiplierTxt.gameObject.SetActive(true);
                multiplierTxt.text = "x" + quantitySteps;
            }

            // Every step taken under TV or DL is counted as skipped in the statistics.
            if (SkillManager.main.isTVActive)
            {
                SaveLoadManager.main.statistics.stroopsSkippedTV += quantitySteps;
            }

            if (SkillManager.main.isDLActive)
            {
                SaveLoadManager.main.statistics.stroopsSkippedDL += quantitySteps;
            }
            
            // Each pass handles the satellite at the current indices, then moves to the next
            // satellite, the next country's first satellite, or finishes the region.
            while (quantitySteps != 0)
            {
                var sat = SaveLoadManager.main.gameSaveData.regionsSaveData[regionIndex]
                    .countriesSaveData[countryIndex]
                    .sattelitesSaveData[satIndex];

                // Read before any change so data, sounds and completion counts only fire on the
                // step that newly maxes a satellite.
                var alreadyMaxed = sat.Maxed();

                if (!alreadyMaxed)
                    sat.dd = diff;

                if (!alreadyMaxed)
                {
                    // Share of the countdown left relative to signal - maxTime, clamped to 0..1.
                    // Example: signal 3, maxTime 1, curSignal 1 gives 0.5; any curSignal of 2 or
                    // more gives 1.
                    var progress = Mathf.Clamp(curSignal / (signal - maxTime), 0, 1);
                    var satRun = new SatRun(drones, progress);
                    // Session, temp and lifetime totals all receive the same amount.
                    var amount = CalculateDownload(sat, satRun, regionInfoSelected);

                    dataCollected += amount;
                    tempDataCollected += amount;
                    grandTotalDataCollected += amount;

                    SaveLoadManager.main.OnDataReceived(amount);

                    sat.da -= amount;
                    if (sat.da < 0)
                        sat.da = 0;

                    SaveLoadManager.main.gameSaveData.dataTB = grandTotalDataCollected;
                }

                sat.d = true;

                // The country is marked decrypted on every step, maxed or not.
                SaveLoadManager.main.gameSaveData.regionsSaveData[regionIndex].countriesSaveData[countryIndex]
                    .decrypted = true;

                // Only the step that just maxed this satellite triggers the max feedback.
                if (sat.Maxed() && !alreadyMaxed)
                {
                    // Share of the country's satellites now complete, e.g. 3 of 4 gives 0.75; at 1
                    // the country-max effect plays as well.
                    var satCompleteness = (float)SaveLoadManager.main.gameSaveData.regionsSaveData[regionIndex]
                                              .countriesSaveData[countryIndex]
                                              .GetCompletedSats() /
                                          SaveLoadManager.main.gameSaveData.regionsSaveData[regionIndex]
                                              .countriesSaveData[countryIndex].sattelitesSaveData.Count;

                    if (satCompleteness == 1)
                    {
                        // With _playSound set, the country sound plays at most once per call even
                        // if several countries max during one multi-step call.
                        OnCountryMax(_playSound && !countryMaxPlayedThisClick);

                        if(_playSound)
                            countryMaxPlayedThisClick = true;
                    }

                    OnSatelliteMax(satCompleteness, SaveLoadManager.main.gameSaveData.regionsSaveData[regionIndex]
                        .countriesSaveData[countryIndex].sattelitesSaveData.Count, _playSound && !satMaxPlayedThisClick);
                    
                    // Later satellite maxes in the same call run the bar effect without sound.
                    satMaxPlayedThisClick = true;
                }

                // Advance order: next satellite, else the next country's first satellite, else the
                // region is finished.
                if (satIndex < currentCountry.sattelites.Count - 1)
                {
                    changedSatellite = true;
                    currentSattelite = currentCountry.sattelites[satIndex + 1];
                }
                else if (countryIndex < currentRegion.countries.Count - 1)
                {
                    changedCountry = true;
                    SaveLoadManager.main.gameSaveData.regionsSaveData[regionIndex]
                        .countriesSaveData[countryIndex].completed = true;

                    currentCountry = currentRegion.countries[countryIndex + 1];
                    currentSattelite = currentCountry.sattelites[0];
                }
                else
                {
                    // Last satellite of the last country: marks country and region complete,
                    // reports it and leaves the loop with the indices still on this final
                    // satellite.
                    SaveLoadManager.main.gameSaveData.regionsSaveData[regionIndex]
                        .countriesSaveData[countryIndex].completed = true;
                    SaveLoadManager.main.gameSaveData.regionsSaveData[regionIndex]
                        .completed = true;
                    SaveLoadManager.main.RegionComplete(regionIndex);

                    regionDone = true;

                    changedCountry = false;
                    changedSatellite = false;

                    quantitySteps = 0;

                    break;
                }

                quantitySteps--;
                // Indices are re-read because currentCountry or currentSattelite may have changed
                // above.
                regionIndex = CsvImporter.main.regions.IndexOf(currentRegion);
                satIndex = currentCountry.sattelites.IndexOf(currentSattelite);
                countryIndex = currentRegion.countries.IndexOf(currentCountry);
            }

            RefreshUI();
            GetTempDataDownloaded(tempDataCollected);

            // Keeps IsCurrentSatteliteMaxed pointed at the satellite now in play.
            curSatelliteSaveData = SaveLoadManager.main.gameSaveData.regionsSaveData[regionIndex]
                .countriesSaveData[countryIndex]
                .sattelitesSaveData[satIndex];


            // Bar position for the new satellite within its country, where x 0.15 is empty and
            // 0.51 full: index 3 of 12 gives 25% and toX = 0.15 + 0.25 × 0.36 = 0.24.
            var percentageDone = (float)currentCountry.sattelites.IndexOf(currentSattelite) /
                                 currentCountry.sattelites.Count;

            var strPercentage = (percentageDone * 100).ToString("F0");

            var toX = percentageDone * (0.51f - 0.15f) + 0.15f;


            // A country change banks the temp data, tells the saved FSM, shows the bar full at
            // 100% and then animates it down to the new country's value.
            if (changedCountry)
            {
                SaveTempData();
                PlayMakerUtils.SendEventToGameObjectFsmByName(null, savedFSM, "SAVED", "UPDATE", null);
                goBar.transform.localScale = new Vector3(0.51f, 0.0581629f, 1.28216f);
                txtBarPercentage.text = "100%";
                if (tweener != null) tweener.Kill();
                if (delayAndShow != null) StopCoroutine(delayAndShow);
                delayAndShow = StartCoroutine(DelayAndShowFullBarValue(toX, strPercentage));
                Debug.Log(strPercentage);
            }
            else
            {
                // Otherwise any running bar animation is cancelled and the bar jumps straight to
                // the new value.
                if (tweener != null) tweener.Kill();
                if (delayAndShow != null) StopCoroutine(delayAndShow);
                goBar.transform.localScale = new Vector3(toX, 0.0581629f, 1.28216f);
                txtBarPercentage.text = strPercentage + "%";
            }

            // The next countdown is computed only after the indices moved, because CalculateSignal
            // reads the current satellite's position.
            CalculateSignal();

            SkillManager.main.GetNext();

            if (SignalAnalyzerUI.main != null && SaveLoadManager.main.gameSaveData.signalAnalyzerOn)
                SignalAnalyzerUI.main.Init(regionInfoSelected.maxSignal, curSignal, maxTime);
            // Re-arms the end-of-timer camera for the new satellite.
            cameraEndedPlayed = false;
            cameraRecovered = false;

            if (changedSatellite)
            {
                if (_playSound)
                {
                    // Countdown announcements: 11 satellites left in the region plays Arrival, and
                    // 10 or fewer plays the clip named by the number, e.g. 7 plays the clip named
                    // 7.
                    var satellitesLeft = currentRegion.SatellitesCount() - currentRegion.GetSatteliteIndex(currentSattelite);

                    if (satellitesLeft == 11)
                    {
                        SoundManager.main.PlayOneShot("Arrival");
                    }
                    else if (satellitesLeft <= 10)
                    {
                        Debug.Log(satellitesLeft);
                        SoundManager.main.PlayOneShot(satellitesLeft.ToString());
                    }
                }
            }
            else if (changedCountry)
            {
                if (_playSound)
                {
                    var satellitesLeft = currentRegion.SatellitesCount() - currentRegion.GetSatteliteIndex(currentSattelite);

                    if (satellitesLeft == 11)
                    {
                        SoundManager.main.PlayOneShot("Arrival");
                    }
                    else if (satellitesLeft <= 10)
                    {
                        Debug.Log(satellitesLeft);
                        SoundManager.main.PlayOneShot(satellitesLeft.ToString());
                    }
                }
            }
            else if (regionDone)
            {
                // Region finished: resets skips, reports analytics and, with Steam and a chosen
                // continent, submits the clear time.
                Debug.Log("Region Finished");
                regionSatsPercentageDone = 100;
                SkillManager.main.ResetSkip();

                // Region events are assumed to follow one another in AnalyticEventType starting at
                // COMPLETE_TREASURY.
                AnalyticsManager.main.SendEvent(AnalyticEventType.COMPLETE_TREASURY + curSelectedRegion);
                AnalyticsManager.main.SendEvent(AnalyticEventType.COMPLETE_REGION);
                
                if (SteamManager.Initialized && SaveLoadManager.main.gameSaveData.continentIsSelected)
                {
                    // Seconds since StartTheTimer, stored and submitted multiplied by 1000.
                    var t = Time.time - startTime;
                    SaveLoadManager.main.SetSc(curSelectedRegion, t * 1000f);
                    LeaderboardManager.main.AddScore(curSelectedRegion, t * 1000f);

                    // Sums the entries of sc and sends the total to board 4 only when no entry is
                    // zero; the loop stops at the first zero.
                    double sum = 0;
                    var isAllSubmitted = true;
                    foreach (var sc in SaveLoadManager.main.gameSaveData.sc)
                    {
                        sum += sc;
                        if (sc == 0)
                        {
                            isAllSubmitted = false;
                            break;
                        }
                    }

                    if (isAllSubmitted)
                    {
                        LeaderboardManager.main.AddScore(4, sum);
                    }
                }
                
                // Returns before the stroop and record checks below.
                return "region_done";
            }

            if (!regionDone)
            {
                ColorManager.main.GetNextStroop(curSelectedRegion);
                var recordSave = SaveLoadManager.main.gameSaveData.regionsSaveData[regionIndex];


                // The record banner shows once per attempt, for an uncompleted region with at
                // least one loss, when the region-wide satellite index reaches the count from
                // GetRegionSatIndexDone.
                if (!recordPassed && !recordSave.completed && recordSave.lossTimes > 0 &&
                    currentRegion.GetSatteliteIndex(currentSattelite) >= GetRegionSatIndexDone(regionIndex))
                {
                    Debug.Log("RECORD!!!!!!!!!!!!!");
                    newRecordGO.SetActive(true);
                    recordPassed = true;
                }
            }

            return "";
        }

        /// <summary>
        /// Reads curSatelliteSaveData, which InitializeRegion and GetNext keep current.
        /// </summary>
        public bool IsCurrentSatteliteMaxed()
        {
            return curSatelliteSaveData.Maxed();
        }

        /// <summary>
        /// Calls GetNext _amount times without sounds; each call that does not end the region adds
        /// one to stroopsSkippedRF, and reaching the region end fires REGION_COMPLETE on the
        /// Gameplay FSM and stops early. Returns region_done in that case, else an empty string.
        /// </summary>
        public string SkipSatellites(int _amount)
        {
            var result = "";

            for (var i = 0; i < _amount; i++)
            {
                var value = GetNext(false);

                if (value != "region_done")
                {
                    SaveLoadManager.main.statistics.stroopsSkippedRF++;
                }
                else
                {
                    PlayMakerUtils.SendEventToGameObjectFsmByName(null, mainGO,
                        "Gameplay", "REGION_COMPLETE", null);
                    result = "region_done";
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Pays only for improvement: a run whose s is 1 or more, outside RF, takes everything left
        /// in da; otherwise the pay is (s minus the best earlier s) × satMaxData, or 0 if it is not
        /// better. Example: earlier best 0.4, new 0.7, satMaxData 100 gives 30. The run is added to
        /// r in every case, so it counts toward the best on later calls.
        /// </summary>
        public float CalculateDownload(SatteliteSaveData _satData, SatRun _satRun, RegionInfo _regionInfo)
        {
            var amount = 0f;

            if (_satRun.s >= 1 && !SkillManager.main.isRFActive)
            {
                amount += _satData.da;
                _satData.r.Add(_satRun);
                return amount;
            }

            var maxS = 0f;

            foreach (var run in _satData.r)
            {
                if (maxS < run.s)
                    maxS = run.s;
            }

            var diffS = (_satRun.s - maxS);

            amount += diffS > 0 ? diffS * _regionInfo.satMaxData : 0;

            _satData.r.Add(_satRun);


            if (amount < 0)
                amount = 0;

            return amount;
        }

        /// <summary>
        /// Logs the click to statistics and drives the skill triggers; nothing is recorded while RF
        /// is active, skips remain or TV is active.
        /// </summary>
        public void RecordClick(bool _isCorrect, bool _isFlipScreen, bool _isInverseControl, bool _inverseText)
        {
            if (SkillManager.main.isRFActive || SkillManager.main.skipsLeft > 0 ||
                SkillManager.main.isTVActive)
                return;

            SaveLoadManager.main.RecordClick(_isCorrect, signal - curSignal, ColorManager.main.currentStroop.color,
                ColorManager.main.currentStroop.text, _isFlipScreen, _isInverseControl, _inverseText);

            // DL trigger: a correct click, the DL setting on, skipsLeft below -3 and a 0..100 roll
            // within the level's chance; the countdown then restarts at the DL duration.
            if (_isCorrect && SaveLoadManager.main.IsDemonsLeverageOn()
                           && SkillManager.main.skipsLeft < -3
                           && UnityEngine.Random.Range(0f, 100f) <= SkillManager.main.GetDLChancePerLevel())
            {
                SkillManager.main.StartDL();
                signal = SkillManager.main.GetDLDurationPerLevel();
                curSignal = signal;
                Debug.Log($"signal {signal} , curSignal {curSignal}");
            }

            // TunnelVision counts a click as good only if it is correct and no slower than the
            // average reaction; anything else counts against it.
            if (SaveLoadManager.main.IsTunnelVisionOn())
            {
                if (_isCorrect && (signal - curSignal) <= avgReactionTemp)
                {
                    SkillManager.main.TVCorrectStroop();
                }
                else
                {
                    SkillManager.main.TVIncorrectStroop();
                }
            }

            // A wrong click ends the streaks and logs a loss at the current region-wide satellite
            // index.
            if (!_isCorrect)
            {
                SkillManager.main.ResetSkip();
                SaveLoadManager.main.RegionLoss(curSelectedRegion, currentRegion.GetSatteliteIndex(currentSattelite));
                SkillManager.main.currentTVCorrectStroops = 0;
            }

            Debug.Log("RECORD CLICK");
        }

        public void SATFailed()
        {
        }

        public void SATCorrect()
        {
        }

        /// <summary>
        /// Shows the session total as value plus unit under SAVED, recomputes the countdown and
        /// counts the temp display down to zero.
        /// </summary>
        public void SaveTempData()
        {
            if (tempDataRoutine != null) StopCoroutine(tempDataRoutine);

            GetTempDataDownloaded(tempDataCollected);
            var tb = ConvertTB(dataCollected, true);
            // ConvertTB ends in a two-letter unit, so 1234.5 gives 1.23PB, split into 1.23 and PB.
            var str = tb.Remove(tb.Length - 2);
            var dataType = tb.Remove(0, str.Length);

            txtSavedData.text = str;
            txtSavedDataType.text = dataType + " SAVED";

            CalculateSignal();
            if (SignalAnalyzerUI.main != null && SaveLoadManager.main.gameSaveData.signalAnalyzerOn)
                SignalAnalyzerUI.main.Init(regionInfoSelected.maxSignal, curSignal, maxTime);

            // StartCoroutine runs IAnimateTempData up to its first yield at once, so the routine
            // captures tempDataCollected before the next line zeroes it.
            tempDataRoutine = StartCoroutine(IAnimateTempData());
            tempDataCollected = 0;
        }

        /// <summary>
        /// Fits the counter by character count, e.g. 0.00 (4 chars) uses size 1.15 and 123.45 (6
        /// chars) uses 0.8; lengths outside 3..7 keep the current size and unit height.
        /// </summary>
        public void SetTempDataText(string _text)
        {
            var newY = txtDataType.transform.localPosition;

            switch (_text.Length)
            {
                case 3:
                    txtData.fontSize = 1.25f;
                    newY.y = 0.26f;
                    break;

                case 4:
                    txtData.fontSize = 1.15f;
                    newY.y = 0.245f;
                    break;

                case 5:
                    txtData.fontSize = 1f;
                    newY.y = 0.25f;
                    break;

                case 6:
                    txtData.fontSize = 0.8f;
                    newY.y = 0.26f;
                    break;

                case 7:
                    txtData.fontSize = 0.8f;
                    newY.y = 0.26f;
                    break;
            }

            txtData.text = _text;
            txtDataType.transform.localPosition = newY;
        }

        /// <summary>
        /// Eases the temp counter from its starting amount to zero over one second with an ease-out
        /// cubic; Mathf.Lerp clamps the overshoot on the last frame, then the text is set to 0.00.
        /// </summary>
        public IEnumerator IAnimateTempData()
        {
            var tDataMax = tempDataCollected;
            var t = 0f;
            var duration = 1f;

            while (t < duration)
            {
                yield return null;

                t += Time.deltaTime;
                var value = Mathf.Lerp(tDataMax, 0, 1 - Mathf.Pow(1 - t / duration, 3));
                GetTempDataDownloaded(value);
            }

            SetTempDataText(0.ToString("F2"));
        }

        /// <summary>
        /// Toggling countryMax off and on restarts its effects; the two clips alternate by call
        /// count and pitch varies randomly within ±5%.
        /// </summary>
        public void OnCountryMax(bool _play = true)
        {
            Debug.Log("COUNTRY MAXED");
            
            countryMax.SetActive(false);
            countryMax.SetActive(true);

            var audioClip = SoundManager.main.GetClipByName(countryPlayed % 2 == 0 ? "Max_Country" : "Max_Country2");
            countryPlayed++;

            maxCountryAudio.pitch = UnityEngine.Random.Range(0.95f, 1.05f);
            // Volume is the saved audio setting times 0.2, set even when _play is false.
            maxCountryAudio.volume = SaveLoadManager.main.saveData.settingsData.audio * 0.2f;

            if(_play)
                maxCountryAudio.PlayOneShot(audioClip);
        }

        /// <summary>
        /// Pitch rises with country completeness, over a wider range for countries of 15 or more
        /// satellites: 0.25 gives 0.95 with 10 satellites and 0.9 with 20. The MAX event is always
        /// sent; the sound is skipped at completeness 1, where OnCountryMax plays instead.
        /// </summary>
        public void OnSatelliteMax(float _completeness, int sats, bool _play = true)
        {
            Debug.Log("MAXED");
            
            var audioClip = SoundManager.main.GetClipByName("Max_Sat");

            var pitch = sats < 15
                ? Mathf.Lerp(0.9f, 1.1f, _completeness)
                : Mathf.Lerp(0.8f, 1.2f, _completeness);

            PlayMakerUtils.SendEventToGameObjectFsmByName(null, maxBar, "MAX SAT", "MAX", null);
            
            maxBarAudio.pitch = pitch;
            maxBarAudio.volume = SaveLoadManager.main.saveData.settingsData.audio * 0.2f;

            if (_completeness != 1 && _play)
                maxBarAudio.PlayOneShot(audioClip);
        }

        /// <summary>
        /// Stores the progress percentage before firing TIMER_END so FSM states see it, then runs
        /// the fail path.
        /// </summary>
        public void SignalEnd()
        {
            regionSatsPercentageDone = GetCurRegionSatPercentageDone();

            PlayMakerUtils.SendEventToGameObjectFsmByName(null, mainGO,
                "Gameplay", "TIMER_END", null);

            signalEndCalled = true;
            OnFail(regionSatsPercentageDone);
        }


        /// <summary>
        /// Set by StartTheTimer; GetNext measures the region clear time from it.
        /// </summary>
        private float startTime;

        /// <summary>
        /// Restarts the menu progress display for a region. StopAllCoroutines also ends the chip
        /// light, fade and temp data routines started on this component.
        /// </summary>
        public void AnimateCompletionBar(int _region)
        {
            if (completionBarRoutine != null) StopCoroutine(completionBarRoutine);
            if (fadeInOutRoutine != null) StopCoroutine(fadeInOutRoutine);
            StopAllCoroutines();
            txtProgressBarRegion.text = DataManager.main.regionColors[_region].regionName;
            completionBarRoutine = StartCoroutine(IAnimateCompletionBar(_region));

            Announcer.main.Refresh(curSelectedRegion);
        }

        private Coroutine completionBarRoutine, fadeInOutRoutine;

        /// <summary>
        /// One color fade per chip, indexed by chip position, so the chip list has at most ten
        /// entries; the gold pass stops them before recoloring.
        /// </summary>
        public Coroutine[] lightRoutines = new Coroutine[10];

        /// <summary>
        /// Counts the percentage up while lighting one chip per 10%: chip i turns on once progress
        /// reaches 10 × i. Fully done chips get a light pulse and color fade, and the chip holding
        /// the remainder pulses in a loop unless the region is at 100%. A completed region then
        /// repeats the count from 100 with the maxed share, turning chips gold.
        /// </summary>
        IEnumerator IAnimateCompletionBar(int _region)
        {
            ApplyPreviousTextInMenu();

            if (fadeInOutRoutine != null) StopCoroutine(fadeInOutRoutine);
            var regionSatsMaxed = GetRegionSatPercentageMaxed(_region);
            var progress = 0f;
            var t = 0f;
            var regionSatsDone = GetCurRegionSatPercentageDone(_region);
            Debug.Log($"regionSatsMaxed {regionSatsMaxed}  regionSatsDone {regionSatsDone}");

            if(NPCNameGenerator.main != null)
                NPCNameGenerator.main.Generate(regionSatsDone / 100f, curSelectedRegion);
            
            // Time per chip shrinks from 0.3 s to 0.1 s as more chips light. Example: 45% gives 4
            // full tens, coef Lerp(0.3, 0.1, 4/9) ≈ 0.211 and a duration of about 0.84 s; 100%
            // gives 10 × 0.1 × 0.5 = 0.5 s.
            var coef = Mathf.Lerp(0.3f, 0.1f, ((int)(regionSatsDone / 10)) / 9f);
            var duration = (int)(regionSatsDone / 10) * coef * (regionSatsDone == 100f ? 0.5f : 1);
            var pitch = 0.9f;

            // All chips start dark with the region's material so chips lit for another region do
            // not linger.
            foreach (var chip in chips) chip.SetActive(false);
            foreach (var chipLight in chipsLights) chipLight.enabled = false;

            foreach (var rend in chipsRenders)
                rend.material = DataManager.main.regionColors[_region].chipMaterial;

            var turnedChips = 0;

            var chipStartColor = DataManager.main.regionColors[_region].startChipColor;
            var chipEndColor = DataManager.main.regionColors[_region].endChipColor;


            while (t < duration)
            {
                // Text is written before progress updates, so each frame shows the previous
                // frame's value.
                progressTxt.text = ((int)progress).ToString() + "%";
                progress = Mathf.Lerp(0, regionSatsDone, t / duration);

                yield return null;

                for (var i = 0; i < chips.Count; i++)
                {
                    // Switch on
                    if (progress / 10 + 1 >= i + 1 && i + 1 > turnedChips)
                    {
                        chips[i].SetActive(true);
                        chipsRenders[i].enabled = true;
                        chipsLights[i].enabled = true;

                        if (i < (int)(regionSatsDone / 10))
                        {
                            StartCoroutine(IEaseOutCubicLight(chipsLights[i], 0.6f, 1.5f, 1f));

                            lightRoutines[i] =
                                StartCoroutine(IEaseLinearColorRender(chipsRenders[i], chipStartColor, chipEndColor,
                                    0.4f));
                        }
                        else
                        {
                            if (regionSatsDone != 100)
                                fadeInOutRoutine = StartCoroutine(IFadeInOutChip(i, _region));
                        }

                        turnedChips++;
                        SoundManager.main.PlayOneShot("%_In2", pitch);
                        pitch += 0.02f;
                    }
                }

                t += Time.deltaTime;
            }

            // Last update
            progress = regionSatsDone;
            // Final pass lights any chips the last frames missed, using the exact percentage.
            progressTxt.text = ((int)regionSatsDone).ToString() + "%";
            for (var i = turnedChips; i < chips.Count; i++)
            {
                // Switch on
                if (progress / 10 + 1 >= i + 1 && i + 1 > turnedChips)
                {
                    chips[i].SetActive(true);
                    chipsRenders[i].enabled = true;
                    chipsLights[i].enabled = true;

                    if (i < (int)(regionSatsDone / 10))
                    {
                        Debug.Log($"i  {i}   (int)(progress / 10) + 1 {(int)(regionSatsDone / 10)}");
                        StartCoroutine(IEaseOutCubicLight(chipsLights[i], 0.6f, 1.5f, 1f));
                        lightRoutines[i] =
                            StartCoroutine(IEaseLinearColorRender(chipsRenders[i], chipStartColor, chipEndColor,
                                0.4f));
                    }
                    else
                    {
                        if (regionSatsDone != 100)
                            fadeInOutRoutine = StartCoroutine(IFadeInOutChip(i, _region));
                    }

                    turnedChips++;
                    SoundManager.main.PlayOneShot("%_In2", pitch);
                }
            }

            // Pause of about two frames before the gold pass.
            yield return new WaitForSeconds(Time.deltaTime * 2);

            if (regionSatsDone >= 100)
            {
                Debug.Log(regionSatsMaxed.ToString() + "%");
                // Same timing rule applied to the maxed share, then halved. Example: 35% maxed
                // gives 3 × Lerp(0.3, 0.1, 3/9) × 0.5 ≈ 0.35 s and turns chips 0 to 3 gold.
                var coefGold = Mathf.Lerp(0.3f, 0.1f, ((int)(regionSatsMaxed / 10)) / 9f);
                var durationGold = (int)(regionSatsMaxed / 10) * coefGold;
                durationGold *= 0.5f;
                turnedChips = 0;

                t = 0;
                while (t < durationGold)
                {
                    progress = Mathf.Lerp(100, 100 + regionSatsMaxed, t / durationGold);
                    progressTxt.text = ((int)progress).ToString("F0") + "%";

                    yield return null;

                    for (var i = 0; i < chips.Count; i++)
                    {
                        // Switch on
                        if ((progress - 100) / 10 + 1 >= i + 1 && i + 1 > turnedChips)
                        {
                            // The tenth chip turns gold only when every satellite is maxed.
                            if (!(i == 9 && regionSatsMaxed < 100))
                            {
                                // Stops that chip's color fade so it no longer changes the chip's
                                // color.
                                if (lightRoutines[i] != null) StopCoroutine(lightRoutines[i]);

                                chips[i].SetActive(false);
                                chips[i].SetActive(true);
                                chipsRenders[i].material = DataManager.main.goldChipMaterial;
                                turnedChips++;
                                SoundManager.main.PlayOneShot("%_In2", pitch);
                                pitch += 0.02f;

                                StartCoroutine(IEaseOutCubicLight(chipsLights[i], 0.6f, 1.5f, 1f));
                            }
                        }
                    }

                    t += Time.deltaTime;
                }

                // Last update
                progress = 100 + regionSatsMaxed;
                progressTxt.text = ((int)progress).ToString() + "%";
                for (var i = 0; i < chips.Count; i++)
                {
                    // Switch on
                    if ((progress - 100) / 10 + 1 >= i + 1 && i + 1 > turnedChips)
                    {
                        if (!(i == 9 && regionSatsMaxed < 100))
                        {
                            if (lightRoutines[i] != null) StopCoroutine(lightRoutines[i]);

                            chips[i].SetActive(false);
                            chips[i].SetActive(true);
                            chipsRenders[i].material = DataManager.main.goldChipMaterial;
                            turnedChips++;
                            SoundManager.main.PlayOneShot("%_In2", pitch);
                            pitch += 0.02f;

                            StartCoroutine(IEaseOutCubicLight(chipsLights[i], 0.6f, 1.5f, 1f));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pulses a partly done chip: 0.5 s ease-out from startFadeColor to endFadeColor, 0.5 s
        /// back, then starts itself again and stores the new routine in fadeInOutRoutine, so it
        /// loops until stopped.
        /// </summary>
        IEnumerator IFadeInOutChip(int chipID, int _region)
        {
            chipsLights[chipID].intensity = 0.8f;
            Color32 fromC = DataManager.main.regionColors[_region].startFadeColor;
            Color32 toC = DataManager.main.regionColors[_region].endFadeColor;

            var t = 0f;
            var duration = 0.5f;
            while (t < duration)
            {
                chipsRenders[chipID].material.color =
                    Color32.Lerp(fromC, toC, 1 - Mathf.Pow(1 - t / duration, 3));

                yield return null;

                t += Time.deltaTime;
            }

            chipsRenders[chipID].material.color = toC;
            yield return null;

            t = 0f;
            while (t < duration)
            {
                chipsRenders[chipID].material.color =
                    Color32.Lerp(toC, fromC, 1 - Mathf.Pow(1 - t / duration, 3));

                yield return null;

                t += Time.deltaTime;
            }
            
            chipsRenders[chipID].material.color = toC;

            fadeInOutRoutine = StartCoroutine(IFadeInOutChip(chipID, _region));
        }

        /// <summary>
        /// Logs a timeout as a wrong click with the full signal as its time, records the loss,
        /// resets the bar, temp data, camera and skills, then reinitialises the same region from
        /// its first country and satellite.
        /// </summary>
        public void OnFail(float _regionCompletion)
        {
            Debug.Log("OnFail");

            // Current screen modifiers are read from the scene: camera parent rolled to 180°,
            // flipped controls active, text mirrored by a negative x scale.
            var isFlipped = Camera.main.transform.parent.localEulerAngles.z == 180;
            var isInvControl = flippedControls.activeSelf;
            var isInvText = colorText.localScale.x < 0;

            SaveLoadManager.main.RecordClick(false, signal, ColorManager.main.currentStroop.color,
                ColorManager.main.currentStroop.text, isFlipped, isInvControl, isInvText);
            SaveLoadManager.main.RegionLoss(curSelectedRegion, currentRegion.GetSatteliteIndex(currentSattelite));

            CalculateSignal();
            if (SignalAnalyzerUI.main != null && SaveLoadManager.main.gameSaveData.signalAnalyzerOn)
                SignalAnalyzerUI.main.Init(regionInfoSelected.maxSignal, curSignal, maxTime);
            

            goBar.transform.localScale = new Vector3(0.15f, 0.0581629f, 1.28216f);
            txtBarPercentage.text = "0%";

            tempDataCollected = 0;

            cameraRecovered = false;
            cameraEndedPlayed = false;

            SkillManager.main.ResetSkip();
            SkillManager.main.Fail();
            SkillManager.main.currentTVCorrectStroops = 0;

            // InitializeRegion recalculates the signal and reinitialises the analyzer again, now
            // for the first satellite.
            InitializeRegion(CsvImporter.main.regions.IndexOf(currentRegion));
        }

        /// <summary>
        /// Picks region balance data by index and sets signal to its starting value;
        /// CalculateSignal overwrites that when it runs.
        /// </summary>
        public void SelectDataType(int _dataSelected)
        {
            regionInfoSelected = DataManager.main.regionInfos[_dataSelected];
            signal = regionInfoSelected.startingSignal;
        }

        /// <summary>
        /// Starts a run: resets the bar, the fractional multiplier carry and the clear-time
        /// reference.
        /// </summary>
        public void StartTheTimer()
        {
            timerStarted = true;
            Debug.Log("StartTheTimer");

            goBar.transform.localScale = new Vector3(0.15f, 0.0581629f, 1.28216f);
            txtBarPercentage.text = "0%";
            decimalMultiplier = 0;
            startTime = Time.time;
        }

        public void FinishTheTimer()
        {
            timerStarted = false;
            Debug.Log("FinishTheTimer");
        }

        /// <summary>
        /// Region-wide index of the current satellite as a percentage, truncated to one decimal.
        /// Example: countries of 5, 5 and 10 satellites, second country, satellite index 2 gives 7
        /// / 20 = 35.0; 1 of 3 gives 33.3.
        /// </summary>
        public float GetCurRegionSatPercentageDone()
        {
            var totalSats = 0;
            var currentSats = 0;
            var countryIndex = currentRegion.countries.IndexOf(currentCountry);

            foreach (var c in currentRegion.countries)
            {
                totalSats += c.sattelites.Count;
            }

            if (countryIndex != 0)
            {
                for (var i = 0; i < countryIndex; i++)
                {
                    currentSats += currentRegion.countries[i].sattelites.Count;
                }
            }

            return (int)((float)(currentSats + currentCountry.sattelites.IndexOf(currentSattelite)) / totalSats * 100 *
                         10) / 10f;
        }

        /// <summary>
        /// Share of the region's satellites that are maxed in the save data, truncated to one
        /// decimal.
        /// </summary>
        public float GetRegionSatPercentageMaxed(int _region)
        {
            var countryData = SaveLoadManager.main.gameSaveData.regionsSaveData[_region];
            var totalSats = 0;
            var completedSats = 0;
            foreach (var c in countryData.countriesSaveData)
            {
                totalSats += c.sattelitesSaveData.Count;
                completedSats += c.GetCompletedSats();
            }

            return ConvertFloatToDecimalFloat((float)completedSats / totalSats * 100);
        }

        /// <summary>
        /// Sum of GetDoneSats over the region's countries; GetNext compares the current region-wide
        /// index with it for the record banner.
        /// </summary>
        public int GetRegionSatIndexDone(int _region)
        {
            var countryData = SaveLoadManager.main.gameSaveData.regionsSaveData[_region];
            var doneSats = 0;
            foreach (var c in countryData.countriesSaveData)
            {
                doneSats += c.GetDoneSats();
            }

            return doneSats;
        }

        /// <summary>
        /// A region marked completed reports 100 directly; otherwise the share of done satellites,
        /// truncated to one decimal.
        /// </summary>
        public float GetCurRegionSatPercentageDone(int _region)
        {
            var countryData = SaveLoadManager.main.gameSaveData.regionsSaveData[_region];

            if (countryData.completed)
                return 100;

            var totalSats = 0;
            var doneSats = 0;
            foreach (var c in countryData.countriesSaveData)
            {
                totalSats += c.sattelitesSaveData.Count;
                doneSats += c.GetDoneSats();
            }

            return ConvertFloatToDecimalFloat((float)doneSats / totalSats * 100);
        }

        /// <summary>
        /// Percentage for a given region-wide index rather than from save progress, e.g. 7 of 20
        /// gives 35.0.
        /// </summary>
        public float GetCurPlayRegionSatPercentageDone(int _region, int satIndex)
        {
            var countryData = SaveLoadManager.main.gameSaveData.regionsSaveData[_region];
            var totalSats = 0;
            foreach (var c in countryData.countriesSaveData)
            {
                totalSats += c.sattelitesSaveData.Count;
            }

            return ConvertFloatToDecimalFloat((float)satIndex / totalSats * 100);
        }

        /// <summary>
        /// Truncates toward zero to one decimal: 12.39 gives 12.3 and -1.25 gives -1.2.
        /// </summary>
        public float ConvertFloatToDecimalFloat(float r)
        {
            r *= 10f;
            r = (int)r;
            r /= 10f;
            return r;
        }

        /// <summary>
        /// Drives barLight to 30 × easeOutCurve over _dur seconds, ending on the curve's value at
        /// 1; waiting Time.deltaTime per pass gives about one step per frame.
        /// </summary>
        public IEnumerator TurnBarLight(float _dur)
        {
            var t = 0f;
            while (t < _dur)
            {
                t += Time.deltaTime;
                barLight.intensity = easeOutCurve.Evaluate(t / _dur) * 30;
                yield return new WaitForSeconds(Time.deltaTime);
            }

            barLight.intensity = easeOutCurve.Evaluate(1) * 30;
        }

        /// <summary>
        /// Linear color fade on the renderer's material over _dur seconds; the last line snaps
        /// exactly to _colB.
        /// </summary>
        public IEnumerator IEaseLinearColorRender(MeshRenderer _rend, Color _colA, Color _colB, float _dur)
        {
            var t = 0f;
            while (t < _dur)
            {
                t += Time.deltaTime;
                _rend.material.color = Color.Lerp(_colA, _colB, t / _dur);
                yield return new WaitForSeconds(Time.deltaTime);
            }

            _rend.material.color = _colB;
        }

        /// <summary>
        /// Ease-out cubic light intensity from _start to _end over _dur; Lerp clamps the last
        /// overshooting step.
        /// </summary>
        public IEnumerator IEaseOutCubicLight(Light _light, float _dur, float _start, float _end)
        {
            var t = 0f;
            while (t < _dur)
            {
                t += Time.deltaTime;
                _light.intensity = Mathf.Lerp(_start, _end, 1 - Mathf.Pow(1 - t / _dur, 3));

                yield return new WaitForSeconds(Time.deltaTime);
            }

            _light.intensity = _end;
        }

        public enum DataTypes
        {
            TB,
            PB,
            EB,
            ZB
        }

        /// <summary>
        /// Cast from DataTypes by value, so both enums must keep the same member order.
        /// </summary>
        public enum DataTypesLong
        {
            TERABYTES,
            PETABYTES,
            EXABYTES,
            ZETTABYTES
        }

        private Coroutine tempDataRoutine;
        /// <summary>
        /// Counts OnCountryMax calls; its parity picks which country-max clip plays.
        /// </summary>
        private int countryPlayed;
        public bool signalEndCalled;

        /// <summary>
        /// Divides a TB amount by 1000 up to three times while it is 1000 or more, stepping the
        /// unit to PB, EB and ZB; 2,500,000 TB gives 2.50 EB, and values past ZB stay above 1000.
        /// Writes the number and long unit name to the UI and returns the number.
        /// </summary>
        public string GetTempDataDownloaded(float _tempData)
        {
            DataTypes dataType = DataTypes.TB;

            var converted = _tempData;

            if (converted >= 1000)
            {
                converted /= 1000;
                dataType = DataTypes.PB;
            }

            if (converted >= 1000)
            {
                converted /= 1000;
                dataType = DataTypes.EB;
            }

            if (converted >= 1000)
            {
                converted /= 1000;
                dataType = DataTypes.ZB;
            }

            SetTempDataText(converted.ToString("F2"));
            dataTypeDownloadTxt.text = ((DataTypesLong)dataType).ToString();

            return converted.ToString("F2");
        }

        /// <summary>
        /// Same scaling for dataCollected; the label gets the short unit plus DOWNLOADED and the
        /// number is returned.
        /// </summary>
        public string GetDownloadedTB()
        {
            DataTypes dataType = DataTypes.TB;

            var converted = dataCollected;

            if (converted >= 1000)
            {
                converted /= 1000;
                dataType = DataTypes.PB;
            }

            if (converted >= 1000)
            {
                converted /= 1000;
                dataType = DataTypes.EB;
            }

            if (converted >= 1000)
            {
                converted /= 1000;
                dataType = DataTypes.ZB;
            }

            dataDownloadedTxt.text = dataType.ToString() + " DOWNLOADED";

            return converted.ToString("F2");
        }

        /// <summary>
        /// Same scaling for any amount; includeData appends the short unit, so 1234.5 becomes
        /// 1.23PB.
        /// </summary>
        public string ConvertTB(float tb, bool includeData = false)
        {
            DataTypes dataType = DataTypes.TB;

            var converted = tb;

            if (converted >= 1000)
            {
                converted /= 1000;
                dataType = DataTypes.PB;
            }

            if (converted >= 1000)
            {
                converted /= 1000;
                dataType = DataTypes.EB;
            }

            if (converted >= 1000)
            {
                converted /= 1000;
                dataType = DataTypes.ZB;
            }

            return converted.ToString("F2") + (includeData ? dataType.ToString() : "");
        }

        /// <summary>
        /// Money the player would hold after SellData, without changing any state.
        /// </summary>
        public float GetMoneyOnSell()
        {
            return money + grandTotalDataCollected * DataManager.main.terrabytePrice;
        }

        /// <summary>
        /// Adds earnings, records them in statistics and saves.
        /// </summary>
        public void AddMoney(float _amount)
        {
            money += _amount;
            SaveLoadManager.main.OnMoneyEarned(_amount);
            SaveLoadManager.main.gameSaveData.money = money;
            SaveLoadManager.main.Save();
        }

        /// <summary>
        /// Converts all unsold data at terrabytePrice, records the sale, then zeroes the data in
        /// memory and in the save before saving.
        /// </summary>
        public void SellData()
        {
            money += grandTotalDataCollected * DataManager.main.terrabytePrice;

            SaveLoadManager.main.OnDataSell(grandTotalDataCollected);
            SaveLoadManager.main.OnMoneyEarned(grandTotalDataCollected * DataManager.main.terrabytePrice);

            grandTotalDataCollected = 0;

            SaveLoadManager.main.gameSaveData.dataTB = 0;
            SaveLoadManager.main.gameSaveData.money = money;
            SaveLoadManager.main.Save();
        }

        /// <summary>
        /// Most data a region can yield: satellite count times satMaxData.
        /// </summary>
        public float GetRegionTotalData(int _region)
        {
            return CsvImporter.main.regions[_region].SatellitesCount() *
                   DataManager.main.regionInfos[_region].satMaxData;
        }

        /// <summary>
        /// Same scaling as ConvertTB but with no decimals.
        /// </summary>
        public string GetGrandTotalData()
        {
            DataTypes dataType = DataTypes.TB;

            var converted = grandTotalDataCollected;

            if (converted >= 1000)
            {
                converted /= 1000;
                dataType = DataTypes.PB;
            }

            if (converted >= 1000)
            {
                converted /= 1000;
                dataType = DataTypes.EB;
            }

            if (converted >= 1000)
            {
                converted /= 1000;
                dataType = DataTypes.ZB;
            }

            return converted.ToString("F0") + dataType.ToString();
        }

        public string GetMoneyString()
        {
            return "$" + money.ToString("F0");
        }

        /// <summary>
        /// Shows the analyzer and reinitialises it with the current values; LockSignalAnalyzer does
        /// the same while hiding it.
        /// </summary>
        public void RefreshSignalAnalyzer()
        {
            signalAnalyzer.SetActive(true);
            SignalAnalyzerUI.main.Init(regionInfoSelected.maxSignal, curSignal, maxTime);
        }

        public void LockSignalAnalyzer()
        {
            signalAnalyzer.SetActive(false);
            SignalAnalyzerUI.main.Init(regionInfoSelected.maxSignal, curSignal, maxTime);
        }

        /// <summary>
        /// Like EnoughToBuy but counts unsold data at terrabytePrice as spendable, e.g. money 200
        /// plus 3 TB at 100 covers a batch costing 500.
        /// </summary>
        public bool EnoughToSell()
        {
            if (curDroneLevel >= dronesToBuy.Count - 1)
                return false;

            var moneyFromData = grandTotalDataCollected * DataManager.main.terrabytePrice;
            var totalMoney = money + moneyFromData;
            var you_need = dronesToBuy[curDroneLevel] * DataManager.main.dronePrice;

            return totalMoney >= you_need;
        }

        /// <summary>
        /// True while a batch before the last level is affordable from cash alone; Buy loops on it.
        /// </summary>
        public bool EnoughToBuy()
        {
            if (curDroneLevel >= dronesToBuy.Count - 1)
                return false;

            var you_need = dronesToBuy[curDroneLevel] * DataManager.main.dronePrice;
            Debug.Log($"needed {you_need} money {money}");
            return you_need <= money;
        }
    }
}
