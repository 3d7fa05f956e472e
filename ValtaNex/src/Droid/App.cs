/*
 * Sets up the Android application process: on creation it logs an app-open event, picks Danish or
 * English from the device locale, and initializes analytics, crash reporting and the default font;
 * when the UI is hidden it stops the stopwatch shared through BaseActivity and reports the elapsed
 * time and a close event.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Calligraphy;
using FabricSdk;
using Flurry.Analytics;


namespace ValtaNex.Droid
{
    [Application]
    public class App : Application
    {
        /// <summary>
        /// Xamarin needs this JNI handle constructor to wrap the instance Android creates.
        /// </summary>
        public App(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public async override void OnCreate()
        {
            base.OnCreate();

            MixPanelClient.Instance.SetupClient();
            MixPanelClient.Instance.Track(MixPanelClient.OPENED_APP);

            // ISO3Language is a three-letter code, so only Danish locales report "dan"; every
            // other locale falls back to English.
            if (Java.Util.Locale.Default.ISO3Language.Equals("dan"))
            {
                Helpers.Settings.Language = Helpers.Settings.AvailableLanguages.DANISH;
            }
            else
            {
                Helpers.Settings.Language = Helpers.Settings.AvailableLanguages.ENGLISH;
            }

            FlurryAgent.Init(this, "YOUR_FLURRY_API_KEY");

            Fabric.Instance.Debug = true;
            Fabric.Instance.Initialize(this);


            CalligraphyConfig.InitDefault(new CalligraphyConfig.Builder()
            .SetDefaultFontPath("Fonts/BrandonText-Regular.otf")
            .SetFontAttrId(Resource.Attribute.fontPath)
            .Build());
        }

        public async override void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
            base.OnTrimMemory(level);

            // UiHidden fires when all of the app's UI goes to the background, so the timing covers
            // the visible session.
            if (level == TrimMemory.UiHidden)
            {
                BaseActivity.watch.Stop();
                var timeSpent = BaseActivity.watch.Elapsed.ToString();
                await MixPanelClient.Instance.timeEvent(MixPanelClient.TIME_SPENT, timeSpent);
                await MixPanelClient.Instance.Track(MixPanelClient.CLOSED_APP);
            }
        }
    }
}
