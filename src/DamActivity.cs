/*
 * Builds a screen with one button per dam fetched from the logger service. The fetch runs on a
 * worker thread, and the buttons are added on the UI thread through RunOnUiThread. Clicking a
 * button stores that dam's id in the shared static LoggerServer.DamId. If the fetch fails, the
 * login activity is started and an empty array comes back, so no buttons are added.
 */
using Android.App;
using Android.OS;
using Android.Graphics;
using Android.Widget;
using Android.Views;
using Android.Content;
using System.Linq;
using System.Collections.Generic;

namespace IxriNia
{
    [Activity(Label = "Dams", MainLauncher = false, Icon = "@drawable/icon")]
    public class DamActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.Dam);
            // The HTTP call in GetLoggerList blocks, so it runs here, off the UI thread.
            new System.Threading.Thread(() =>
            {
                LoggerModel[] items = GetLoggerList();
                RunOnUiThread(() =>
                {
                    var linearLayout = FindViewById<LinearLayout>(Resource.Id.DamViewId);
                    foreach (var item in items)
                    {
                        RelativeLayout relativeLayout = new RelativeLayout(this);
                        relativeLayout.SetMinimumWidth(300);


                        Button btn = new Button(this);
                        // The dam id doubles as the view id, so the click handler can read it back
                        // from btn.Id.
                        btn.Id = item.Id;
                        btn.Click += (param, eventArgs) =>
                        {
                            LoggerServer.DamId = btn.Id;
                        };
                        btn.SetTextColor(new Color(150, 150, 150));
                        btn.Text = item.Name;
                        btn.SetWidth(200);
                        btn.SetHeight(50);
                        relativeLayout.AddView(btn);

                        linearLayout.AddView(relativeLayout);
                    }
                });
            }).Start();
        }

        private LoggerModel[] GetLoggerList()
        {
            // LoggerURL ends with "Dam/", so the token becomes the last path segment.
            string url = $"{LoggerServer.LoggerURL}{LoggerServer.Token}";
            try
            {
                var items = Helper.GetResponse<IEnumerable<LoggerModel>>(url);
                return items.ToArray();
            }
            catch
            {
                // On any failure the login screen is opened, and an empty array is returned so the
                // caller's loop adds nothing.
                StartActivity(new Intent(this, typeof(MainActivity)));
                return new LoggerModel[0];
            }
        }
    }
}
