/*
 * Collects gameplay and app analytics and fans each event out to Unity Analytics, Firebase
 * Analytics and the Facebook SDK. A scene instance drives setup: Awake starts the Firebase
 * dependency check and a polling coroutine that raises OnFirebaseInitialized once it succeeds,
 * Start begins Facebook initialization, and a second coroutine waits until both SDKs report
 * finished before reading the analytics mode from remote settings, sending first-session details
 * and draining queued events. Public static entry points check the compile-time switch and that
 * mode, then call one sender per service. Each sender returns early unless its service is named in
 * the remote services string and, for Firebase and Facebook, the SDK is ready. Static fields hold
 * the current coloring session, the init flags, the mode and the event backlog, while PlayerPrefs
 * keeps connectivity totals, retention data and one-time flags across launches.
 */
using MazeGame.Util.Device;
using System;
using System.Collections;
using System.Collections.Generic;
using MazeGame;
using Facebook.Unity;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

namespace Util.Logging {
    /// <summary>
    /// Must sit on a GameObject so its Awake, Start and pause callbacks run and its coroutines have
    /// a host; the logging methods are static and callable from anywhere, but sending depends on
    /// state this instance sets up.
    /// </summary>
    public class AnalyticsHandler : MonoBehaviour {
        public const bool ANALYTICS_TURNED_ON = true;
        private const bool DEBUGLOG_FULL_ANALYTICS = false;
        /// <summary>
        /// Every public logging method checks this first, so setting the constant to false silences
        /// all three services.
        /// </summary>
        public static bool IsAnalyticsTurnedOn => ANALYTICS_TURNED_ON;
        public static bool LogSelectedWorldScenario { get; set; }
        public static bool LogTutorialScenario { get; set; }
        /// <summary>
        /// Handle to the running TrackInternetEnabled coroutine, kept so it can be stopped on pause
        /// and before a new tracker starts; two trackers at once would each add 5 s per tick.
        /// </summary>
        private Coroutine internetDisabled;
        /// <summary>
        /// Loop condition for TrackInternetEnabled; it is only ever set to true, so the loop ends
        /// only through StopCoroutine.
        /// </summary>
        private bool KeepTrackingInternetDisabled;
        /// <summary>
        /// Set only in InitFBCallback once the SDK reports initialized; together with
        /// FirebaseInitFinished it decides whether default events are sent or queued.
        /// </summary>
        private static bool FacebookInitialized;
        /// <summary>
        /// Set when the Firebase dependency check completes, whatever its result, so a device
        /// without Firebase still lets AllSDKsFinishedInitialization become true.
        /// </summary>
        private static bool FirebaseInitFinished;
        private static bool AllSDKsFinishedInitialization => FacebookInitialized && FirebaseInitFinished;
        /// <summary>
        /// True only when the dependency check returned Available; the Firebase senders and the
        /// Firebase-ready coroutine test this rather than FirebaseInitFinished.
        /// </summary>
        public static bool IsFirebaseInitialized { get; set; }
        /// <summary>
        /// Starts as Off, the enum's first value, until SetAnalyticsMode runs after both SDKs
        /// finish; calls gated on the mode return early before then.
        /// </summary>
        private static AnalyticMode analyticMode;

        public delegate void FirebaseInitialized();
        /// <summary>
        /// Raised from ProcessAfterFirebaseInitialisation on the main thread; the two handlers
        /// added in Awake remove themselves once they have done their work.
        /// </summary>
        public static event FirebaseInitialized OnFirebaseInitialized;

        /// <summary>
        /// Per-page session state: tool flags set while painting, StartTime used to compute seconds
        /// spent at finish, and AlreadyFinishedBefore so the same page is not counted twice.
        /// </summary>
        public class UserColoringInformation {
            public bool UsedLineTool;
            public bool UsedTextTool;
            public bool UsedStampTool;
            public bool UsedZoom;
            public bool NewPainting;
            public bool AlreadyFinishedBefore;
            public string ColoringType;
            public string ColoringName;
            public float StartTime;
            public UserColoringInformation(string coloringName, string coloringType, float startTime = 0f) {
                ColoringName = coloringName;
                ColoringType = coloringType;
                StartTime = startTime;
            }
        }

        /// <summary>
        /// Arguments of a LogDefaultActivityEvent call, held until both SDKs finish and then
        /// replayed in order.
        /// </summary>
        private class LogEventData {
            public LogType Activity;
            public string Parameter;
            public string ParamStringValue;
            /// <summary>
            /// -9999 is the sentinel for no integer value; every sender compares against it to
            /// decide whether to attach the number.
            /// </summary>
            public int ParamIntValue = -9999;
            public LogEventData(LogType logType, string parameter = null, string paramStringValue = null, int paramIntValue = -9999) {
                Activity = logType;
                Parameter = parameter;
                ParamStringValue = paramStringValue;
                ParamIntValue = paramIntValue;
            }
        }

        /// <summary>
        /// Off sends nothing; Min lets coloring-page start and finish and the app-version event
        /// through; Max also allows default activity, double activity and screen events.
        /// </summary>
        public enum AnalyticMode {
            Off,
            Min,
            Max
        }

        /// <summary>
        /// Names are lowercased and searched for as substrings of the remote analytics_services
        /// string by IsAnalyticsServiceEnabled.
        /// </summary>
        public enum AnalyticsService {
            Firebase,
            Facebook,
            Unity
        }

