// Stand-in for the Facebook SDK, a service that is not rebuilt: initialisation succeeds at once and app events
// are written to standard output.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => Console.WriteLine("[Facebook] app activated");

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
            Console.WriteLine("[Facebook] event " + logEvent + " " + string.Join(", ", (parameters ?? new Dictionary<string, object>()).Select(kv => kv.Key + "=" + kv.Value)));
    }
}
