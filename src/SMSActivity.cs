/*
 * Shows current readings for the dam picked in the list: recent rainfall and the water level. The
 * request uses LoggerServer.Token and DamId and runs on a worker thread. The UI thread then puts
 * the dam name on the header button and fills two text views. Each text view gets one text block
 * per reading and is hidden when its list is null or empty. A failed request deletes the saved
 * account and returns to the login screen.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Android.Animation;
using Android.Graphics;
using System.Collections.Generic;
using Android.Content;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Android.Content.PM;
using Android.Content.Res;

namespace IxriNia
{
    [Activity(Label = "Current Data", MainLauncher = false, Icon = "@drawable/icon")]
    public class SMSActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.Message);
            Helper.SetUserInfo(this, Resource.Id.messageUserLoginName, Resource.Id.messageLogoutLink);
            new System.Threading.Thread(HandleProgress).Start();
        }

        /// <summary>
        /// The catch covers the request and deserialization. The view updates posted through
        /// RunOnUiThread run later on the UI thread, outside this try.
        /// </summary>
        private void HandleProgress()
        {
            try
            {
                DisplayMessage();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
                var account = Xamarin.Auth.AccountStore.Create().FindAccountsForService("Logger").FirstOrDefault();
                Xamarin.Auth.AccountStore.Create().Delete(account, "Logger");
                StartActivity(new Intent(this, typeof(MainActivity)));
            }
        }

        private void DisplayMessage()
        {
            // The token and dam id form the last two path segments; for DamId 12 this ends in
            // ".../SMS/{token}/12".
            string url = $"{LoggerServer.SMSURL}{LoggerServer.Token}/{LoggerServer.DamId}";
            var sms = Helper.GetResponse<SMSModel>(url);
            RunOnUiThread(() =>
            {
                var button = FindViewById<Button>(Resource.Id.buttonName);
                button.Text = LoggerServer.Dam;
                HandleRainData(sms.Rain);
                HandleWaterData(sms.Water);
            });
        }
        private void HandleRainData(List<RainFallMessageModel> rain)
        {
            // A null or empty list hides the rainfall view instead of leaving it blank.
            if (rain == null || rain.Count == 0)
            {
                var rainTextView = FindViewById<TextView>(Resource.Id.textViewRain);
                rainTextView.Visibility = ViewStates.Gone;
                return;
            }

            foreach (var model in rain)
            {
                var rainTextView = FindViewById<TextView>(Resource.Id.textViewRain);
                // Text is appended with +=, so each reading adds one block, and its final "\n"
                // starts the next block on a new line. The date is written with day first.
                rainTextView.Text += $"Date: {model.FromDate.ToString("dd/MM/yyyy")}\nYesterday's Rainfall : {model.LastDayRain} mm\nTotal Rainfall : {model.YearRain} mm\n{string.Empty}";

            }
        }
        private void HandleWaterData(List<WaterLevelMessageModel> water)
        {
            if (water == null || water.Count == 0)
            {
                var waterTextView = FindViewById<TextView>(Resource.Id.textViewWater);
                waterTextView.Visibility = ViewStates.Gone;
                return;
            }

            foreach (var model in water)
            {
                // Units default to metres and mcum and are reset for every reading, so IsInFeet
                // switches to ft and McFt for that reading only.
                var tagLevel = "mtrs";
                var tagVol = "mcum";
                if (model.IsInFeet)
                {
                    tagLevel = "ft";
                    tagVol = "McFt";
                }
                var waterTextView = FindViewById<TextView>(Resource.Id.textViewWater);
                // This appends one block per reading the same way as the rainfall text, with each
                // value followed by its unit label.
                waterTextView.Text += $"Date: {model.ReadingDate.ToString("dd/MM/yyyy")}\nWater Level : {model.WaterLevel} {tagLevel}\nVolume : {model.WaterVolume} {tagVol}\n{string.Empty}";
            }
        }
    }
}