        /// <summary>
        /// The value's name, via ToString, becomes the event name in the default and double
        /// activity senders.
        /// </summary>
        public enum LogType {
            AppStart,
            ShareThisApp,
            RateThisApp,
            SetDontAsk,
            OpenStoreSpecificApp,
            OpenPopup,
            ShareColoringPageCanvas,
            ShareColoringPageGallery,
            PremiumFunction,
            BuyNoads,
            BuySubscripion,
            IAPBoughtFrom,
            PuzzleButton,
            PuzzleAppInstalled,
            PuzzleAppReturnFromStore,
            ComplexColorPicker,
            AdRewardedShown,
            InterstitialShown,
            InternetDisabled,
            StampAction,
            StampAdded,
            TextAction,
            TextInput,
            TextFont,
            IndexButtons,
            SmallScreen,
            MandalaCreatorAction,
            MandalaCreationButton,
            AntiAlias,
            NotificationsCancelled,
            NotificationsClicked,
            NotificationsSet
        }

        /// <summary>
        /// Stops FB.Init being called again before the previous call has called back; cleared on
        /// success or when the SDK was already initialized.
        /// </summary>
        private static bool FacebookInitStarted;
        /// <summary>
        /// FIFO backlog, recreated in Awake, filled by LogDefaultActivityEvent while the SDKs are
        /// still initializing and emptied by ProcessLogDefaultEventsBacklog.
        /// </summary>
        private static List<LogEventData> _logEventData;
        /// <summary>
        /// Shared by the tool setters and FinishedPaintingColoringPage; ResetUserColoringActions
        /// replaces it with a fresh instance rather than editing it.
        /// </summary>
        public static UserColoringInformation CurrentUserColoringInformation;

        /// <summary>
        /// Order matters: the list must exist before anything can be queued, and both handlers are
        /// attached before the polling coroutine starts so they are in place when the event is
        /// raised.
        /// </summary>
        private void Awake() {
            _logEventData = new List<LogEventData>();
            ResetUserColoringActions();

            OnFirebaseInitialized += FirebaseLogEventForRetention;
            // The user-property handler is attached only until the PlayerPrefs flag records that
            // the one-time properties were sent.
            if (!PlayerPrefs.HasKey("InitialFirebasePropertiesSet")) OnFirebaseInitialized += FirebaseSetUserInformation;
            InitializeFirebase();
            StartCoroutine(ProcessAfterFirebaseInitialisation());

            // Connectivity tracking begins when the splash screen hides rather than here.
            SplashLoader.OnSplashLoaderHide += CheckIfInternetDisabled;

            StartCoroutine(WaitUntilAppLaunchedSomeTimeBeforeSendingSpecificEvents());
        }

        private void Start() {
            InitFaceBook();
        }

        /// <summary>
        /// Pausing stops the tracker while totals already written to PlayerPrefs stay; resuming
        /// re-runs Facebook initialization, which logs an app activation if the SDK is ready, and
        /// restarts connectivity tracking.
        /// </summary>
        private void OnApplicationPause(bool pause) {
            if (pause) {
                if (internetDisabled != null) {
                    StopCoroutine(internetDisabled);
                }
            }
            else {
                InitFaceBook();
                CheckIfInternetDisabled();
            }
        }

        /// <summary>
        /// Polls every 0.3 s until Facebook and Firebase both report finished; the mode is read
        /// only then, and from here on default events are sent directly instead of queued.
        /// </summary>
        private IEnumerator WaitUntilAppLaunchedSomeTimeBeforeSendingSpecificEvents() {
            while(!AllSDKsFinishedInitialization) {
                yield return new WaitForSeconds(0.3f);
            }

            SetAnalyticsMode();

            // The PlayerPrefs flag limits the first-session send to once per install, even if
            // SessionNumber is still 1 on a later launch.
            if (AppSettings.SessionNumber == 1 && !PlayerPrefs.HasKey("AnalyticsFirstSessionSent")) {
                PlayerPrefs.SetInt("AnalyticsFirstSessionSent", 1);
                LogAppVersionDetails();
                // Screen.height < 801 means a height of 800 px reports Yes and 801 reports No;
                // like every default activity event, this one goes out only in Max mode.
                LogDefaultActivityEvent(LogType.SmallScreen, "HeightMax800", Screen.height < 801 ? "Yes" : "No");
            }

            // Runs after SetAnalyticsMode; pushing from the backlog does not recheck the mode.
            ProcessLogDefaultEventsBacklog();
        }

        /// <summary>
        /// Trims and lowercases the remote value and matches substrings, testing min first: ' MAX '
        /// gives Max, 'min/max' gives Min, and text containing neither gives Off. The local
        /// variable shadows the static field, hence the class-qualified assignments.
        /// </summary>
        private void SetAnalyticsMode() {
            var analyticMode = RemoteSettings.Settings.analytics_mode.Trim().ToLower();

            if (analyticMode.Contains( "min")) {
                AnalyticsHandler.analyticMode = AnalyticMode.Min;
            }
            else if ( analyticMode.Contains( "max")) {
                AnalyticsHandler.analyticMode = AnalyticMode.Max;
            }
            else {
                AnalyticsHandler.analyticMode = AnalyticMode.Off;
            }
        }

