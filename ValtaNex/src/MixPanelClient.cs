/*
 * Sends usage events to Mixpanel through one shared instance that Instance creates lazily.
 * SetupClient must run first: it builds the client and sets the library's global JSON, error-log
 * and HTTP hooks. Until it runs, _client is null and Track, timeEvent and AddUser do nothing. Each
 * event carries the platform name, and when Settings.DidLogIn is true it also carries the UserId
 * of the user read from Database. The public string constants hold event names for callers to pass
 * in.
 */
using System;
using System.Threading.Tasks;
using Mixpanel;
using Newtonsoft.Json;
using ValtaNex.Helpers;

namespace ValtaNex
{
    public class MixPanelClient
    {
        /// <summary>
        /// Null until SetupClient runs; every tracking method checks it first.
        /// </summary>
        IMixpanelClient _client; //Instance

        /// <summary>
        /// Guards the lazy creation of instance so that two threads cannot each build one.
        /// </summary>
        private static readonly object padlock = new object();
        private static MixPanelClient instance = null;

        //Monitored events.
        public static readonly string OPENED_APP = "Opened the app";
		public static readonly string CLOSED_APP = "Closed the app";		
        public static readonly string OPENED_LEXICON = "Opened lexicon";
        public static readonly string OPENED_PROFILE = "Opened profile";
        public static readonly string OPENED_SANK_RULES = "Opened sankerules";
        public static readonly string OPENED_RECIPE = "Opened recipe";
        public static readonly string OPENED_LANDSCAPE = "Opened landscape";        
        public static readonly string OPENED_HOME = "Opened home";        
        public static readonly string OPENED_INGREDIENT = "Opened ingredient";
        public static readonly string OPENED_MORE = "Opened more";
        public static readonly string OPENED_INTRO = "Opened intro";
        public static readonly string TIME_SPENT = "Time spent in app";
        

        //PUBLIC METHODS

        public static MixPanelClient Instance
        {
            // Takes the lock on every read, not only the first, so the null check and the creation
            // happen as one step.
            get
            {
                //Thread SAFE Singleton
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new MixPanelClient ();
                    }
                    return instance;
                }
            }
        }

        internal void LogMixpanelErrors (string message, Exception exception)
        {
            Console.WriteLine ("Message " + message);
            Console.WriteLine ("Exception " + exception);
        }

        /// <summary>
        /// Calling this again replaces _client and reassigns the same global hooks.
        /// </summary>
        internal void SetupClient ()
        {
            //Initialize when your app starts so it's ready when you want to record events
            _client = new MixpanelClient ("YOUR_MIXPANEL_TOKEN");

            // MixpanelConfig.Global is process-wide, so these hooks apply to every Mixpanel
            // client, not only _client.
            MixpanelConfig.Global.SerializeJsonFn = JsonConvert.SerializeObject;
            MixpanelConfig.Global.ErrorLogFn = LogMixpanelErrors;
            // Posts the event body to the given URL and hands the library a bool saying whether it
            // was accepted.
            MixpanelConfig.Global.AsyncHttpPostFn = async (url, stringContent) =>
            {
                using (var client = new System.Net.Http.HttpClient())
                {
                    var response = await client.PostAsync (url, new System.Net.Http.StringContent (stringContent));
                    System.Console.WriteLine ("Mesage: " + response);
                    // A non-success status reports false without reading the body; otherwise only
                    // a body of exactly "1" counts as accepted, so "0" or any other text gives
                    // false.
                    if (!response.IsSuccessStatusCode)
                        return false;
                    var content = await response.Content.ReadAsStringAsync ();
                    return content == "1";
                }
            };
        }

        internal async Task Track (string titleForTracking)
        {
            if (_client != null)
            {
                string _platform = AppInfoHelper.GetPlatform ();
                // Logged-in users get their UserId attached, which costs one database read per
                // event; others send the platform only.
                if (Settings.DidLogIn)
                {
                    UserInfo _user = await Database.Instance.GetUser ();

                    //Track Event
                    await _client.TrackAsync (titleForTracking, new
                    {
                        UserId = _user.UserId,
                        Platform = _platform,
                    });
                }
                else
                {
                    await _client.TrackAsync (titleForTracking, new
                    {
                        Platform = _platform,
                    });
                }
            }
        }

        /// <summary>
        /// Follows the same flow as Track, and passes the duration through unchanged as text.
        /// </summary>
        internal async Task timeEvent (string titleForTracking, string duration)
        {
            if (_client != null)
            {
                string _platform = AppInfoHelper.GetPlatform ();
                if (Settings.DidLogIn)
                {
                    UserInfo _user = await Database.Instance.GetUser ();
                    //Track Event
                    await _client.TrackAsync (titleForTracking, new
                    {
                        UserId = _user.UserId,
                        Platform = _platform,
                        Duration = duration
                    });
                }
                else
                {
                    await _client.TrackAsync (titleForTracking,
                            new
                            {
                                Platform = _platform,
                                Duration = duration
                            });
                }
            }
        }




        /// <summary>
        /// Runs only when the client exists and the user is logged in; LastLogin takes the local
        /// time of this call.
        /// </summary>
        internal void AddUser (UserInfo _user)
        {
            if (_client != null && Settings.DidLogIn)
            {
                _client.PeopleSetAsync (new
                {
                    UserId = _user.UserId,
                    Name			= _user.Data.Name,				//Special Mixpanel mapping key
                    LastLogin		= DateTime.Now,					//Special Mixpanel mapping key
                    Email			= _user.Data.Email				//Special Mixpanel mapping key
                });
            }
        }
    }
}
