/*
 * Plays the date picker's global time forward or backward by scheduling PlayFwdWait or PlayRevWait
 * with InvokeRepeating. Each tick steps the time, refreshes the home-time label and starts the
 * game controller's ResetRound coroutine. The speed slider sets the repeat interval and the step
 * slider sets how many picker steps a tick takes. isPlayForward and isPlayReverse record which
 * mode, if any, is running, so a speed change can restart it. The class can also reset the picker
 * to the current UTC time and ask the time-zone API for the offset at the player's position.
 */
using System;
using GoogleTimeZone;
using UnityEngine;
using UnityEngine.UI;

public class TimeTravelMode : MonoBehaviour
{
    public GameController.GameController gameController;
    public DataController.DataController dataController;
    public UIController uIController;
    public GoogleTimeZoneApi GoogleTimeZoneApi;

    public DatePickerControl datePickerControl;

    public Slider speedControllerSlider;
    public Slider timeTravelStepSlider;



    public bool isPlayForward;
    public bool isPlayReverse;

    public Image playFwdButtonImage;
    public Image playRevButtonImage;

    /// <summary>
    /// Repeat interval in seconds for the play callbacks. SpeedSliderChange sets it, and it is read
    /// only when play is started or restarted.
    /// </summary>
    public float waitForSecondsFloat;
    /// <summary>
    /// Steps taken per tick, used only while gameController.isGoodReturn is true.
    /// </summary>
    public int timeTravelStep;

