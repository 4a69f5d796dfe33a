// Stand-in for Microsoft.AppCenter with its Analytics and Crashes parts (not served by any registry; one
// project holds the three namespaces). Only the members the built code calls. A service records to the NLog
// log (logger "AppCenter") once AppCenter.Start has started it, as the real service sends nothing before then.
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static readonly HashSet<Type> Started = new HashSet<Type>();

        internal static readonly Logger Log = LogManager.GetLogger("AppCenter");

        /// <summary>Starts the given services (typeof(Analytics), typeof(Crashes)). The app secret is not logged.</summary>
        public static void Start(string appSecret, params Type[] services)
        {
            lock (Started)
            {
                Started.UnionWith(services);
            }
            Log.Info("AppCenter started: {0}", string.Join(", ", services.Select(s => s.Name)));
        }

        internal static bool IsStarted(Type service)
        {
            lock (Started)
            {
                return Started.Contains(service);
            }
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name)
        {
            TrackEvent(name, null);
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties)
        {
            if (AppCenter.IsStarted(typeof(Analytics)))
            {
                var detail = properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
                AppCenter.Log.Info("Event: {0}{1}", name, detail);
            }
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception)
        {
            if (AppCenter.IsStarted(typeof(Crashes)))
            {
                AppCenter.Log.Error(exception, "Error: {0}", exception.Message);
            }
        }
    }
}
