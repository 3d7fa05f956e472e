using System.Threading;
using System.Threading.Tasks;
using Android.App;
using ValtaNex.Droid;
using ValtaNex.Helpers;
using Xunit;

namespace ValtaNex.Tests
{
    // The app on the stand-in device, driven by the same commands a person types at the launcher.
    public class DeviceTests
    {
        [Fact]
        public async Task FirstStartGoesFromTheSplashThroughTheAdultIntroToTheUserChoice()
        {
            await TestEnv.Db();
            Settings.DidLogIn = false;
            Settings.TermsAgreed = false;
            var context = SynchronizationContext.Current;
            try
            {
                Device.Start(typeof(Resource).Assembly, typeof(Resource));
                Assert.StartsWith("SplashActivity\n", Device.Screen());

                var choose = Device.Command("screen");
                Assert.StartsWith("ChooseAppActivity\n", choose);
                Assert.Contains("adult_app_layout LinearLayout *", choose);

                var intro = Device.Command("tap adult_app_layout");
                Assert.StartsWith("IntroActivity\n", intro);
                Assert.Contains("skip_button Button", intro);

                var disclaimer = Device.Command("tap skip_button");
                Assert.Contains("agree Button", disclaimer);

                var choice = Device.Command("tap agree");
                Assert.StartsWith("UserChoiceActivity\n", choice);
                Assert.Contains("signupbutton Button", choice);
                Assert.True(Settings.TermsAgreed);
                Assert.DoesNotContain("\n! ", choose + intro + disclaimer + choice);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }
    }
}
