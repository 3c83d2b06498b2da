/*
 * Runs a rhythm minigame: while play is on, Update schedules a beat every 60/bpm seconds from
 * timeStarted and, shortly after each beat, judges whether the player's latest click landed within
 * answerGracePeriod of it. Good judgements build a streak with rising feedback sounds; reaching
 * amountOfAnswersNeeded in a row triggers a timed boost that skips satellites and pauses click
 * recording. Time-scale changes requested through ScaleTime are held until the next beat, and the
 * instance is exposed through the static main.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using BackOfSpace;

public class RythmicFeelManager : MonoBehaviour
{
    public float playerBPM;
    public float bpm;
    public bool playtestAudio;
    public bool isRFActive;
    public AudioClip testAudio;
    public bool forcePlay;
    [Header("Answers")]
    public List<bool> actualClicksOnBeat = new List<bool>();
    public List<bool> clickAnswers = new List<bool>();


    public List<bool> clicksOnBeat = new List<bool>();
    public List<float> clickTimes = new List<float>();
    [Header("Audios")]
    public AudioClip correctAnswer;   
    public AudioClip correctAnswer14;
    public AudioClip correctAnswer15;
    public AudioClip incorrectAnswer;
    public GameObject objectToActivate;
    

    public int correctAnswersInARow;
    public bool play;
    float lastTimePlayed;
    AudioSource audioSource;

    public float answerGracePeriod; 
    public float timeStarted;
    public float playerTestTimeStarted;

    public AudioSource musicSource;

    public static RythmicFeelManager main;
    public GameObject mainFSM;

    private void Awake()
    {
        main = this;

        audioSource = GetComponent<AudioSource>();
        // Starts from the current time scale, overriding the field's initial 0.2.
        wantedScaleTime = Time.timeScale;
    }
    public List<float> beatTimes = new List<float>();
    public List<float> beatTimesTest = new List<float>();
    public int amountOfAnswersNeeded = 4;
    public float rfLevel = 3;
    public List<int> levelValues = new List<int>();

    /// <summary>
    /// Resets judgement state on enable; actualClicksOnBeat is left as is.
    /// </summary>
    private void OnEnable()
    {
        beatTimes.Clear();
        clicksOnBeat.Clear();
        clickAnswers.Clear();
        correctAnswersInARow = 0;
        timeStarted = Time.time;
    }

    float wantedScaleTime = .2f;
    
    bool scaleTimeBuffer = false;

    /// <summary>
    /// The change is only stored here; ApplyScaleTimeBuffer applies it to Time.timeScale and both
    /// audio pitches when the next beat fires, so the change lands on a beat.
    /// </summary>
    public void ScaleTime(float _scaleTime)
    {
        Debug.Log($"{Time.realtimeSinceStartup}");
        wantedScaleTime = _scaleTime;

        scaleTimeBuffer = true;

    }
    public void ApplyScaleTimeBuffer()
    {
        Debug.Log($"{Time.realtimeSinceStartup}");
        Time.timeScale = wantedScaleTime;
        musicSource.pitch = wantedScaleTime;
        regionAudioSource.pitch = wantedScaleTime;
        scaleTimeBuffer = false;
    }

    private void Update()
    {
        // Nothing runs unless the saved setting is on or forcePlay overrides it.
        if (SaveLoadManager.main.gameSaveData.rythmicFeelOn == false && forcePlay == false) return;

        if (play == true)
        {
            //PLAY BEAT

            if (timeStarted + (60f / bpm) * (beatTimes.Count) <= Time.time - Time.deltaTime*.25f)
            {
                PlayBpmSound();
                lastTimePlayed = Time.time;
                beatTimes.Add(lastTimePlayed);

                if (scaleTimeBuffer == true)
                {
                    ApplyScaleTimeBuffer();
                }
            }

            // The k-th judgement comes answerGracePeriod/2 after beat k, giving late clicks time
            // to arrive; e.g. grace 0.2 judges 0.1 s after the beat, and a click 0.05 s after it
            // (difference 0.05 ≤ 0.2) is good. With no click yet the comparison is against time 0.
            if (timeStarted + (60f / bpm) * (clicksOnBeat.Count) <= Time.time - answerGracePeriod / 2f)
            {

                bool isGoodAnswer=Mathf.Abs(lastTimePlayed - (clickTimes.Count == 0 ? 0 : clickTimes[clickTimes.Count - 1])) <= answerGracePeriod;
                
                clicksOnBeat.Add(isGoodAnswer);
                actualClicksOnBeat.Add(isGoodAnswer);
                if (isGoodAnswer)
                {
                    SaveLoadManager.main.statistics.correctRF+=1;
                    PlayCorrectAnswer();
                }                  
                else
                {
                    PlayIncorrectAnswer();
                }
                SaveLoadManager.main.statistics.totalRF+=1;
            }
            // Clicks are not recorded while the boost is active.
            if(isRFActive==false)
                RecordClick();
        }
    }

  
    /// <summary>
    /// Scans only the last amountOfAnswersNeeded judgements and returns the run of trues at the
    /// end, since a false resets the count: with 4 needed and [T,F,T,T,T] the window is [F,T,T,T],
    /// giving 3.
    /// </summary>
    public int GetAmountOfLastRightAnswers()
    {
        int _amount = 0;

        for(int i = clicksOnBeat.Count- (clicksOnBeat.Count>= amountOfAnswersNeeded? amountOfAnswersNeeded: clicksOnBeat.Count); i < clicksOnBeat.Count; i++)
        {
            if (clicksOnBeat[i] == true) _amount++;
            else _amount = 0;
        }
        return _amount;
    }
    public void SetSpaceMode(bool _on)
    {
        spaceModeOn = _on;
        SaveLoadManager.main.gameSaveData.spaceModeOn = _on;
        SaveLoadManager.main.Save();
    }
    public bool GetSpaceMode()
    {
        return spaceModeOn;
    }
    public void RecordClick()
    {
        if (spaceModeOn ? (Input.GetKeyDown(KeyCode.Space)) : (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.LeftArrow)))
        {
            if (play == true && playerTestTimeStarted == 0)
            {
                playerTestTimeStarted = Time.time;
            }

            beatTimesTest.Add(Time.time - playerTestTimeStarted);

            // Average tapped tempo since the first click: 5 clicks over 2 s gives (5-1)/2·60 =
            // 120.
            playerBPM = (beatTimesTest.Count - 1) / (Time.time - playerTestTimeStarted) * 60;

            clickTimes.Add(Time.time);

        }
    }
    [Header("Level")]
    public int level;
    public GameObject skillsGO;
    public GameObject tvGO;

    public GameObject rfFSM;

    public Animator bytesAnim, timerAnim, satAnim;
    public AudioSource regionAudioSource;
    public void StartPlay(float _bpm)
    {
        bpm = _bpm;
        beatTimes.Clear();
        clicksOnBeat.Clear();
        actualClicksOnBeat.Clear();
        clickAnswers.Clear();
        beatTimesTest.Clear();
        correctAnswersInARow = 0;
        play = true;
        timeStarted = Time.time;
        playerTestTimeStarted = 0;
        isRFActive = false;
    }

    public void Stop()
    {
        play = false;
        isRFActive = false;
        correctAnswersInARow = 0;
        beatTimes.Clear();
        clicksOnBeat.Clear();
        actualClicksOnBeat.Clear();
    }

    public void PlayCorrectAnswer()
    {
        GameManager.main.camAnimator.Play("Cam_RF", 1);
        bytesAnim.Play(seqAnim ? "Bytes_Bump" : "Bytes_Bump2");
        timerAnim.Play(seqAnim ? "Timer_Bump" : "Timer_Bump2");
        satAnim.Play(seqAnim ? "Sat_Bump" : "Sat_Bump2");
        seqAnim = !seqAnim;

        PlayMakerUtils.SendEventToGameObjectFsmByName(null, rfFSM, "RF", "RF", null);
        correctAnswersInARow = GetAmountOfLastRightAnswers();
        // Pitch rises with the streak: with 4 needed, streaks 1 and 2 play at 1.0 and 1.1; streak
        // 3 plays the second clip, and streak 4 plays the third and starts the boost.
        if (GetAmountOfLastRightAnswers() < amountOfAnswersNeeded - 1)
        {
            audioSource.pitch = .9f + correctAnswersInARow * (.2f / (amountOfAnswersNeeded - 2));
            audioSource.PlayOneShot(correctAnswer);
        }

        if (GetAmountOfLastRightAnswers() == amountOfAnswersNeeded - 1)
        {
            audioSource.pitch = 1;
            audioSource.PlayOneShot(correctAnswer14);
        }
        if (GetAmountOfLastRightAnswers() == amountOfAnswersNeeded)
        {
            audioSource.pitch = 1;
            if(correctAnswer15!=null)
                audioSource.PlayOneShot(correctAnswer15);
            ActivateRF();
            correctAnswersInARow = 0;
        }
    }

    public void ActivateRF()
    {
        Debug.Log("ActivateRF");
        skillsGO.SetActive(true);
        tvGO.SetActive(false);
        // Overwriting the latest judgement with false restarts the streak, so the next good beats
        // must build it again from zero.
        clicksOnBeat[clicksOnBeat.Count - 1] = false;
        PlayMakerUtils.SendEventToGameObjectFsmByName(null, mainFSM, "EFFECTS", "RF", null);
        PlayMakerUtils.SendEventToGameObjectFsmByName(null, mainFSM, "Gameplay", "RF", null);
        StartCoroutine(IActivateRF());
        GameManager.main.SkipSatellites(GetRFSkipAmount());
    }

    /// <summary>
    /// Level 0 or a level with no entry in levelValues falls back to 10; the same table gives both
    /// the boost's seconds and the satellite skip count.
    /// </summary>
    public float GetRFSkipTime()
    {
        if (level == 0 || levelValues.Count <= level ) return 10;
        return levelValues[level];
    }
    public int GetRFSkipAmount()
    {
        if (level == 0 || levelValues.Count <= level) return 10;
        return levelValues[level];
    }

    public IEnumerator IActivateRF()
    {
        isRFActive = true;
        yield return new WaitForSeconds(GetRFSkipTime());
        isRFActive = false;
    }

    public void PlayIncorrectAnswer()
    {
        audioSource.PlayOneShot(incorrectAnswer);
    }

    public void PlayBpmSound()
    {
        if (playtestAudio)
        {
            audioSource.PlayOneShot(testAudio);
        }
    }


    /// <summary>
    /// Reads the saved level, raises it by one up to a cap of 3 and saves it back; the in-memory
    /// level is updated too.
    /// </summary>
    public void LevelUp()
    {
        level = SaveLoadManager.main.gameSaveData.rfLevel;
        if(level<3)level++;
        SaveLoadManager.main.gameSaveData.rfLevel = level;
        SaveLoadManager.main.Save();
    }

    public bool spaceModeOn;

    private bool seqAnim;
}
