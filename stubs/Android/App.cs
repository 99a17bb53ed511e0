// Stand-in for Android's activities, intents and progress dialog, run by the stand-in device (Device.cs).
using System;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
    }

    public class Activity : Context
    {
        internal View ContentView;
        internal ProgressDialog Dialog;

        public LayoutInflater LayoutInflater { get; } = new LayoutInflater();

        protected virtual void OnCreate(Bundle bundle) { }

        internal void Create() => OnCreate(null);

        public void SetContentView(int layoutResID) => ContentView = LayoutInflater.Inflate(layoutResID, null);

        public T FindViewById<T>(int id) where T : View => ContentView.FindViewById<T>(id);

        public void StartActivity(Intent intent) => Device.Start(intent.ActivityType);

        /// <summary>
        /// Always queues the action, while Android runs it at once when called on the UI thread.
        /// </summary>
        public void RunOnUiThread(Action action) => Device.Post(action);
    }

    public class ProgressDialog
    {
        internal string Message;
        internal bool Showing = true;

        /// <summary>
        /// The title and indeterminate arguments are ignored, while Android shows the title.
        /// </summary>
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate) =>
            ((Activity)context).Dialog = new ProgressDialog { Message = message };

        public void Hide() => Showing = false;
    }
}

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Content
{
    public class Context { }

    public class Intent(Context packageContext, Type type)
    {
        internal Type ActivityType => type;
    }
}