        /// <summary>
        /// Called only from the first-session block; runs in both Min and Max.
        /// </summary>
        static void LogAppVersionDetails() {
            if(!IsAnalyticsTurnedOn || analyticMode == AnalyticMode.Off)
                return;

            UnityLogAppVersionDetails();
            FirebaseLogAppVersionDetails();
            FacebookLogAppVersionDetails();
        }

        /// <summary>
        /// Replaces the shared instance, so all tool flags and AlreadyFinishedBefore return to
        /// false; the default name Unknown is what FinishedPaintingColoringPage treats as no real
        /// page.
        /// </summary>
        public static void ResetUserColoringActions(string coloringName = "Unknown", string coloringType = "Unknown", float startTime = 0f) {
            CurrentUserColoringInformation = new UserColoringInformation(coloringName, coloringType, startTime);
        }

        /// <summary>
        /// Each tool setter creates a default session if none exists so the flag has somewhere to
        /// go; such a session keeps the name Unknown and is never reported as finished.
        /// </summary>
        public static void SetTextToolUsed(bool used) {
            if(CurrentUserColoringInformation == null)
                ResetUserColoringActions();
            CurrentUserColoringInformation.UsedTextTool = used;
        }

        public static void SetLineToolUsed(bool used) {
            if(CurrentUserColoringInformation == null)
                ResetUserColoringActions();
            CurrentUserColoringInformation.UsedLineTool = used;
        }

        public static void SetStampToolUsed(bool used) {
            if(CurrentUserColoringInformation == null)
                ResetUserColoringActions();
            CurrentUserColoringInformation.UsedStampTool = used;
        }

        /// <summary>
        /// Zoom can only be switched on here, and only the Facebook finish event reports it.
        /// </summary>
        public static void SetZoomUsed() {
            if(CurrentUserColoringInformation == null)
                ResetUserColoringActions();
            CurrentUserColoringInformation.UsedZoom = true;
        }

        /// <summary>
        /// Example: analytics_services ' Firebase,Unity ' becomes 'firebase,unity', which enables
        /// Firebase and Unity but not Facebook.
        /// </summary>
        public static bool IsAnalyticsServiceEnabled(AnalyticsService analyticsService) {
            return RemoteSettings.Settings.analytics_services.Trim().ToLower().Contains(analyticsService.ToString().ToLower());
        }

        public static void StartedPaintingNewColoringPage(string coloringType, string coloringName) {
            // The started counter increases before the analytics check, so it counts every page
            // even when nothing is reported.
            AppSettings.TotalColoringPagesStarted++;

            if (!IsAnalyticsTurnedOn || analyticMode == AnalyticMode.Off)
                return;
            Debug.Log("Analytics log new coloring page started: " + coloringName);
            // The same event name and running total are passed to each sender.
            UnityNewColoringPageStarted("StartedNewColoringPage", coloringType, coloringName, AppSettings.TotalColoringPagesStarted);
            FirebaseNewColoringPageStarted("StartedNewColoringPage", coloringType, coloringName, AppSettings.TotalColoringPagesStarted);
            FacebookNewColoringPageStarted("StartedNewColoringPage", coloringType, coloringName, AppSettings.TotalColoringPagesStarted);
        }

        public static void FinishedPaintingColoringPage() {
            // After the first finish, further calls for the same session do nothing until
            // ResetUserColoringActions starts a new one.
            if(CurrentUserColoringInformation == null || CurrentUserColoringInformation.AlreadyFinishedBefore)
                return;

            // A session still carrying the default name was never started for a real page, so it
            // is neither counted nor reported.
            if(CurrentUserColoringInformation.ColoringName == "Unknown")
                return;

            AppSettings.TotalColoringPagesFinished++;
            // Set before the analytics check so the counter cannot be raised twice for one page
            // even when nothing is sent.
            CurrentUserColoringInformation.AlreadyFinishedBefore = true;

            if (!IsAnalyticsTurnedOn || analyticMode == AnalyticMode.Off)
                return;
            Debug.Log("Analytics log Finished Painting Coloring Page: " + CurrentUserColoringInformation.ColoringName);
            UnityFinishedColoringPage("FinishedColoringPage", CurrentUserColoringInformation, AppSettings.TotalColoringPagesFinished);
            FirebaseFinishColoringPage("FinishedColoringPage", CurrentUserColoringInformation, AppSettings.TotalColoringPagesFinished);
            FacebookFinishedColoringPage("FinishedColoringPage", CurrentUserColoringInformation, AppSettings.TotalColoringPagesFinished);
        }

        //met parameter en value
        public static void LogDefaultActivityEvent(LogType activity, string parameter = null, string paramStringValue = null, int paramIntValue = -9999) {
            // Requires Max; in Min or Off these events are dropped, not queued.
            if (!IsAnalyticsTurnedOn || analyticMode == AnalyticMode.Off || analyticMode == AnalyticMode.Min)
                return;
            Debug.Log("Analytics log activity: " + activity);
            Debug.Log("Analytics: LogDefault parameter: " + parameter);
            // Before both SDKs finish, the arguments are queued and replayed later by
            // ProcessLogDefaultEventsBacklog in arrival order.
            if (AllSDKsFinishedInitialization) PushDefaultActivityEventsToServers(activity, parameter, paramStringValue, paramIntValue);
            else _logEventData.Add(new LogEventData(activity, parameter, paramStringValue, paramIntValue));
        }

