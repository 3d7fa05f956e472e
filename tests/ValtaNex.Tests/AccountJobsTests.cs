/*
 * Drives the app's account flows end to end through the DeviceTest helpers. Start launches the
 * app, Do sends one UI command such as tap, type, done, back or menu, and Query runs an async
 * data-layer or database call to completion. Do returns the resulting screen as text whose first
 * line names the activity. Each test first sets a known state by logging out, setting Settings
 * flags or signing up a fresh account. It then walks the screens and checks both the rendered text
 * and what Settings holds, and several tests end with LogOut so the next one starts logged out.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using Flurl.Http;
using ValtaNex.Helpers;
using ValtaNex.Models;
using Xunit;

namespace ValtaNex.Tests
{
    // Accounts on the device: launch routing, sign up, log in, forgot password, skip, the child's school sign-in and quiz,
    // log out and an expired session.
    public class AccountJobsTests : DeviceTest
    {
        /// <summary>
        /// A fresh GUID in the address means each call yields an email that no other test has
        /// registered, so sign-ups collide only when a test reuses the value on purpose.
        /// </summary>
        static string NewEmail() => $"ida{Guid.NewGuid():N}@example.dk";

        /// <summary>
        /// Query needs a result, so these wrappers return 0 from calls that give none. The data
        /// layer is used instead of the screens, so this works whatever screen the app is on.
        /// </summary>
        static void LogOut() => Query(async () => { await Datalayer.Instance.LogOut(); return 0; });

        /// <summary>
        /// Every account gets the password hemmelig, which the login test types later and which the
        /// forgot-password test checks never appears in a URL or in settings.json.
        /// </summary>
        static void SignUp(string email) => Query(async () => { await Datalayer.Instance.CreateUser("Ida", email, "hemmelig", false); return 0; });

        /// <summary>
        /// Counts the rows of T's local table. The new() constraint is what sqlite-net's
        /// Table&lt;T&gt; requires.
        /// </summary>
        static int Count<T>() where T : new() => Query(() => Database.Instance.Connection.Table<T>().CountAsync());

        // Logged out with the terms agreed: the start opens the main screen, whose person icon leads to the user choice.
        static string UserChoice()
        {
            LogOut();
            Settings.TermsAgreed = true;
            Start();
            // "screen" reads the current screen without acting on it, so the routing done by Start
            // can be checked.
            Assert.StartsWith("MainActivity\n", Do("screen"));
            Assert.StartsWith("ChooseAppActivity\n", Do("menu toolbar_item_main"));
            // Callers expect this to be UserChoiceActivity, which holds the signup and login
            // buttons.
            return Do("tap adult_app_layout");
        }

        [Fact]
        public void SplashSyncsEveryFeedAndRoutesByLoginOrTerms()
        {
            // Logged out with the terms not agreed, the start goes through the splash, and tapping
            // it leads to ChooseApp rather than Main.
            LogOut();
            Settings.TermsAgreed = false;
            // A feed whose stored hash is unchanged is not imported again; the splash's sync below imports it afresh.
            Query(async () => { await Database.Instance.Truncate<Ingredient>(); await Datalayer.Instance.GetIngredients(); return 0; });
            Assert.Empty(Query(() => Database.Instance.GetIngredients()));
            // Dropping every stored hash makes the splash's sync import each feed. Afterwards
            // there are seven hashes, one per feed, and the six seeded ingredients are back.
            Query(async () => { await Database.Instance.Truncate<ResponseHash>(); return 0; });
            Assert.StartsWith("SplashActivity\n", Start());
            var choose = Do("tap splashlayout");
            Assert.StartsWith("ChooseAppActivity\n", choose);
            // No line of the screen text may begin with "! ", the same check that ContentJobsTests
            // calls NoCrash.
            Assert.DoesNotContain("\n! ", choose);
            Assert.Equal(6, Query(() => Database.Instance.GetIngredients()).Count);
            Assert.Equal(7, Count<ResponseHash>());

            // With the terms agreed, even a logged-out start lands on Main, and a freshly
            // signed-up user does too.
            Settings.TermsAgreed = true;
            Start();
            Assert.StartsWith("MainActivity\n", Do("screen"));

            LogOut();
            SignUp(NewEmail());
            Start();
            Assert.StartsWith("MainActivity\n", Do("screen"));
            LogOut();
        }

        [Fact]
        public void SignUpSendsNothingWhenBlankShowsTheServersMessageForATakenEmailThenLogsIn()
        {
            // Registering this address first makes the later sign-up with it fail with the
            // server's own message.
            var taken = NewEmail();
            SignUp(taken);
            var choice = UserChoice();
            Assert.StartsWith("UserChoiceActivity\n", choice);
            // The first tap opens the signup form from the user choice. The second tap, with every
            // field still blank, must leave the form open.
            Do("tap signupbutton");
            Assert.StartsWith("SignupActivity\n", Do("tap signupbutton"));
            Assert.StartsWith("TermsActivity\n", Do("tap readterms"));
            // The terms link opens TermsActivity, and back returns to the form before the fields
            // are typed.
            Do("back");
            Do("type name Ida");
            Do("type email " + taken);
            Do("type password hemmelig");
            // The taken email brings up a dialog with the server's text. After ok, only the email
            // is retyped, and the sign-up then succeeds with the name and password typed earlier.
            Assert.Contains("text TextView \"Der findes allerede en bruger med den e-mail.\"", Do("tap signupbutton"));
            Do("tap ok");

            var email = NewEmail();
            Do("type email " + email);
            Assert.Contains("checkbox CheckBox [x]", Do("tap checkbox"));
            var main = Do("tap signupbutton");
            Assert.StartsWith("MainActivity\n", main);
            // A successful sign-up lands on Main with a confirmation HUD and stores the login flag
            // and the user's email in Settings.
            Assert.Contains("~ HUD \"Din bruger er oprettet\" ✓", main);
            Assert.True(Settings.DidLogIn);
            Assert.Equal(email, Settings.UserInfo.Data.Email);
            LogOut();
        }

        [Fact]
        public void ForgotPasswordThenWrongAndRightPasswordLogIn()
        {
            // Every URL the app asks for; the password goes in the request body, never in a URL.
            var urls = new ConcurrentQueue<string>();
            // BeforeCall runs before each request is sent, so the queue records every URL. A
            // ConcurrentQueue is used because calls may complete on other threads.
            FlurlHttp.GlobalSettings.BeforeCall = call => urls.Enqueue(call.FlurlRequest.Url.ToString());
            try
            {
                LogInAfterForgettingThePassword();
            }
            finally
            {
                // Resetting in finally keeps the hook from reaching later tests even when an
                // assertion inside fails.
                FlurlHttp.GlobalSettings.BeforeCall = null;
            }
            // /User/Create comes from SignUp and /User/Login from the final login, so both must
            // have been recorded.
            Assert.Contains(urls, u => u.Contains("/User/Create"));
            Assert.Contains(urls, u => u.Contains("/User/Login"));
            Assert.DoesNotContain(urls, u => u.Contains("hemmelig"));
        }

        static void LogInAfterForgettingThePassword()
        {
            var email = NewEmail();
            SignUp(email);
            UserChoice();
            Do("tap LoginButton");
            Do("type email " + email);
            // Tapping forgot-login carries the email already typed on the login screen into the
            // forgot-password field.
            Assert.Contains($"forgotpassword_email EditText \"{email}\"", Do("tap forgotlogin"));
            Do("type forgotpassword_email ukendt@example.dk");
            // done submits the field as its keyboard action would. An address with no account
            // comes back as an error dialog.
            Assert.Contains("text TextView \"Der findes ingen bruger med den e-mail.\"", Do("done forgotpassword_email"));
            Do("tap ok");
            Do("type forgotpassword_email " + email);
            // A known address returns to the login screen with the email still filled in and a HUD
            // asking the user to check their mail.
            var login = Do("done forgotpassword_email");
            Assert.StartsWith("LoginActivity\n", login);
            Assert.Contains($"email EditText \"{email}\"", login);
            Assert.Contains("~ HUD \"Tjek din e-mail\" ✓", login);

            Do("type password forkert");
            // A wrong password shows the error dialog and leaves DidLogIn false. After ok, the
            // right password, submitted with the field's done action, logs in.
            Assert.Contains("text TextView \"Forkert e-mail eller adgangskode.\"", Do("tap LoginButton"));
            Assert.False(Settings.DidLogIn);
            Do("tap ok");
            Do("type password hemmelig");
            Assert.StartsWith("MainActivity\n", Do("done password"));
            Assert.True(Settings.DidLogIn);
            Assert.Equal("Ida", Settings.UserInfo.Data.Name);
            // The app's stored settings hold no password.
            Assert.DoesNotContain("hemmelig", File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "settings.json")));
            LogOut();
        }

        [Fact]
        public void SkipFromEveryAccountScreenAndLoginOnlyActionsOfferTheChooseAppScreen()
        {
            // Each entry is a newline-separated series of steps from the user choice to one
            // account screen: no steps for the choice itself, then signup, login, and
            // forgot-password reached through login.
            foreach (var path in new[] { "", "tap signupbutton", "tap LoginButton", "tap LoginButton\ntap forgotlogin" })
            {
                UserChoice();
                foreach (var step in path.Split('\n', StringSplitOptions.RemoveEmptyEntries))
                {
                    Do(step);
                }
                // The forgot-password screen names its skip view differently, while every other
                // screen calls it skip.
                var skip = path.EndsWith("forgotlogin") ? "textview_forgotpassword_skip" : "skip";
                Assert.StartsWith("MainActivity\n", Do("tap " + skip));
            }
            // After skipping, the user is logged out. On an ingredient, bookmark then opens a
            // UserDialog, and sank offers go_to_details, which leads to the ChooseApp screen.
            Do("tap \"Ramsløg\"");
            Assert.Contains("dialog UserDialog", Do("tap bookmark_button"));
            Do("back");
            Assert.Contains("go_to_details Button", Do("tap sank_button"));
            Assert.StartsWith("ChooseAppActivity\n", Do("tap go_to_details"));
        }

        [Fact]
        public void ChildSignsInAtSchoolGetsChildContentAndTakesTheQuiz()
        {
            LogOut();
            // Clearing the terms makes the start open ChooseApp, and clearing the quiz flag lets
            // the assertion at the end show that finishing the quiz sets it again.
            Settings.TermsAgreed = false;
            Settings.CompletedQuiz = false;
            try
            {
                Start();
                Assert.StartsWith("ChooseAppActivity\n", Do("screen"));
                Assert.Contains("headline_textview TextView \"Hej sanker!\"", Do("tap child_app_layout"));
                // Choosing the child app sets ContentType to CHILD, which is what filters the home
                // feed checked at the end.
                Assert.Equal(Settings.ContentTypes.CHILD, Settings.ContentType);

                // tab selects the intro's tab at index 3, whose done button starts the quiz.
                Assert.Contains("childready_doneButton Button", Do("tab intro_tablayout 3"));
                Assert.Contains("quiz_headline TextView \"Spørgsmål 1/5\"", Do("tap childready_doneButton"));
                // button1 is right for question 1 and wrong for question 2, so both result
                // headlines are seen. The loop then answers questions 3 to 5.
                Assert.Contains("result_headline TextView \"Rigtigt!\"", Do("tap button1"));
                Assert.Contains("quiz_headline TextView \"Spørgsmål 2/5\"", Do("tap button_continue"));
                var wrong = Do("tap button1");
                Assert.Contains("result_headline TextView \"Forkert!\"", wrong);
                Assert.Contains("result_text TextView \"Du skal lade den være.", wrong);
                foreach (var answer in new[] { "button3", "button1", "button2" })
                {
                    Do("tap button_continue");
                    Do("tap " + answer);
                }
                // After the fifth answer, continue shows a finish button instead of a sixth
                // question.
                Assert.Contains("button_finish Button", Do("tap button_continue"));
                // The child's home feed: the child row and none of the adult-only rows.
                var home = Do("tap button_finish");
                Assert.StartsWith("MainActivity\n", home);
                Assert.Contains("title TextView \"Smag på brændenælden\"", home);
                Assert.DoesNotContain("Madlavning med vilde urter", home);
                Assert.DoesNotContain("Svampe A-Å", home);
                Assert.True(Settings.CompletedQuiz);
            }
            finally
            {
                LogOut();
            }
        }

        [Fact]
        public void LogOutEmptiesTheUserTablesAndRestartsAtTheChooseAppScreen()
        {
            LogOut();
            SignUp(NewEmail());
            // The bookmark is made through the data layer with only ID set, and the count below
            // shows it reached the local table before logging out.
            Query(async () => { await Datalayer.Instance.CreateBookmark(new Recipe { ID = 1 }); return 0; });
            Start();
            Do("screen");
            Assert.Equal(1, Count<Bookmark>());
            Do("menu toolbar_item_main");
            Do("menu action_edit_profile");
            // Logging out from the profile asks for confirmation first, and confirm_button carries
            // it out.
            Assert.Contains("message TextView \"Vil du logge ud?\"", Do("tap profile_logout_btn"));
            var choose = Do("tap confirm_button");
            Assert.StartsWith("ChooseAppActivity\n", choose);
            // The logout clears the login flag, the agreed terms and the token, and empties the
            // bookmark, sanked-item and badge tables.
            Assert.False(Settings.DidLogIn || Settings.TermsAgreed);
            Assert.Null(Settings.UserToken);
            Assert.Equal(0, Count<Bookmark>() + Count<UserInfo.UserInfoData.SankedItem>() + Count<UserInfo.UserInfoData.Badge>());
        }

        [Fact]
        public void ExpiredSessionLogsOutAndShowsTheUnauthorizedDialog()
        {
            LogOut();
            SignUp(NewEmail());
            Start();
            Do("screen");
            Do("tap \"Ramsløg\"");
            // The server has dropped the session.
            Settings.UserToken = "udløbet";
            // The bookmark tap sends the replaced token, and the app reacts to the refusal by
            // logging out and showing its unauthorized dialog. DidLogIn therefore turns false.
            Assert.Contains("text TextView \"Forkert e-mail eller kodeord.\"", Do("tap bookmark_button"));
            Assert.False(Settings.DidLogIn);
        }
    }
}
