/*
 * Caps the frame rate at 30 and keeps the screen awake while there was input within the last 90
 * seconds. It also turns FXAA on or off based on a stored average FPS. On the first run nothing is
 * stored yet, so it raises the cap to 50, measures FPS in three 2-second windows and stores the
 * average. It then restores the cap and makes the FXAA decision.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SetPerformance : MonoBehaviour
{
    [SerializeField] private FXAA _fXaa = default;
    private const float MIN_FPS_FOR_FXAA = 30f;
    /// <summary>
    /// Compared with the time since the last key or button press.
    /// </summary>
    private const float KEEP_SCREEN_AWAKE_SECONDS = 90f;
    private const int MAX_FRAMERATE = 30;

    private float _lastInputDetectedAt;

    private bool fPSmeasuringEnabled;
    float dt; // Delta time
    float updateFPSRateSeconds = 5f; // How often to update the FPS
    float CurrentFPS;
    int frameCount; //Used to calculate FPS
    float fPSsum;
    int fPSSampleCount;
    /// <summary>
    /// Every toggle resets the per-window counters, but MaxFPS, fPSsum and fPSSampleCount are not
    /// reset, so they build up across windows.
    /// </summary>
    private bool FPSmeasuringEnabled { set { ResetFPSCounter(); fPSmeasuringEnabled = value; } get { return fPSmeasuringEnabled; } }
    public float MaxFPS { get; private set; }
    public float AvgFPS { get; private set; }

    void Awake()
    {

        Application.targetFrameRate = MAX_FRAMERATE;

        Screen.sleepTimeout = -1;
        StartCoroutine(HandleKeepSceenAwake());

        SetFXAAMode();
    }

    void Update()
    {
        if (Input.anyKeyDown)
        {
            _lastInputDetectedAt = Time.realtimeSinceStartup;
        }

        if (FPSmeasuringEnabled)
        {

            CalculateFPS();

        }
    }

    void CalculateFPS()
    {
        frameCount++;
        dt += Time.unscaledDeltaTime;
        // The threshold is 1 / 5 = 0.2 seconds of accumulated frame time. For example, 6 frames in
        // 0.21 s gives about 28.6 FPS.
        if (dt > 1.0 / updateFPSRateSeconds)
        {
            CurrentFPS = frameCount / dt;
            fPSSampleCount++;
            fPSsum += CurrentFPS;
            if (CurrentFPS > MaxFPS)
            {
                MaxFPS = CurrentFPS;
            }
            Debug.Log("Current FPS: " + CurrentFPS);
            frameCount = 0;
            // The interval is subtracted rather than zeroing dt, so leftover time carries into the
            // next sample.
            dt -= 1f / updateFPSRateSeconds;
        }

    }
    public void ResetFPSCounter()
    {
        dt = 0;
       CurrentFPS = 30;
        frameCount = 0;
    }
    IEnumerator DetermineMaxFPS()
    {


        yield return new WaitForSeconds(0.3f);
        // Three windows of 2 seconds each with 4-second gaps, with the first starting after 0.3
        // seconds.
        for (int i = 0; i < 3; ++i)
        {
            FPSmeasuringEnabled = true;
            yield return new WaitForSeconds(2f);
            FPSmeasuringEnabled = false;
            yield return new WaitForSeconds(4f);
        }

        Debug.Log("MaxFPS: = " + MaxFPS);

        Debug.Log("avgFPS: = " + (fPSsum / fPSSampleCount));
        PlayerPrefs.SetFloat("avgFPS", fPSsum / fPSSampleCount);

        Application.targetFrameRate = MAX_FRAMERATE;

        SetFXAAMode();

    }

    void SetFXAAMode()
    {
        if (!PlayerPrefs.HasKey("avgFPS"))
        {
            // The cap is raised during the measurement so the result can exceed 30; it is restored
            // once DetermineMaxFPS finishes.
            Application.targetFrameRate = 50;
            StartCoroutine(DetermineMaxFPS());            
        }
        else
        {
            // Needs an SDK above 23 and an average above 30, so an average of 29.5 leaves FXAA
            // off.
            _fXaa.enabled = (DrarodexDevice.DeviceSDK > 23) && PlayerPrefs.GetFloat("avgFPS") > MIN_FPS_FOR_FXAA;
            // On a first launch the measurement ends in the same session, so the second
            // SetFXAAMode call logs the result.
            if (AppSettings.SessionNumber == 1)
            {
                Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.AntiAlias, "Enabled", _fXaa.enabled ? "Yes" : "No", -9999);
            }
        }


    }

    IEnumerator HandleKeepSceenAwake()
    {
        while (true)
        {
            // Checked every 10 seconds, so the screen may go to sleep up to 10 seconds after the
            // 90-second limit.
            yield return new WaitForSeconds(10);
            if ((Time.realtimeSinceStartup - _lastInputDetectedAt) < KEEP_SCREEN_AWAKE_SECONDS)
            {
                Screen.sleepTimeout = -1;
            }
            else
            {
                // Unity's -1 means never sleep and -2 means use the system setting. The value is
                // switched only from -1, so any other timeout is left alone.
                if (Screen.sleepTimeout == -1)
                {
                    Screen.sleepTimeout = -2;
                }
            }
        }
    }
}