        /// <summary>
        /// Sends the oldest entry before removing it, so events go out in the order they were
        /// logged.
        /// </summary>
        private void ProcessLogDefaultEventsBacklog() {
            while (_logEventData.Count > 0) {
                Debug.Log("Anylytics process backlog event: " + _logEventData[0].Activity);
                PushDefaultActivityEventsToServers(_logEventData[0].Activity, _logEventData[0].Parameter, _logEventData[0].ParamStringValue, _logEventData[0].ParamIntValue);
                _logEventData.RemoveAt(0);
            }
        }

        /// <summary>
        /// Each sender applies its own service and readiness checks, so one disabled service does
        /// not stop the others.
        /// </summary>
        private static void PushDefaultActivityEventsToServers(LogType activity, string parameter = null, string paramStringValue = null, int paramIntValue = -9999) {
            UnityLogDefaultActivityEvent(activity, parameter, paramStringValue, paramIntValue);
            FirebaseLogDefaultActivityEvent(activity, parameter, paramStringValue, paramIntValue);
            FacebookLogDefaultActivityEvent(activity, parameter, paramStringValue, paramIntValue);
        }

        //2 parameters en values
        public static void LogDefaultDoubleActivityEvent(LogType activity, string parameter1 = null, string paramStringValue1 = null, string parameter2 = null, float paramIntValue = -9999) {
            if (!IsAnalyticsTurnedOn || analyticMode == AnalyticMode.Off || analyticMode == AnalyticMode.Min)
                return;
            Debug.Log("Analytics log double activity: " + activity);
            // This variant reaches only Unity and Facebook; no Firebase call is made.
            UnityLogDefaultDoubleActivityEvent(activity, parameter1, paramStringValue1, parameter2, paramIntValue);
            FacebookLogDefaultDoubleActivityEvent(activity, parameter1, paramStringValue1, parameter2, paramIntValue);
        }

        public static void LogScreen(string screen) {
            // Unlike default activity events, screen views are dropped rather than queued while
            // the SDKs are not ready.
            if (!IsAnalyticsTurnedOn || !AllSDKsFinishedInitialization || analyticMode == AnalyticMode.Off || analyticMode == AnalyticMode.Min)
                return;
            Debug.Log("Analytics log screen: " + screen);
            UnityLogScreen(screen);
            FirebaseLogScreen(screen);
            FacebookLogScreen(screen);
        }

        /// <summary>
        /// Reads totals written by earlier tracking, which can span earlier app sessions because
        /// they live in PlayerPrefs.
        /// </summary>
        private void CheckIfInternetDisabled() {
            var secondsSinceAppStart = PlayerPrefs.GetFloat("secondsSinceAppStart", 0);
            var secondsNoInternet = PlayerPrefs.GetFloat("secondsNoInternet", 0);

            Debug.Log($"since app start {secondsSinceAppStart} en zonder internet {secondsNoInternet}");

            // Totals are reported and reset only while online; offline, they carry over and keep
            // growing.
            if (DeviceInfo.HasInternetConnection) {
                if (secondsNoInternet > 60) {
                    // Example: 300 s tracked with 90 s offline gives (int)(90 / 300 * 100) = 30.
                    // More than 60 s offline is required, and because both totals grow together
                    // the divisor is at least the offline time.
                    LogDefaultActivityEvent(LogType.InternetDisabled, "TimeNoInternetPercentage", null, (int)(secondsNoInternet / secondsSinceAppStart * 100));
                }
                PlayerPrefs.SetFloat("secondsSinceAppStart", 0);
                PlayerPrefs.SetFloat("secondsNoInternet", 0);
            }
            KeepTrackingInternetDisabled = true;
            // Stops any running tracker before starting a new one so the 5 s ticks are not counted
            // twice.
            if (internetDisabled != null) {
                StopCoroutine(internetDisabled);
            }
            internetDisabled = StartCoroutine(TrackInternetEnabled());
        }

        /// <summary>
        /// Starts from the persisted totals and writes both back after every tick, so stopping the
        /// coroutine keeps what has been counted.
        /// </summary>
        private IEnumerator TrackInternetEnabled() {
            var secondsSinceAppStart = PlayerPrefs.GetFloat("secondsSinceAppStart", 0);
            var secondsNoInternet = PlayerPrefs.GetFloat("secondsNoInternet", 0);
            while (KeepTrackingInternetDisabled) {
                yield return new WaitForSeconds(5);
                secondsSinceAppStart += 5;
                // Connectivity is sampled once per tick, so offline time grows in 5 s steps based
                // on the state at each sample.
                if (!DeviceInfo.HasInternetConnection) secondsNoInternet += 5;
                PlayerPrefs.SetFloat("secondsSinceAppStart", secondsSinceAppStart);
                PlayerPrefs.SetFloat("secondsNoInternet", secondsNoInternet);
            }
        }
         
        private void InitializeFirebase() {
            // The ContinueWith callback can run off Unity's main thread, so it only sets flags;
            // ProcessAfterFirebaseInitialisation observes them and raises the event on the main
            // thread.
            Firebase.FirebaseApp.CheckDependenciesAsync().ContinueWith((dependency) => {
                // Marked finished for any result; IsFirebaseInitialized is set only when the
                // dependencies are Available.
                FirebaseInitFinished = true;
                if (dependency.Result == Firebase.DependencyStatus.Available) {
                    IsFirebaseInitialized = true;
                }
            });
        }