    // Start is called before the first frame update
    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        uIController = FindObjectOfType<UIController>();
        GoogleTimeZoneApi = FindObjectOfType<GoogleTimeZoneApi>();
    }

    #region CONTROL BUTTONS SET TIME AND TIME CONTROLS

    public void ResetTimeToUtcNow()
    {
        // Sets both the global and current picker dates. The label shows that time shifted by
        // gameController.utcOffset seconds, in the general short date-time format.
        datePickerControl.DateGlobal = System.DateTime.UtcNow;
        datePickerControl.current = datePickerControl.DateGlobal;
        datePickerControl.homeDateText.text = datePickerControl.DateGlobal.AddSeconds(gameController.utcOffset).ToString("g");
    }

    public int GetHomeTimeOffset()
    {
        DateTime timeToGet;
        if (datePickerControl.isActiveAndEnabled)
        {
            timeToGet = datePickerControl.DateGlobal;
        }
        else
        {
            timeToGet = System.DateTime.UtcNow;
        }

        // Uses the picker time while the picker is active and the current UTC time otherwise, so
        // the offset matches the date being viewed.
        GoogleTimeZoneReturn timeZoneReturn = GoogleTimeZoneApi.GetTimeAtLocation(dataController.playerSettings.playerLat.ToString(), dataController.playerSettings.playerLon.ToString(), timeToGet);



        // Every failure path returns 0 and shows an error in the debug text, so a 0 result alone
        // does not distinguish a failed lookup from a zero offset.
        if (timeZoneReturn != null)
        {
            try
            {
                if (timeZoneReturn.RawOffset != null)
                {
                    return (int)timeZoneReturn.RawOffset;
                }
                else
                {
                    gameController.debugText.text = "[ GoogleTimeZoneApi Error | "+ timeZoneReturn.Status +" ]";
                    Debug.LogError(timeZoneReturn.Status);
                    return 0;
                }
            }
            catch (Exception e)
            {

                gameController.debugText.text = "Get Time Offset Error: " + e.Message;
                return 0;
            }
        }
        else
        {
            gameController.debugText.text = "[ GoogleTimeZoneApi Error | NULL RETURN ]";
            return 0;
        }


    }

    public void SpeedSliderChange()
    {
        //Lower wait time == faster


        waitForSecondsFloat = Mathf.Clamp(speedControllerSlider.maxValue - speedControllerSlider.value, speedControllerSlider.minValue, speedControllerSlider.maxValue);

        // InvokeRepeating fixes its interval when it is scheduled, so a running mode is cancelled
        // and restarted to use the new wait.
        if (IsInvoking("PlayRevWait") || IsInvoking("PlayFwdWait"))
        {
            CancelInvoke();
        }

        if (isPlayForward)
        {
            StartPlayForward();
        }

        if (isPlayReverse)
        {
            StartPlayReverse();
        }
    }

    public void TimeTravelStepChange()
    {
        // The cast truncates a fractional slider value.
        timeTravelStep = (int)timeTravelStepSlider.value;
    }

    /// PLAY FORWARD
    /// 
    public void PlayFwdWait()
    {
        // InvokeRepeating calls this method by name, so renaming it breaks playback. Each tick
        // steps the time, then starts a ResetRound coroutine on this component.
        StepTime("fwd");

        datePickerControl.homeDateText.text = datePickerControl.DateGlobal.AddSeconds(gameController.utcOffset).ToString("g");
        StartCoroutine(gameController.ResetRound());
    }

    public void PlayRevWait()
    {
        StepTime("rev");

        datePickerControl.homeDateText.text = datePickerControl.DateGlobal.AddSeconds(gameController.utcOffset).ToString("g");
        StartCoroutine(gameController.ResetRound());
    }

    private void StepTime(string direction)
    {
        // After a good return a tick takes timeTravelStep steps, otherwise one; with a step value
        // of 10 that is up to 10 picker calls. Forward steps happen only while the picker time is
        // not later than the current UTC time, so forward play stops advancing once it catches up,
        // while reverse steps have no such limit.
        if (gameController.isGoodReturn)
        {
            for (int i = 0; i < timeTravelStep; i++)
            {
                if (direction.Equals("fwd"))
                {
                    if (datePickerControl.DateGlobal <= System.DateTime.UtcNow)
                    {
                        datePickerControl.secondMax();
                    }
                }

                if (direction.Equals("rev"))
                {
                    datePickerControl.secondMin();
                }
            }
        }
        else
        {
            if (direction.Equals("fwd"))
            {
                if (datePickerControl.DateGlobal <= System.DateTime.UtcNow)
                {
                    datePickerControl.secondMax();
                }
            }

            if (direction.Equals("rev"))
            {
                datePickerControl.secondMin();
            }
        }
    }

    public void StartPlayForward()
    {
        if (IsInvoking("PlayRevWait"))
        {
            CancelInvoke("PlayRevWait");
        }
        if (IsInvoking("PlayFwdWait"))
        {
            CancelInvoke("PlayFwdWait");
        }

        // The first tick comes after 0.1 s and then repeats every waitForSecondsFloat seconds.
        // Both callbacks are cancelled first, so only one mode runs.
        InvokeRepeating("PlayFwdWait", 0.1f, waitForSecondsFloat);

        playFwdButtonImage.color = Color.green;
        playRevButtonImage.color = Color.white;

        isPlayForward = true;
        isPlayReverse = false;
    }

    /// PLAY REVERSE
    /// 

    public void StartPlayReverse()
    {
        if (IsInvoking("PlayRevWait"))
        {
            CancelInvoke("PlayRevWait");
        }
        if (IsInvoking("PlayFwdWait"))
        {
            CancelInvoke("PlayFwdWait");
        }

        // Same scheduling as StartPlayForward, but with the reverse callback.
        InvokeRepeating("PlayRevWait", 0.1f, waitForSecondsFloat);

        playRevButtonImage.color = Color.green;
        playFwdButtonImage.color = Color.white;

        isPlayForward = false;
        isPlayReverse = true;
    }

    public void StopPlay()
    {
        if (IsInvoking("PlayRevWait") || IsInvoking("PlayFwdWait"))
        {
            CancelInvoke();
        }

        playRevButtonImage.color = Color.white;
        playFwdButtonImage.color = Color.white;

        isPlayForward = false;
        isPlayReverse = false;

        // Ends the ResetRound coroutines that PlayFwdWait and PlayRevWait started on this
        // component.
        StopAllCoroutines();

        gameController.StopCoroutine(gameController.ResetRound());
    }



    #endregion




}
