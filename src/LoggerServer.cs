/*
 * Holds process-wide state shared by every screen: the endpoint URLs built from one base address,
 * the session token, the selected dam and the user name.
 */
using System.Net.Http;
using Android.App;

namespace IxriNia
{
    public static class LoggerServer
    {
        public static string BaseURL = System.Environment.GetEnvironmentVariable("LOGGER_BASE_URL") ?? "http://203.0.113.10/Portal/api/";
        /// <summary>
        /// Static initializers run in textual order, so these are built from BaseURL once. Changing
        /// BaseURL later does not update them.
        /// </summary>
        public static string AuthUrl = $"{BaseURL}Auth/";
        public static string LoggerURL = $"{BaseURL}Dam/";
        public static string ReportURL = $"{BaseURL}Report/";
        public static string SMSURL = $"{BaseURL}SMS/";

        /// <summary>
        /// Set after a successful login and appended to each data request URL.
        /// </summary>
        public static string Token;
        public static int DamId;
        public static string Dam;
        public static string UserName { get; set; }
    }
}