        /// <summary>
        /// Polls every 0.1 s; if the dependencies were unavailable the flag stays false and the
        /// event is not raised.
        /// </summary>
        private IEnumerator ProcessAfterFirebaseInitialisation() {
            while(!IsFirebaseInitialized) {
                yield return new WaitForSeconds(0.1f);
            }

            if(OnFirebaseInitialized != null) {
                OnFirebaseInitialized();
            }
        }

        /// <summary>
        /// Used only for the one-time install properties set in FirebaseSetUserInformation.
        /// </summary>
        private static void FirebaseSetUserProperty(string property, string value) {
            if (!IsFirebaseInitialized || !IsAnalyticsServiceEnabled(AnalyticsService.Firebase))
                return;

            Debug.Log($"Analytics FIREBASE Set property: {property} / {value} ");
            FirebaseAnalytics.SetUserProperty(property, value);
        }

        /// <summary>
        /// Sends session number, first-install build version, page name and page type as event
        /// parameters.
        /// </summary>
        private static void FirebaseNewColoringPageStarted(string keyName, string coloringType, string name, int totalColoringsStarted) {
            if (!IsFirebaseInitialized || !IsAnalyticsServiceEnabled(AnalyticsService.Firebase))
                return;

            Debug.Log($"Analytics FIREBASE new coloring page started: {keyName} / {name} ");
            FirebaseAnalytics.LogEvent(keyName,
                new Parameter("SessionNr", AppSettings.SessionNumber), 
                new Parameter("BuildVersionFirstInstall", AppSettings.BuildVersionFirstInstall),
                new Parameter("ColoringPage", name),
                new Parameter("ColoringType", coloringType));
        }

        private static void FirebaseFinishColoringPage(string keyName, UserColoringInformation userColoringInformation, int totalColoringPagesFinished) {
            if (!IsFirebaseInitialized || !IsAnalyticsServiceEnabled(AnalyticsService.Firebase))
                return;

            Debug.Log($"Analytics FIREBASE finish coloring: {userColoringInformation.ColoringName} / {userColoringInformation.ColoringType} ");
            // TimeSpent is whole seconds since StartTime: a start at 100.0 and a finish at 347.8
            // of realtimeSinceStartup gives 247.
            FirebaseAnalytics.LogEvent(keyName,
                new Parameter("SessionNr", AppSettings.SessionNumber), 
                new Parameter("BuildVersionFirstInstall", AppSettings.BuildVersionFirstInstall),
                new Parameter("ColoringType", userColoringInformation.ColoringType),
                new Parameter("ColoringName", userColoringInformation.ColoringName),
                new Parameter("TimeSpent", Mathf.FloorToInt(Time.realtimeSinceStartup - userColoringInformation.StartTime)),
                new Parameter("NewPainting", userColoringInformation.NewPainting ? "Yes" : "No"),
                new Parameter("UsedText", userColoringInformation.UsedTextTool ? "Yes" : "No"),
                new Parameter("UsedStamps", userColoringInformation.UsedStampTool ? "Yes" : "No"),
                new Parameter("UsedLineTool", userColoringInformation.UsedLineTool ? "Yes" : "No"),
                new Parameter("TotalColoringPagesFinished", totalColoringPagesFinished));
        }

        //met parameter en value
        private static void FirebaseLogDefaultActivityEvent(LogType logType, string parameter = null, string paramStringValue = null, int paramIntValue = -9999) {
            if (!IsFirebaseInitialized || !IsAnalyticsServiceEnabled(AnalyticsService.Firebase))
                return;

            Debug.Log($"Analytics FIREBASE default activity: {logType.ToString()} ");

            // BuildVersionFirstInstall goes with every Firebase activity event; the optional
            // parameter follows the three rules below.
            List<Parameter> parameters = new List<Parameter>();
            parameters.Add(new Parameter("BuildVersionFirstInstall", AppSettings.BuildVersionFirstInstall));
            // A string value is sent as given, e.g. SmallScreen with HeightMax800 = Yes.
            if (parameter != null && paramStringValue != null)
                parameters.Add(new Parameter(parameter, paramStringValue));
            // A name with neither a string nor an integer is sent as the flag Yes.
            if (parameter != null && paramStringValue == null && paramIntValue == -9999)
                parameters.Add(new Parameter(parameter, "Yes"));
            // An integer is sent as a double, e.g. InternetDisabled with TimeNoInternetPercentage
            // 30 sends 30.0.
            if (parameter != null && paramIntValue != -9999)
                parameters.Add(new Parameter(parameter, (double)paramIntValue));

            // The LogType name becomes the Firebase event name.
            FirebaseAnalytics.LogEvent(logType.ToString(), parameters.ToArray());
        }

        private static void FirebaseLogAppVersionDetails() {
            if (!IsFirebaseInitialized || !IsAnalyticsServiceEnabled(AnalyticsService.Firebase))
                return;

            Debug.Log($"Analytics FIREBASE Log app version details");

            FirebaseAnalytics.LogEvent("AppVersionDetails",
                new Parameter("BuildVersionFirstInstall", AppSettings.BuildVersionFirstInstall));
        }

        private static void FirebaseLogScreen(string screen) {
            
            if (!IsFirebaseInitialized || !IsAnalyticsServiceEnabled(AnalyticsService.Firebase))
                return;
            // Uses General as the screen class for every screen.
            FirebaseAnalytics.SetCurrentScreen(screen, "General");
        }

