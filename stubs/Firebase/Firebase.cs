// Stand-in for Firebase (app, Analytics, Remote Config), services that are not rebuilt: the dependency check
// answers Available at once; analytics events, screens and user properties are written to standard output;
// Remote Config serves the values of remote-config.json in the data folder (an object of key to value) when
// that file is there, none otherwise, and its fetch completes at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavailableMissing, UnavailablePermission, UnavailableUpdaterequired, UnavailableUpdating, UnavailableOther }

    public class FirebaseApp
    {
        public static Task<DependencyStatus> CheckDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name;
        internal readonly object value;
        public Parameter(string parameterName, string parameterValue) { name = parameterName; value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { name = parameterName; value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { name = parameterName; value = parameterValue; }
        public override string ToString() => name + "=" + value;
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters) =>
            Console.WriteLine("[Firebase] event " + name + " " + string.Join(", ", parameters.Select(p => p.ToString())));
        public static void LogEvent(string name, string parameterName, string parameterValue) =>
            LogEvent(name, new Parameter(parameterName, parameterValue));
        public static void SetUserProperty(string name, string property) => Console.WriteLine("[Firebase] user property " + name + "=" + property);
        public static void SetCurrentScreen(string screenName, string screenClass) => Console.WriteLine("[Firebase] screen " + screenName + " (" + screenClass + ")");
    }
}

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }
    public enum FetchFailureReason { Invalid, Throttled, Error }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
        public DateTime FetchTime { get; internal set; }
        public DateTime ThrottledEndTime { get; internal set; }
    }

    public struct ConfigValue
    {
        readonly string value;
        internal ConfigValue(string value) { this.value = value; }
        public string StringValue => value ?? "";
        public long LongValue => long.TryParse(value, out long l) ? l : (long)DoubleValue;
        public double DoubleValue => double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d) ? d : 0;
        /// <summary>
        /// Only the exact strings "true" and "1" count as true here, while the real ConfigValue
        /// also accepts forms such as "yes" and "on", without regard to case.
        /// </summary>
        public bool BooleanValue => value == "true" || value == "1";
    }

    public static class FirebaseRemoteConfig
    {
        static Dictionary<string, string> fetched = new Dictionary<string, string>();
        static Dictionary<string, string> active = new Dictionary<string, string>();
        public static ConfigInfo Info { get; } = new ConfigInfo();

        /// <summary>
        /// The cacheExpiration argument is ignored: every call rereads the file, and there is none
        /// of the caching or throttling that the real service applies.
        /// </summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            fetched = new Dictionary<string, string>();
            string file = Path.Combine(UnityEngine.Application.persistentDataPath, "remote-config.json");
            if (File.Exists(file))
                foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject())
                    fetched[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
            Info.LastFetchStatus = LastFetchStatus.Success;
            Info.FetchTime = DateTime.Now;
            return Task.CompletedTask;
        }

        public static bool ActivateFetched()
        {
            active = fetched;
            return true;
        }

        public static IEnumerable<string> Keys => active.Keys.ToList();
        public static ConfigValue GetValue(string key) => new ConfigValue(active.TryGetValue(key, out string v) ? v : null);
    }
}
