/*
 * Walks a first start from the splash, through the adult app choice, the intro and the disclaimer,
 * to the user choice screen. Each Do returns the new screen's dump for the assertions to check.
 */
using ValtaNex.Helpers;
using Xunit;

namespace ValtaNex.Tests
{
    // The app on the stand-in device, driven by the same commands a person types at the launcher.
    public class DeviceTests : DeviceTest
    {
        [Fact]
        public void FirstStartGoesFromTheSplashThroughTheAdultIntroToTheUserChoice()
        {
            // Logged out with terms not agreed, the start takes the first-run path.
            Settings.DidLogIn = false;
            Settings.TermsAgreed = false;

            Assert.StartsWith("SplashActivity\n", Start());

            var choose = Do("screen");
            Assert.StartsWith("ChooseAppActivity\n", choose);
            Assert.Contains("adult_app_layout LinearLayout *", choose);

            var intro = Do("tap adult_app_layout");
            Assert.StartsWith("IntroActivity\n", intro);
            Assert.Contains("skip_button Button", intro);

            var disclaimer = Do("tap skip_button");
            Assert.Contains("agree Button", disclaimer);

            var choice = Do("tap agree");
            Assert.StartsWith("UserChoiceActivity\n", choice);
            Assert.Contains("signupbutton Button", choice);
            Assert.True(Settings.TermsAgreed);
            // No dump from the four screens may contain a line starting with "! ".
            Assert.DoesNotContain("\n! ", choose + intro + disclaimer + choice);
        }
    }
}