        /// <summary>
        /// Sets install weekday, install hour, screen pixels and floored diagonal once per install,
        /// then stores the flag and detaches; an early return leaves the flag unset, so a later
        /// launch tries again.
        /// </summary>
        private void FirebaseSetUserInformation() {
            if (!IsFirebaseInitialized || !IsAnalyticsServiceEnabled(AnalyticsService.Firebase))
                return;

            if (!PlayerPrefs.HasKey("InitialFirebasePropertiesSet")) {
                FirebaseSetUserProperty($"InstallationDay", DateTimeUtil.WeekDayToStringPlayerPrefs(DateTime.Now) );
                FirebaseSetUserProperty($"InstallationHour", DateTimeUtil.HourToStringPlayerPrefs(DateTime.Now) );
                FirebaseSetUserProperty($"Screensize", $"{Screen.width}x{Screen.height}");
                FirebaseSetUserProperty($"DeviceSize", Mathf.FloorToInt(DeviceInfo.Diagonal).ToString());
                PlayerPrefs.SetInt("InitialFirebasePropertiesSet", 1);
                OnFirebaseInitialized -= FirebaseSetUserInformation;
            }
        }

        /// <summary>
        /// Runs once per launch when Firebase becomes ready and sends each retention milestone
        /// once, the first time the days since first launch exceed it.
        /// </summary>
        private void FirebaseLogEventForRetention() {
            if (!IsFirebaseInitialized || !IsAnalyticsServiceEnabled(AnalyticsService.Firebase))
                return;

            // OLE Automation dates count days as a fractional number, so subtracting two of them
            // gives elapsed days directly.
            float pcTime = Convert.ToSingle(DateTime.Now.ToOADate());

            float noOfDaysFirstAppStart;
            if (PlayerPrefs.HasKey("FirstStartATime")) {
                noOfDaysFirstAppStart = (pcTime - PlayerPrefs.GetFloat("FirstStartATime"));
            }
            else {
                // Record first time they launched your game.;
                PlayerPrefs.SetFloat("FirstStartATime", pcTime);
                // First launch stores the start time and counts as day 0, so no milestone fires.
                noOfDaysFirstAppStart = 0;
            }

            // Elapsed days at the previous run; a missing key reads as 0.
            float previouslyLoggedNoOfDays = PlayerPrefs.GetFloat("previouslyLoggedNoOfDays");
            // A milestone fires when its threshold lies between the last stored value and now:
            // previously 0.5, now 3.2 sends the 1, 2 and 3 day events, and storing 3.2 keeps them
            // from repeating.
            if (noOfDaysFirstAppStart > 1f && previouslyLoggedNoOfDays < 1f)
                FirebaseAnalytics.LogEvent($"Retention_1_day", "Retention", "1");
            if (noOfDaysFirstAppStart > 2f && previouslyLoggedNoOfDays < 2f)
                FirebaseAnalytics.LogEvent($"Retention_2_days", "Retention", "2");
            if (noOfDaysFirstAppStart > 3f && previouslyLoggedNoOfDays < 3f)
                FirebaseAnalytics.LogEvent($"Retention_3_days", "Retention", "3");
            if (noOfDaysFirstAppStart > 7f && previouslyLoggedNoOfDays < 7f)
                FirebaseAnalytics.LogEvent($"Retention_7_days", "Retention", "7");
            if (noOfDaysFirstAppStart > 14f && previouslyLoggedNoOfDays < 14f)
                FirebaseAnalytics.LogEvent($"Retention_14_days", "Retention", "14");
            if (noOfDaysFirstAppStart > 30f && previouslyLoggedNoOfDays < 30f)
                FirebaseAnalytics.LogEvent($"Retention_30_days", "Retention", "30");
            if (noOfDaysFirstAppStart > 60f && previouslyLoggedNoOfDays < 60f)
                FirebaseAnalytics.LogEvent($"Retention_60_days", "Retention", "60");

            PlayerPrefs.SetFloat("previouslyLoggedNoOfDays", noOfDaysFirstAppStart);
            OnFirebaseInitialized -= FirebaseLogEventForRetention;
        }

        /// <summary>
        /// Unity version details also carry the install date, the hour and weekday at send time,
        /// pixel dimensions, the small-screen flag for heights of 800 or less, and the floored
        /// diagonal.
        /// </summary>
        private static void UnityLogAppVersionDetails() {

            if (!IsAnalyticsServiceEnabled(AnalyticsService.Unity))
                return;

            var log = "AppVersionDetails";
            var param = new Dictionary<string, object>();
            param.Add("BuildVersionFirstInstall", AppSettings.BuildVersionFirstInstall);
            param.Add("InstallDate", AppSettings.AppInstallDate);
            param.Add("InstallHour", DateTimeUtil.HourToStringPlayerPrefs(DateTime.Now));
            param.Add("InstallDay", DateTimeUtil.WeekDayToStringPlayerPrefs(DateTime.Now));
            param.Add("ScreenDimensions", $"{Screen.width}x{Screen.height}");
            param.Add("ScreenHeightSmall", $"{(Screen.height < 801 ? "Yes" : "No")}");
            param.Add("SreenSizeInch", Mathf.FloorToInt(DeviceInfo.Diagonal).ToString());

            Analytics.CustomEvent(log, param);
        }

        private static void UnityLogScreen(string screen) {
            if (!IsAnalyticsServiceEnabled(AnalyticsService.Unity) )
                return;
        }

