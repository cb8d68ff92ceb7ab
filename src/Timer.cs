/*
 * Runs the round clock as a coroutine that reads a Stopwatch, showing remaining time as m:ss text
 * and as a time bar's fill. Once time is out and the pipe board has settled, the round may pause
 * on the video popup until timerStopped is cleared, and IncraseTimer can add seconds and restart
 * the stopwatch so play resumes. At the end it shows the score popup, updates and saves level
 * stats, and sends server and analytics calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;
using System.Linq;

public class Timer : MonoBehaviour
{
    private static Timer timerInstance;
    private GlobalInstance _;

    public int duration;

    public GameObject timeBarObject;

    /// <summary>
    /// Full-bar value in milliseconds; it grows when bonus time pushes remaining time above it, so
    /// the fill stays at or below one.
    /// </summary>
    private int gameTimeMax;

    public GameObject PointsPrefab;

    /// <summary>
    /// Set when the round first runs out and the video popup is shown; the countdown waits while it
    /// stays true.
    /// </summary>
    public bool timerStopped;

    public Stopwatch stopw = new Stopwatch();

    public static Timer Instance()
    {
        if (!timerInstance)
        {
            timerInstance = FindObjectOfType(typeof(Timer)) as Timer;
            if (!timerInstance)
            {
                UnityEngine.Debug.Log("There needs to be one active Timer script on a GameObject in your scene");
            }
        }
        return timerInstance;
    }

    void Awake()
    {
        _ = GlobalInstance.Instance();
    }

    public void CountdownTimerStart()
    {
        StartCoroutine(CountdownTimer());
    }

    public IEnumerator CountdownTimer()
    {
        duration = _.settingsInstance.StartTimeSeconds * 1000;
        gameTimeMax = _.settingsInstance.StartTimeSeconds * 1000;
        double currentTime = duration;
        stopw.Start();
        Text text = GetComponent<Text>();
        text.text = secToString((int)currentTime / 1000);
        bool runOnce = true;
        while (true)
        {

            // Polls roughly every 10 ms, but the remaining time comes from the stopwatch, so slow
            // frames do not skew the clock.
            yield return new WaitForSeconds(0.01f);
            currentTime = duration - stopw.ElapsedMilliseconds;

            text.text = secToString((int)currentTime / 1000);
            timeBarObject.GetComponent<Image>().fillAmount = (float)(currentTime / gameTimeMax);
            // At zero, pipe rotation is blocked and the stopwatch stops; after half a second
            // TraziPuteve runs, and the round only ends once no tiles are vanishing or sliding and
            // UkupniPut is empty, otherwise the loop keeps polling.
            if (currentTime <= 0)
            {
                Pipe.BlockRotate = true;
                stopw.Stop();
                yield return new WaitForSeconds(0.5f);
                _.pipeManagerInstance.TraziPuteve();
                if (_.pipeManagerInstance.vanishingTiles == 0 && _.pipeManagerInstance.slidingTiles == 0 && _.pipeManagerInstance.UkupniPut.Count == 0)
                {
                    // Only on the first settled time-out: with a video popup present the loop
                    // waits on it, and without one the round ends at once.
                    if (runOnce)
                    {
                        timerStopped = true;
                        runOnce = false;
                        if (_.VideoAddScriptInstance != null)
                        {
                            _.VideoAddScriptInstance.Activate();
                        }
                        else
                        {
                            break;
                        }
                    }

                    while (timerStopped)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }

                    // Recomputed after the popup closes: if bonus time was added, remaining time
                    // is positive and the loop continues; if the popup was declined, time is still
                    // out and the round ends.
                    currentTime = duration - stopw.ElapsedMilliseconds;
                    if (currentTime <= 0)
                    {
                        break;
                    }
                }
            }
        }
        text.text = secToString(0);
        stopw.Stop();
        _.pipeManagerInstance.isGameStarted = false;
        _.scorePopupInstance.Activate();
        if (!_.settingsInstance.isSkillzVersion)
        {
            // Bands are checked from the highest down, so exactly one branch runs; for example, a
            // score above ScoreTo6Lvl bumps the Value of the Lvl entry keyed 6, and a score at or
            // below ScoreTo2Lvl bumps key 1.
            if (_.pointsInstance.Point > _.settingsInstance.ScoreTo6Lvl)
            {
                Dict lvl6val = _.playerPrefInstance.SpojeniPuteviStats.Lvl.FirstOrDefault(a => a.Key == 6);
                lvl6val.Value = lvl6val.Value + 1;
            }
            else if (_.pointsInstance.Point > _.settingsInstance.ScoreTo5Lvl)
            {
                Dict lvl5val = _.playerPrefInstance.SpojeniPuteviStats.Lvl.FirstOrDefault(a => a.Key == 5);
                lvl5val.Value = lvl5val.Value + 1;
            }
            else if (_.pointsInstance.Point > _.settingsInstance.ScoreTo4Lvl)
            {
                Dict lvl4val = _.playerPrefInstance.SpojeniPuteviStats.Lvl.FirstOrDefault(a => a.Key == 4);
                lvl4val.Value = lvl4val.Value + 1;
            }
            else if (_.pointsInstance.Point > _.settingsInstance.ScoreTo3Lvl)
            {
                Dict lvl3val = _.playerPrefInstance.SpojeniPuteviStats.Lvl.FirstOrDefault(a => a.Key == 3);
                lvl3val.Value = lvl3val.Value + 1;
            }
            else if (_.pointsInstance.Point > _.settingsInstance.ScoreTo2Lvl)
            {
                Dict lvl2val = _.playerPrefInstance.SpojeniPuteviStats.Lvl.FirstOrDefault(a => a.Key == 2);
                lvl2val.Value = lvl2val.Value + 1;
            }
            else if (_.pointsInstance.Point <= _.settingsInstance.ScoreTo2Lvl)
            {
                Dict lvl1val = _.playerPrefInstance.SpojeniPuteviStats.Lvl.FirstOrDefault(a => a.Key == 1);
                lvl1val.Value = lvl1val.Value + 1;
            }

            _.playerPrefInstance.SpojeniPuteviStats.numberofplayedgames += 1;
            _.playerPrefInstance.SpojeniPuteviStats.isUploaded = false;
            _.playerPrefInstance.SaveData(PlayerPrefsType.SpojeniPuteviStats);
        }


        yield return null;
        _.playerPrefInstance.isTutorial.sbool = false;
        _.playerPrefInstance.SaveData(PlayerPrefsType.Tutorial2);
        if (!string.IsNullOrEmpty(_.playerPrefInstance.Username))
        {
            // Stats are uploaded only for players with a stored username, while the high score
            // request goes out either way.
            _.serverInstance.SendToServer(ServerFunctions.UpdateSpojeniPuteviStats2, JsonUtility.ToJson(_.playerPrefInstance.SpojeniPuteviStats), null, null);
        }

        _.serverInstance.SendToServer(ServerFunctions.GetHighScore, null, null, null);
        if (_.mainMenuPanelInstance.FairButtonPlay != null && _.mainMenuPanelInstance.FairButtonPlay.IsActive())
        {
            _.serverInstance.SendToServer(ServerFunctions.GetTournamentHighScore, null, null, null);
        }

        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "game", _.pointsInstance.Point);
    }

    public void IncraseTimer(int time)
    {
        StartCoroutine(incraseTimer(time));
    }

    private IEnumerator incraseTimer(int time)
    {
        Pipe.BlockRotate = false;
        duration += time * 1000;
        // Example: duration 60000, elapsed 65000, bonus 20 gives duration 80000 and 15000 ms
        // remaining; gameTimeMax changes only if that remainder is larger than it.
        if (duration - stopw.ElapsedMilliseconds > gameTimeMax)
        {
            gameTimeMax = duration - (int)stopw.ElapsedMilliseconds;
        }

        // Resumes the stopwatch stopped at time-out; Start does not reset ElapsedMilliseconds, so
        // added time is measured against the same elapsed total.
        if (!stopw.IsRunning)
        {
            stopw.Start();
        }

        yield return new WaitForSeconds(0f);

        GameObject floatingTextObject = Instantiate(PointsPrefab);
        float barFillAmountCurrentPosition = timeBarObject.GetComponent<Image>().fillAmount;

        floatingTextObject.transform.SetParent(timeBarObject.transform, false);
        floatingTextObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 55);
        Vector2 floatingTextObjectAnchored = floatingTextObject.GetComponent<RectTransform>().anchoredPosition;
        // Places the label at the bar's current fill edge, measured from the bar's centre; for
        // example, a 400-wide bar at 0.25 fill gives -200 + 100 = -100.
        float tempPositionX = -timeBarObject.GetComponent<RectTransform>().rect.width * 0.5f + timeBarObject.GetComponent<RectTransform>().rect.width * barFillAmountCurrentPosition;

        int randomPositionX = UnityEngine.Random.Range(-5, 5);
        float randomRotationZ = UnityEngine.Random.Range(-12f, 12f);

        Vector2 newFloatingTextPosition = new Vector2(tempPositionX + randomPositionX, floatingTextObjectAnchored.y);

        floatingTextObject.GetComponent<RectTransform>().anchoredPosition = newFloatingTextPosition;
        floatingTextObject.transform.rotation = Quaternion.Euler(0, 0, randomRotationZ);

        floatingTextObject.GetComponentInChildren<Text>().text = "+" + time.ToString();
        floatingTextObject.GetComponentInChildren<Text>().color = new Color(0.43529422f, 0.866666675f, 0.0196078438f);
    }

    /// <summary>
    /// Formats whole seconds as m:ss and clamps negatives to 0; for example, 75 gives 1:15 and 5
    /// gives 0:05, while 3725 gives 2:05 because only TimeSpan's minutes part is shown.
    /// </summary>
    string secToString(int sec)
    {
        if (sec < 0) sec = 0;
        TimeSpan t = new TimeSpan(0, 0, sec);
        if (t.Seconds < 10)
        {
            return t.Minutes + ":0" + t.Seconds;
        }
        else
        {
            return t.Minutes + ":" + t.Seconds;
        }
    }
}