        private static void UnityLogDefaultActivityEvent(LogType logType, string parameter = null, string paramStringValue = null, int paramIntValue = -9999) {
            if (!IsAnalyticsServiceEnabled(AnalyticsService.Unity))
                return;

            // Every Unity activity event carries the first-install build version and session
            // number, then the optional parameter under the same rules as Firebase, with the
            // integer kept as an int.
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("BuildVersionFirstInstall", AppSettings.BuildVersionFirstInstall);
            param.Add("SessionNr", AppSettings.SessionNumber);
            if (parameter != null && paramStringValue != null)
                param.Add(parameter, paramStringValue);
            if (parameter != null && String.IsNullOrEmpty(paramStringValue) && paramIntValue == -9999)
                param.Add(parameter, "Yes");
            if (parameter != null && paramIntValue != -9999)
                param.Add(parameter, paramIntValue);

            Analytics.CustomEvent(logType.ToString(), param);
        }

        /// <summary>
        /// The string goes under parameter1 and the float under parameter2; -9999 means no number,
        /// and this variant has no Yes fallback.
        /// </summary>
        private static void UnityLogDefaultDoubleActivityEvent(LogType activity, string parameter1 = null, string paramStringValue1 = null, string parameter2 = null, float paramIntValue = -9999) {
            if (!IsAnalyticsServiceEnabled(AnalyticsService.Unity))
                return;

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("BuildVersionFirstInstall", AppSettings.BuildVersionFirstInstall);
            param.Add("SessionNr", AppSettings.SessionNumber);
            if (parameter1 != null && paramStringValue1 != null)
                param.Add(parameter1, paramStringValue1);
            if (parameter2 != null && paramIntValue != -9999)
                param.Add(parameter2, paramIntValue);

            Analytics.CustomEvent(activity.ToString(), param);
        }

        /// <summary>
        /// Unlike Firebase, Unity also receives the running started total as TotalColorings.
        /// </summary>
        private static void UnityNewColoringPageStarted(string keyName, string coloringType, string name, int totalColoringsStarted) {
            if(!IsAnalyticsServiceEnabled(AnalyticsService.Unity))
                return;

            string log = keyName;
            var param = new Dictionary<string, object>();
            param.Add("BuildVersionFirstInstall", AppSettings.BuildVersionFirstInstall);
            param.Add("SessionNr", AppSettings.SessionNumber);
            param.Add("ColoringPage", name);
            param.Add("ColoringType", coloringType);
            param.Add("TotalColorings", totalColoringsStarted);
            Analytics.CustomEvent(log, param);
        }

        private static void UnityFinishedColoringPage(string keyName, UserColoringInformation userColoringInformation, int totalColoringPagesFinished) {
            if(!IsAnalyticsServiceEnabled(AnalyticsService.Unity))
                return;

            string log = keyName;
            var param = new Dictionary<string, object>();
            param.Add("SessionNr", AppSettings.SessionNumber);
            param.Add("ColoringPage", userColoringInformation.ColoringName);
            param.Add("ColoringType", userColoringInformation.ColoringType);
            // Reads StartTime from the shared CurrentUserColoringInformation, the same object
            // FinishedPaintingColoringPage passes in.
            param.Add("TimeSpent", Mathf.FloorToInt(Time.realtimeSinceStartup - CurrentUserColoringInformation.StartTime));
            param.Add("NewPainting", userColoringInformation.NewPainting ? "Yes" : "No");
            param.Add("TextToolUsed", userColoringInformation.UsedTextTool ? "Yes" : "No");
            param.Add("StampsUsed", userColoringInformation.UsedStampTool ? "Yes" : "No");
            param.Add("LineToolUsed", userColoringInformation.UsedLineTool ? "Yes" : "No");
            param.Add("TotalColoringsFinished", totalColoringPagesFinished);
            Analytics.CustomEvent(log, param);
        }

        /// <summary>
        /// On the first call starts FB.Init with InitFBCallback; when the SDK is already
        /// initialized, as on resume, it only logs an app activation and clears the guard so the
        /// next resume can do the same.
        /// </summary>
        private void InitFaceBook() {
            if(FacebookInitStarted)
                return;
            FacebookInitStarted = true;
            if(!FB.IsInitialized) {
                // Initialize the Facebook SDK
                FB.Init(InitFBCallback);
            }
            else {
                // Already initialized, signal an app activation App Event
                FB.ActivateApp();
                FacebookInitStarted = false;
            }
            
        }

        /// <summary>
        /// Runs when FB.Init completes; marking Facebook ready lets the startup coroutine continue,
        /// while the Facebook senders themselves check FB.IsInitialized.
        /// </summary>
        private void InitFBCallback() {
            if(FB.IsInitialized) {
                // Signal an app activation App Event
                FB.ActivateApp();
                FacebookInitialized = true;
                FacebookInitStarted = false;
            }
        }

        private static void FacebookNewColoringPageStarted(string keyName, string coloringType, string name, int totalColoringsStarted) {
            if (!FB.IsInitialized || !IsAnalyticsServiceEnabled(AnalyticsService.Facebook))
                return;
            var parameters = new Dictionary<string, object>();
            // The build version is sent as a string in this event.
            parameters["BuildVersionFirstInstall"] = AppSettings.BuildVersionFirstInstall.ToString();
            parameters["SessionNr"] = AppSettings.SessionNumber;
            parameters["ColoringPage"] = name;
            parameters["ColoringType"] = coloringType;
            parameters["TotalColoringPagesStarted"] = totalColoringsStarted;
            FB.LogAppEvent(keyName, null, parameters);
        }

        private static void FacebookFinishedColoringPage(string keyName, UserColoringInformation userColoringInformation, int totalColoringPagesFinished) {
            if(!FB.IsInitialized || !IsAnalyticsServiceEnabled(AnalyticsService.Facebook))
                return;

            var parameters = new Dictionary<string, object>();
            parameters["BuildVersionFirstInstall"] = AppSettings.BuildVersionFirstInstall;
            parameters["ColoringType"] = userColoringInformation.ColoringType;
            parameters["ColoringName"] = userColoringInformation.ColoringName;
            parameters["SessionNr"] = AppSettings.SessionNumber;
            parameters["NewPainting"] = userColoringInformation.NewPainting ? "Yes" : "No";
            parameters["Time"] = Mathf.FloorToInt(UnityEngine.Time.realtimeSinceStartup - userColoringInformation.StartTime);
            parameters["UsedText"] = userColoringInformation.UsedTextTool ? "Yes" : "No";
            parameters["UsedStamps"] = userColoringInformation.UsedStampTool ? "Yes" : "No";
            parameters["UsedLineTool"] = userColoringInformation.UsedLineTool ? "Yes" : "No";
            // Only this finish event reports zoom usage.
            parameters["ZoomUsed"] = userColoringInformation.UsedZoom ? "Yes" : "No";
            parameters["TotalColoringPagesFinised"] = totalColoringPagesFinished;
            FB.LogAppEvent(keyName, null, parameters );
            // The same dictionary is reused: fb_level is added after the custom event and the
            // standard level-achieved event is logged, so the finished total doubles as a level
            // number.
            parameters["fb_level"] = totalColoringPagesFinished;
            FB.LogAppEvent("fb_mobile_level_achieved", null, parameters);
        }

        //met parameter en value
        private static void FacebookLogDefaultActivityEvent(LogType logType, string parameter = null, string paramStringValue = null, int paramIntValue = -9999) {
            if (!FB.IsInitialized || !IsAnalyticsServiceEnabled(AnalyticsService.Facebook) )
                return;

            var parameters = new Dictionary<string, object>();
            parameters["BuildVersionFirstInstall"] = AppSettings.BuildVersionFirstInstall.ToString();
            parameters["SessionNr"] = AppSettings.SessionNumber;
            // Values are assigned by key, so a later rule replaces an earlier one with the same
            // name.
            if(parameter != null && paramStringValue != null)
                parameters[parameter] = paramStringValue;
            if(parameter != null && paramStringValue == null && paramIntValue == -9999)
                parameters[parameter] = "Yes";
            // When both a string and an integer are given, the integer is what remains.
            if (parameter != null && paramIntValue != -9999)
                parameters[parameter] = paramIntValue;
            FB.LogAppEvent(logType.ToString(), null, parameters );
        }

        //2 parameters en values
        private static void FacebookLogDefaultDoubleActivityEvent(LogType activity, string parameter1 = null, string paramStringValue1 = null, string parameter2 = null, float paramIntValue = -9999) {
            if (!FB.IsInitialized || !IsAnalyticsServiceEnabled(AnalyticsService.Facebook) )
                return;

            var parameters = new Dictionary<string, object>();
            parameters["BuildVersionFirstInstall"] = AppSettings.BuildVersionFirstInstall;
            parameters["SessionNr"] = AppSettings.SessionNumber;
            if (parameter1 != null && paramStringValue1 != null)
                parameters[parameter1] = paramStringValue1;
            // The float is stored as given; -9999 means no number.
            if (parameter2 != null && paramIntValue != -9999)
                parameters[parameter2] = paramIntValue;
            FB.LogAppEvent(activity.ToString(), null, parameters );
        }

        /// <summary>
        /// Mirrors the Unity version-details event, with the build version converted to a string.
        /// </summary>
        private static void FacebookLogAppVersionDetails() {
            if (!FB.IsInitialized || !IsAnalyticsServiceEnabled(AnalyticsService.Facebook) )
                return;
            var parameters = new Dictionary<string, object>();
            parameters["BuildVersionFirstInstall"] = AppSettings.BuildVersionFirstInstall.ToString();
            parameters["InstallDate"] = AppSettings.AppInstallDate;
            parameters["InstallHour"] = DateTimeUtil.HourToStringPlayerPrefs(DateTime.Now);
            parameters["InstallDay"] = DateTimeUtil.WeekDayToStringPlayerPrefs(DateTime.Now);
            parameters["SreenDimensions"] = $"{Screen.width}x{Screen.height}";
            parameters["ScreenHeightSmall"] = $"{(Screen.height < 801 ? "Yes" : "No")}";
            parameters["SreenSizeInch"] = Mathf.FloorToInt(DeviceInfo.Diagonal).ToString();
            FB.LogAppEvent("AppVersionDetails", null, parameters );
        }

        /// <summary>
        /// Screens go out as a custom Screen event with the screen name under Name.
        /// </summary>
        private static void FacebookLogScreen(string screen) {
            if (!FB.IsInitialized || !IsAnalyticsServiceEnabled(AnalyticsService.Facebook))
                return;
            var parameters = new Dictionary<string, object>();
            parameters["Name"] = screen;
            FB.LogAppEvent("Screen", null, parameters );
        }
    }
}
