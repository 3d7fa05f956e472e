/*
 * Wraps the app's HTTP API behind one lazily created singleton. Account calls (create, login,
 * update, forgotten password, bookmarks, sanked items) run through TryApiRequest, which turns
 * Flurl failures into the nested DatalayerException subtypes the UI catches. Content fetches
 * (biotopes, places, recipes, news, featured content, lexicon, ingredients, events) log errors
 * instead and return whatever they managed to build. Most content fetches follow one pattern:
 * download JSON, check its response_hash with DatabaseHelper.ShouldUpdate, then truncate the local
 * tables, rewrite them in one transaction, notify listeners and record the hash. Every request
 * starts from BaseParameters, which is rebuilt from Helpers.Settings on each use, so a login or
 * logout applies to the very next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ValtaNex.Models;
using Newtonsoft.Json;
using Flurl.Http.Content;
using Flurl;
using Plugin.Connectivity;
using Flurl.Http;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using ValtaNex.Helpers;

namespace ValtaNex
{
	public class Datalayer
	{
		/// <summary>
		/// Common base for every failure TryApiRequest raises, so a caller can catch this one type
		/// and show feedback.
		/// </summary>
		public class DatalayerException : Exception {
			public DatalayerException () : base () {
				
			}
		}

		/// <summary>
		/// Carries text meant to be shown to the user, either from the server's errorMessage field
		/// or from FlurlHttpExceptionHelper.
		/// </summary>
		public class ErrorMessageException : DatalayerException {
			public string ErrorMessage { get; private set; }

			public ErrorMessageException (string ErrorMessage) : base () {
				this.ErrorMessage = ErrorMessage;
			}
		}

		/// <summary>
		/// Inside Datalayer this nested name hides System.TimeoutException, so the unqualified
		/// TimeoutException in TryApiRequest means this type.
		/// </summary>
		public class TimeoutException : DatalayerException {
			public TimeoutException () : base () {

			}
		}

		/// <summary>
		/// Raised after a 401 reply, and only after LogOut has already cleared the stored session.
		/// </summary>
		public class UnauthorizedException : DatalayerException {
			public UnauthorizedException() : base() {
				
			}
		}

		/// <summary>
		/// Raised when isOfflineException classifies a failure as a lack of network; GetUser
		/// catches it and falls back to the local copy.
		/// </summary>
		public class OfflineException : DatalayerException {
			public OfflineException () {

			}
		}

		/// <summary>
		/// Read once, when the type is initialised; the environment variable wins, and the literal
		/// is used only when the variable is unset.
		/// </summary>
		public static readonly string BaseUrl = Environment.GetEnvironmentVariable("VALTANEX_BASE_URL") ?? "https://foraging.example";

		/// <summary>
		/// Every endpoint below is built as this value plus a path, so BaseUrl "X" gives request
		/// paths such as "X/api/User/Sank/7".
		/// </summary>
		static readonly string ApiBaseUrl = string.Format("{0}/api", BaseUrl);
		/// <summary>
		/// Sent as access_token on every request through BaseParameters.
		/// </summary>
		static readonly string Token = "YOUR_API_ACCESS_TOKEN";

		#region == Singelton ==
		/// <summary>
		/// Guards the check-and-create in Instance, so two threads that hit it at the same moment
		/// cannot build two instances or configure Flurl twice.
		/// </summary>
		readonly static object padlock = new object();

		static Datalayer instance = null;

		public static Datalayer Instance
		{
			get
			{
				lock (padlock)
				{
					if (instance == null)
					{
						instance = new Datalayer();
						// Runs only on first access, because it sits inside the null check. It
						// changes Flurl's global settings, so it affects every Flurl call in the
						// process, not just those in this class.
						Flurl.Http.FlurlHttp.Configure(c => {
							// Default timeout for all requests unless overwritten
							c.Timeout = TimeSpan.FromSeconds(30);

							// Throw by default at all non-2xx responses
							c.AllowedHttpStatusRange = "200-299";
							// ModernHttpClientFactory supplies the HttpClient used for every Flurl
							// request once this configuration has run.
							c.HttpClientFactory = new ModernHttpClientFactory();
						});
					}
					return instance;
				}
			}
		}
		#endregion

		/// <summary>
		/// Private, so Instance is the only way to get an object, and therefore the only path that
		/// applies the Flurl configuration above.
		/// </summary>
		private Datalayer () {
		}

		/// <summary>
		/// Builds a new list on every read, so language and content type always reflect the current
		/// Settings values rather than those at startup.
		/// </summary>
		IEnumerable<ParameterModel> BaseParameters {
			get {
				return new List<ParameterModel> {
					new ParameterModel ("access_token", Token),
					new ParameterModel ("contentrequested", GetAPIContentType()),
					new ParameterModel ("language", GetAPILanguage())
				};
			}
		}

		/// <summary>
		/// Adds the logged-in user's id and token to the base set. Because Settings is read on each
		/// access, a call made right after LoginUser or CreateUser already carries the new
		/// credentials.
		/// </summary>
		IEnumerable<ParameterModel> AuthorizedParameters {
			get {
				return BaseParameters.Concat (new List<ParameterModel> {
					new ParameterModel ("user_id", Helpers.Settings.UserID),
					new ParameterModel ("user_token", Helpers.Settings.UserToken)
				});
			}
		}

		/// <summary>
		/// Tries to make an API request, and automatically handles the output
		/// May raise an ErrorMessageException, a TimeoutException, an OfflineException or an UnauthorizedException, which must be caught to show feedback to the user
		/// </summary>
		/// <param name="apiRequester">API requester.</param>
		async Task TryApiRequest (Func<Task> apiRequester) {
			// Funnels into the generic overload with a dummy result, so both forms share exactly
			// the same exception mapping.
			await TryApiRequest<object> (async () => {
				await apiRequester.Invoke();

				return new object ();
			});
		}

		/// <summary>
		/// Any language other than ENGLISH, including values added later, falls through to "da_DK".
		/// </summary>
		string GetAPILanguage () {
			if (Helpers.Settings.Language == Helpers.Settings.AvailableLanguages.ENGLISH) {
				return "en_GB";
			} else {
				return "da_DK";
			}
		}

		/// <summary>
		/// Any content type other than ADULT is sent as "child".
		/// </summary>
		string GetAPIContentType () {
			if (Helpers.Settings.ContentType == Helpers.Settings.ContentTypes.ADULT) {
				return "adult";
			} else {
				return "child";
			}
		}

		/// <summary>
		/// Runs the request and converts Flurl failures into DatalayerException subtypes.
		/// Exceptions that are not Flurl ones, including DatalayerExceptions thrown by a nested
		/// TryApiRequest such as LoginUser inside UpdateUser, pass through unchanged because
		/// neither catch matches them.
		/// </summary>
		async Task<Output> TryApiRequest<Output> (Func<Task<Output>> apiRequester) {
			try {
				return await apiRequester.Invoke();
			} catch (FlurlHttpTimeoutException) {
				// Flurl.Http.FlurlHttpTimeoutException: Call timed out after 10 seconds. ---> System.Threading.Tasks.TaskCanceledException:
				// The task was canceled.
				throw new TimeoutException ();
			} catch (FlurlHttpException ex) {
				// The offline check comes before the status switch. As a result, a reply with a
				// status code still becomes OfflineException when the connectivity plugin reports
				// no connection.
				if (isOfflineException (ex)) {
					// Flurl.Http.FlurlHttpException: Call failed. A connection attempt failed because the connected party did not properly
					// respond after a period of time, or established connection failed because connected host has failed to respond  --->
					// System.Net.Sockets.SocketException: A connection attempt failed because the connected party did not properly respond
					// after a period of time, or established connection failed because connected host has failed to respond
					throw new OfflineException ();
				} else if (ex.Call.Response != null) {
					// 401 unauthorized:
					// Flurl.Http.FlurlHttpException: Call failed. The remote server returned an error: (401) Unauthorized. --->
					// System.Net.WebException: The remote server returned an error: (401) Unauthorized.
					switch (ex.Call.Response.StatusCode) {
					// The session is cleared before the exception leaves, so by the time a caller
					// catches UnauthorizedException the app is already logged out.
					case HttpStatusCode.Unauthorized: // 401
						await LogOut ();
						throw new UnauthorizedException ();
					// A 500 gets a fixed user-facing message. Any other status falls out of the
					// switch to the generic parse below.
					case HttpStatusCode.InternalServerError: // 500
						throw new ErrorMessageException ("Der skete en fejl på serveren.");
					}
				}

				// IOExceptions
				throw new ErrorMessageException (FlurlHttpExceptionHelper.UserFriendlyError (FlurlHttpExceptionHelper.ParseError (ex).Item2));
			}
		}

		/// <summary>
		/// The server delete comes first. If it throws, the local row stays and no notification is
		/// sent, so the local copy only ever drops items the server accepted deleting.
		/// </summary>
		internal async Task DeleteSankedItem (UserInfo.UserInfoData.SankedItem sankedItem) {
			await TryApiRequest (async () => {
				// Delete from API
				var url = ParameterHelper.MakeUrlWithParameters ($"{ApiBaseUrl}" + $"/User/Sank/{sankedItem.SankId}", AuthorizedParameters);
				await url.DeleteAsync ();

				// Delete from local DB
				await Database.Instance.DeleteAsync (sankedItem);

				// Notify via database
				Database.Instance.NotifyTypesUpdated (new HashSet<Type> { typeof (UserInfo.UserInfoData.SankedItem) });
			});
		}

		/// <summary>
		/// Decides by looking at the innermost exception from GetBaseException. An unreachable
		/// network or a failed DNS lookup counts as offline. Failing both of those, the
		/// connectivity plugin has the final say.
		/// </summary>
		bool isOfflineException(FlurlHttpException ex) {
			Exception exception = ex.GetBaseException ();
			if (exception is SocketException && ((SocketException)exception).SocketErrorCode == SocketError.NetworkUnreachable) {
				return true;
			} else if (
					exception is WebException &&
					((WebException)exception).Status == WebExceptionStatus.NameResolutionFailure) {
				return true;
			} else if (!CrossConnectivity.Current.IsConnected) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Posts a new sanked item as form fields. images and location are sent as JSON strings; a
		/// null location is serialised by Newtonsoft as the text "null".
		/// </summary>
		internal async Task SankIngredient (int ingredientID, string note, IEnumerable<string> images, UserInfo.UserInfoData.SankedItem.SankedItemLocation location = null)
		{
			await TryApiRequest (async () =>
				{
					var url = $"{ApiBaseUrl}" + $"/User/Sank/{ingredientID}";

					// The Aggregate only turns each ParameterModel into a key/value pair in order;
					// the result is the same as a Select.
					var parameters = new BigFormUrlEncodedContent(
						AuthorizedParameters.Concat(new []
							{
								new ParameterModel("images", JsonConvert.SerializeObject(images)),
								new ParameterModel("location", JsonConvert.SerializeObject(location)),
								new ParameterModel("note", note)
							}
						).Aggregate(
							new List<KeyValuePair<string, string>>(), 
							(pairs, parameter) => 
								{
									pairs.Add(new KeyValuePair<string, string>(parameter.Parameter, parameter.Value));
									return pairs;
								}
						)
					);
						
					await url.PostAsync(parameters);
					// The new item is not inserted locally here. Instead, the fresh user fetch is
					// what brings it into the database through RefreshUser.
					await GetUser();
				});
		}

		/// <summary>
		/// profile_image, name and email are always sent. newpassword is added only when a
		/// non-blank password is given, so an empty or whitespace password leaves the password
		/// unchanged.
		/// </summary>
		internal async Task UpdateUser (string name, string email, string password, string image) {
			await TryApiRequest (async () =>
				{
					var url = $"{ApiBaseUrl}" + $"/User/Update";

					var _params = AuthorizedParameters.Concat(new ParameterModel[]
						{
							new ParameterModel("profile_image", image),
							new ParameterModel("name", name),
							new ParameterModel("email", email)
						});

					if (!string.IsNullOrWhiteSpace(password)) {
						_params = _params.Concat(new ParameterModel[]
						{
							new ParameterModel("newpassword", password)
						});
					}
						
					var parameters = new BigFormUrlEncodedContent(
						_params.Aggregate(
							new List<KeyValuePair<string, string>>(), 
							(pairs, parameter) => 
								{
									pairs.Add(new KeyValuePair<string, string>(parameter.Parameter, parameter.Value));
									return pairs;
								}
						)
					);
						
					await url.PostAsync(parameters);

					// Settings are updated only after the post succeeds. A failed post throws
					// first and leaves the stored email untouched.
					Helpers.Settings.Email = email;
					if (!string.IsNullOrWhiteSpace(password)) {
						Helpers.Settings.Password = password;
						// Logs in again with the new password so that the stored token matches.
						// Any failure there is already mapped by LoginUser's own TryApiRequest.
						await LoginUser (email, password);
					}
					
					Database.Instance.NotifyTypesUpdated(new HashSet<Type> { typeof (UserInfo) });
				});
		}

		/// <summary>
		/// Registers an account from the base parameters plus the user's details, with newsletter
		/// sent as the literal "true" or "false".
		/// </summary>
		public async Task CreateUser(string name, string email, string password, bool newsletter) {
			await TryApiRequest (async () => {
				var parameters = BaseParameters.Concat (new List<ParameterModel> {
					new ParameterModel ("name", name),
					new ParameterModel ("email", email),
					new ParameterModel ("password", password),
					new ParameterModel ("newsletter", newsletter ? "true" : "false"),
					new ParameterModel ("app_id", AppInfoHelper.GetAppVersion())
				});

				// The parameters, password included, go in the form body, not in the URL.
				var url = $"{ApiBaseUrl}" + $"/User/Create";

				// ReceiveJson yields a dynamic object, which is why the next line can treat it as
				// a string-keyed dictionary.
				var firstJson = await url.PostAsync(new BigFormUrlEncodedContent(parameters.Select(p => new KeyValuePair<string, string>(p.Parameter, p.Value)))).ReceiveJson();

				IDictionary<string, object> data = firstJson;
				// Success is recognised by the presence of userId, not by the HTTP status. A 2xx
				// reply without it is treated as a refusal and must then carry errorMessage.
				if (data.ContainsKey("userId")) {
					Helpers.Settings.Email = email;
					Helpers.Settings.Password = password;

					var userId = data["userId"].ToString();
					var userToken = data["user_token"].ToString();

					// The reply's userId is turned into text and parsed, so a value of 42 becomes
					// the int 42. A success reply must also include user_token next to userId.
					Helpers.Settings.UserID = int.Parse(userId);
					Helpers.Settings.UserToken = userToken;
					Helpers.Settings.DidLogIn = true;

					// Settings are written first because GetUser builds its URL from
					// AuthorizedParameters, which reads the id and token stored just above.
					await Instance.GetUser();
				} else {
					throw new ErrorMessageException (data["errorMessage"].ToString());
				}
			});
		}

		public struct BiotopesData
		{
			public List<Models.Biotop> data;
		}

		/// <summary>
		/// Gets the data for the "hvad er..?" page
		/// </summary>
		public async Task<List<Models.Biotop>> GetBiotopes()
		{
			var biotopes = new List<Models.Biotop> ();

			try
			{
				string responseText = await ParameterHelper.MakeUrlWithParameters($"{ApiBaseUrl}" + $"/Biotopes", BaseParameters).GetStringAsync();

				JObject jsonObject = JObject.Parse(responseText);

				var responseKey = "Biotop";
				var responseHash = (string) jsonObject["response_hash"];
				var shouldUpdateDatabase = await DatabaseHelper.ShouldUpdate(responseKey, responseHash);
				if (shouldUpdateDatabase) {
					// Truncation runs before and outside the transaction. A failure while
					// inserting therefore leaves the table empty, but the hash is not saved, so
					// the next call rewrites it.
					await Database.Instance.Truncate<Biotop>();

					await Database.Instance.Connection.RunInTransactionAsync(tran => {
						// Styling is assigned by position in the reply, not by id. The first four
						// entries get the fixed asset names and colours below; a fifth or later
						// entry keeps the model's defaults.
						var i = 1;
						foreach (var biotope in jsonObject["data"])
						{
							var Biotope = new Models.Biotop();

							// The same id fills both ID and BiotopID.
							Biotope.ID = (int)(biotope["id"]);
							Biotope.BiotopID = (int)(biotope["id"]);
							Biotope.Title = (string)(biotope["title"]);
							Biotope.Description = (string)(biotope["description"]);

							if (i == 1) {
								Biotope.CoverImage = "vandnaer_cover";
								Biotope.IconImage = "vandnaer_ikon";
								Biotope.Image = "vandnaer";
								Biotope.ThemeColor = "#5468FE";
								Biotope.ThemeColorDark = "#2b3487";
								Biotope.GradientImage = "vandnaer_gradient";
							} else if (i == 2) {
								Biotope.CoverImage = "mark_cover";
								Biotope.IconImage = "mark_ikon";
								Biotope.Image = "mark";
								Biotope.ThemeColor = "#F3AD48";
								Biotope.ThemeColorDark = "#8c6430";
								Biotope.GradientImage = "mark_gradient";
							} else if (i == 3) {
								Biotope.CoverImage = "skov_cover";
								Biotope.IconImage = "skov_ikon";
								Biotope.Image = "skov";
								Biotope.ThemeColor = "#3F9A2B";
								Biotope.ThemeColorDark = "#265417";
								Biotope.GradientImage = "skov_gradient";
							} else if (i == 4) {
								Biotope.CoverImage = "by_cover";
								Biotope.IconImage = "by_ikon";
								Biotope.Image = "by";
								Biotope.ThemeColor = "#453946";
								Biotope.ThemeColorDark = "#2a2129";
								Biotope.GradientImage = "by_gradient";
							}

							tran.Insert (Biotope);

							biotopes.Add (Biotope);
							i += 1;
						}
					});
					Database.Instance.NotifyTypesUpdated (new HashSet<Type> { typeof (Models.Biotop) });
					// The hash is stored last, only after the inserts and notification succeed.
					// Any earlier exception jumps to the catch and leaves the old hash in place.
					await DatabaseHelper.UpdateResponseHash (responseKey, responseHash);
				}
			}
			catch (Exception exception)
			{
				// Every failure, including network, parse and database errors, is only logged, and
				// the partly filled or empty list is still returned.
				Console.WriteLine("Exception happened: " + exception.Message);
			}

			return biotopes;
		}

		public struct SankPlaceData
		{
			public List<RenvezaPlace> data;
		}

		/// <summary>
		/// Rebuilds the places table and its audio, image and content tables from one reply, and
		/// returns only the places inserted during this call.
		/// </summary>
		public async Task<List<RenvezaPlace>> GetRenvezaPlaces()
		{
			var places = new List<RenvezaPlace> ();

			try
			{
				string responseText = await ParameterHelper.MakeUrlWithParameters($"{ApiBaseUrl}" + $"/Sankelandskaber", BaseParameters).GetStringAsync();

				JObject jsonObject = JObject.Parse(responseText);

				var responseKey = "RenvezaPlaces";
				var responseHash = (string) jsonObject["response_hash"];
				var shouldUpdateDatabase = await DatabaseHelper.ShouldUpdate(responseKey, responseHash);
				if (shouldUpdateDatabase) {
					await Database.Instance.Truncate<RenvezaPlace>();
					await Database.Instance.Truncate<RenvezaPlaceAudio>();
					await Database.Instance.Truncate<RenvezaPlaceImage>();
					await Database.Instance.Truncate<RenvezaPlaceContent>();
					await Database.Instance.Connection.RunInTransactionAsync(tran => {
						foreach (var place in jsonObject["data"])
						{
							var Place = new RenvezaPlace();

							Place.ID = (int)(place["id"]);
							Place.Title = (string)(place["title"]);
							Place.Description = (string)(place["description"]);
							Place.Biotope = (int) (place ["biotope"]);

							tran.Insert (Place);
							places.Add (Place);

							// slideshow_images is optional. Within each slideshow object, only the
							// property named "content" is read, and each of its entries becomes
							// one image row linked to this place.
							if (place ["slideshow_images"] != null) {
								foreach (var slideshow in place["slideshow_images"])
								{
									foreach (var prop in slideshow) {
										var curProp = (JProperty) prop;
										if (curProp.Name.Equals ("content")) {
											var images = new List<RenvezaPlaceImage> ();
											foreach (var slideshowImage in curProp.Value)
											{
												var ImageModel = new RenvezaPlaceImage();

												ImageModel.RenvezaPlaceId = Place.ID;
												ImageModel.Url = (string)(slideshowImage["image_url"]);

												images.Add (ImageModel);

												// Each image URL is handed to AddPreloadContent
												// inside the same transaction.
												DatabaseHelper.AddPreloadContent (ImageModel.Url, tran);
											}
											tran.InsertAll (images, true); // runInTransaction=true, a savepoint inside this transaction
										}
									}
								}
							}

							// Unlike slideshow_images, audio and content are not null-checked.
							// Each place must carry both, or the transaction aborts and no hash is
							// stored.
							foreach (var audio in place["audio"].Children())
							{
								var AudioModel = new RenvezaPlaceAudio();

								AudioModel.RenvezaPlaceId = Place.ID;
								AudioModel.Url = (string)(audio["url"]);
								AudioModel.Transcript = (string)(audio["transcript"]);
								DatabaseHelper.AddPreloadContent ((string) audio["url"], tran);

								tran.Insert (AudioModel);
							}

							foreach (var item_content in place["content"]) {
								// HandleContentBlock stores the block and returns its id. The join
								// row then links that content to the place.
								var contentId = DatabaseHelper.HandleContentBlock ((JObject) item_content, tran);

								var newContentBlock = new RenvezaPlaceContent ();
								newContentBlock.RenvezaPlaceID = Place.ID;
								newContentBlock.ContentID = contentId;

								tran.Insert (newContentBlock);
							}
						}
					});
					Database.Instance.NotifyTypesUpdated (new HashSet<Type> { typeof (Models.RenvezaPlace) });
					await DatabaseHelper.UpdateResponseHash (responseKey, responseHash);
				}
			}
			catch (Exception exception)
			{
				Console.WriteLine("Exception happened: " + exception.Message);
			}

			return places;
		}

		/// <summary>
		/// Same hash-gated rebuild as the other fetches, covering recipes and their season,
		/// ingredient and content relations. It returns nothing, so callers read the results from
		/// the database.
		/// </summary>
		public async Task GetRecipes()
		{
			try
			{
				string responseText = await ParameterHelper.MakeUrlWithParameters($"{ApiBaseUrl}" + $"/Recipes", BaseParameters).GetStringAsync();

				JObject jsonObject = JObject.Parse(responseText);

				var responseKey = "Recipes";
				var responseHash = (string) jsonObject["response_hash"];
				var shouldUpdateDatabase = await DatabaseHelper.ShouldUpdate(responseKey, responseHash);

				if (shouldUpdateDatabase) {
					await Database.Instance.Truncate<Recipe>(); // Recipes
					await Database.Instance.Truncate<RecipeSeason>();
					await Database.Instance.Truncate<RecipeContent>();
					await Database.Instance.Truncate<RecipeIngredient>();

					await Database.Instance.Connection.RunInTransactionAsync(tran => {
						foreach (var recipe in jsonObject["data"])
						{
							var Item = new Recipe();

							Item.ID = (int)(recipe["id"]);
							Item.Title = (string)(recipe["title"]);
							Item.Availability = (string)(recipe["availability"]);
							Item.TeaserImage = (string)(recipe["teaser_image"]);
							DatabaseHelper.AddPreloadContent( (string)(recipe["teaser_image"]), tran);

							Item.CookingTime = (string)(recipe["cooking_time"]);
							Item.Persons = (string)(recipe["persons"]);

							tran.Insert (Item);

							var seasons = new List<RecipeSeason> ();
							foreach (var season in recipe ["season"]) {
								var InsertRelation = new RecipeSeason ();
								InsertRelation.RecipeId = Item.ID;
								// Each season entry must be an integer token, since it is cast
								// straight to int.
								InsertRelation.SeasonId = (int)season;
								seasons.Add (InsertRelation);
							}
							tran.InsertAll (seasons, true);

							var ingredients = new List<RecipeIngredient> ();
							foreach (var ingredient in recipe["ingredients"]) {
								var ingredientId = (string)ingredient;
								// Ingredient ids arrive as strings and blank ones are skipped, so
								// ["12", ""] yields a single row with IngredientId 12. A
								// non-numeric id makes int.Parse throw and aborts the whole
								// transaction.
								if (!string.IsNullOrWhiteSpace(ingredientId)) {
									var InsertIngredient = new RecipeIngredient ();
									InsertIngredient.RecipeId = Item.ID;
									InsertIngredient.IngredientId = int.Parse (ingredientId);
									ingredients.Add (InsertIngredient);
								}
							}
							tran.InsertAll (ingredients, true);

							foreach (var item_content in recipe ["content"]) {
								var contentId = DatabaseHelper.HandleContentBlock (item_content, tran);

								var newContentBlock = new RecipeContent ();
								newContentBlock.RecipeID = Item.ID;
								newContentBlock.ContentID = contentId;

								tran.Insert (newContentBlock);
							}
						}
					});
					Database.Instance.NotifyTypesUpdated (new HashSet<Type> { typeof (Models.Recipe) });
					await DatabaseHelper.UpdateResponseHash (responseKey, responseHash);
				}
			}
			catch (Exception exception)
			{
				// As in the other fetches, errors are only logged; the previous tables stay,
				// unless the truncation above had already run.
				Logger.Info("Exception happened: " + exception.Message);
			}
		}

		/// <summary>
		/// Rebuilds news and its content links when the hash changes, and returns only the items
		/// inserted during this call.
		/// </summary>
		public async Task<List<Models.News>> GetNews()
		{
			var allNews = new List<Models.News>();

			try
			{
				string responseText = await ParameterHelper.MakeUrlWithParameters($"{ApiBaseUrl}" + $"/News", BaseParameters).GetStringAsync();

				JObject jsonObject = JObject.Parse(responseText);

				var responseKey = "News";
				var responseHash = (string) jsonObject["response_hash"];
				var shouldUpdateDatabase = await DatabaseHelper.ShouldUpdate(responseKey, responseHash);
				if (shouldUpdateDatabase) {
					await Database.Instance.Truncate<Models.News>(); // News
					await Database.Instance.Truncate<NewsContent>();

					await Database.Instance.Connection.RunInTransactionAsync(tran => {
						foreach (var news in jsonObject["data"])
						{
							var Item = new Models.News();

							Item.ID = (int)(news["id"]);
							Item.Title = (string)(news["title"]);

							tran.Insert (Item);

							allNews.Add (Item);

							foreach (var item_content in news["content"]) {
								var contentId = DatabaseHelper.HandleContentBlock ((JObject) item_content, tran);

								var newContentBlock = new NewsContent ();
								newContentBlock.NewsID = Item.ID;
								newContentBlock.ContentID = contentId;

								tran.Insert (newContentBlock);
							}
						}
					});
					Database.Instance.NotifyTypesUpdated (new HashSet<Type> { typeof (Models.News) });
					await DatabaseHelper.UpdateResponseHash (responseKey, responseHash);
				}
			}
			catch (Exception exception)
			{
				Console.WriteLine("Exception happened: " + exception.Message);
			}

			return allNews;
		}

		/// <summary>
		/// Shape used to deserialise the featured reply directly: the top-level "data" array maps
		/// onto this list.
		/// </summary>
		public struct FeaturedContentData
		{
			public List<FeaturedContent> data;
		}

		/// <summary>
		/// Unlike the other fetches, this one has no hash check. It truncates and refills the table
		/// on every successful download.
		/// </summary>
		public async Task<List<FeaturedContent>> GetFeaturedContent()
		{
			var featuredContents = new List<FeaturedContent>();

			try
			{
				string responseText = await ParameterHelper.MakeUrlWithParameters($"{ApiBaseUrl}" + $"/Featured", BaseParameters).GetStringAsync();

				var featuredContent = JsonConvert.DeserializeObject<FeaturedContentData>(responseText);

				// Rows are inserted one at a time with no surrounding transaction. An error
				// part-way through leaves the rows already written and returns them.
				await Database.Instance.Truncate<FeaturedContent>(); // featuredContent
				foreach (var content in featuredContent.data)
				{
					var tempFeaturedContent = new FeaturedContent();
					// The server's content ID is stored as TypeId on a fresh row rather than
					// reusing the deserialised object.
					tempFeaturedContent.TypeId = content.ID;
					tempFeaturedContent.Title = content.Title;
					tempFeaturedContent.SubTitle = content.SubTitle;
					tempFeaturedContent.Teaser_Image = content.Teaser_Image;
					tempFeaturedContent.Type = content.Type;

					await Database.Instance.Connection.InsertAsync (tempFeaturedContent);
					featuredContents.Add (tempFeaturedContent);

					Database.Instance.NotifyTypesUpdated (new HashSet<Type> { typeof (Models.FeaturedContent) });
				}
			}
			catch (Exception exception)
			{
				Console.WriteLine("Exception happened: " + exception.Message);
			}

			return featuredContents;
		}

		/// <summary>
		/// Rebuilds lexicon entries and their content links when the hash changes. The results are
		/// read from the database, because nothing is returned.
		/// </summary>
		public async Task GetLeksikons()
		{
			try
			{
				string responseText = await ParameterHelper.MakeUrlWithParameters($"{ApiBaseUrl}" + $"/Leksikon", BaseParameters).GetStringAsync();

				JObject jsonObject = JObject.Parse(responseText);

				var responseKey = "Leksikons";
				var responseHash = (string) jsonObject["response_hash"];
				var shouldUpdateDatabase = await DatabaseHelper.ShouldUpdate(responseKey, responseHash);
				if (shouldUpdateDatabase) {
					await Database.Instance.Truncate<Leksikon>(); // Leksikons
					await Database.Instance.Truncate<LeksikonContent>();

					await Database.Instance.Connection.RunInTransactionAsync(tran => {
						foreach (var leksikon in jsonObject["data"])
						{
							var Item = new Models.Leksikon();

							Item.ID = (int)(leksikon["id"]);
							Item.Title = (string)(leksikon["title"]);
							Item.Category = (string)(leksikon["category"]);

							tran.Insert (Item);

							foreach (var item_content in leksikon ["content"]) {
								var contentId = DatabaseHelper.HandleContentBlock (item_content, tran);

								var newContentBlock = new LeksikonContent ();
								newContentBlock.LeksikonID = Item.ID;
								newContentBlock.ContentID = contentId;

								tran.Insert (newContentBlock);
							}
						}
					});

					Database.Instance.NotifyTypesUpdated (new HashSet<Type> { typeof (Models.Leksikon) });
					await DatabaseHelper.UpdateResponseHash (responseKey, responseHash);
				}
			}
			catch (Exception exception)
			{
				Logger.Info("Exception happened: " + exception.Message);
			}
		}

		/// <summary>
		/// The largest rebuild: ingredients together with their images, seasons, content tabs and
		/// place relations, all written in one transaction.
		/// </summary>
		public async Task GetIngredients()
		{
			try
			{
				string responseText = await ParameterHelper.MakeUrlWithParameters($"{ApiBaseUrl}" + $"/Ingredients", BaseParameters).GetStringAsync();

				JObject jsonObject = JObject.Parse(responseText);

				var responseKey = "Ingredients";
				var responseHash = (string) jsonObject["response_hash"];
				var shouldUpdateDatabase = await DatabaseHelper.ShouldUpdate(responseKey, responseHash);
				if (shouldUpdateDatabase) {
					await Database.Instance.Truncate<Models.Ingredient>();
					await Database.Instance.Truncate<IngredientImage>();
					await Database.Instance.Truncate<IngredientSeason>();
					await Database.Instance.Truncate<IngredientContent>();
					await Database.Instance.Truncate<IngredientRenvezaPlace>();

					await Database.Instance.Connection.RunInTransactionAsync(tran => {
						foreach (var result in jsonObject["data"])
						{
							var Item = new Models.Ingredient();

							Item.ID = (int) result ["id"];
							Item.Title = (string) result ["title"];
							Item.Description = (string) result ["description"];
							Item.Availability = (string) result ["availability"];
							Item.ProfileImage = (string) result ["profile_image"];
							// Both the profile and teaser image URLs are queued with
							// AddPreloadContent as each ingredient is read.
							DatabaseHelper.AddPreloadContent ((string) result ["profile_image"], tran);
							Item.TeaserImage = (string) result ["teaser_image"];
							DatabaseHelper.AddPreloadContent ((string) result ["teaser_image"], tran);
							Item.WarningText = (string)(result["warningtext"]);

							tran.Insert (Item);

							var seasons = new List<IngredientSeason> ();
							foreach (var season in result ["season"]) {
								var InsertRelation = new IngredientSeason ();
								InsertRelation.IngredientId = Item.ID;
								InsertRelation.SeasonId = (int)season;
								seasons.Add (InsertRelation);
							}
							tran.InsertAll (seasons, true);

							var placeRelations = new List<IngredientRenvezaPlace> ();
							// Place ids are strings and blanks are skipped, as with recipe
							// ingredients. For example, ["3", " "] links the ingredient to place 3
							// only.
							foreach (var place in result ["sankelandskaber"]) {
								var placeId = (string)place;
								if (!string.IsNullOrWhiteSpace(placeId)) {
									var InsertPlaceRelation = new IngredientRenvezaPlace ();
									InsertPlaceRelation.IngredientId = Item.ID;
									InsertPlaceRelation.RenvezaPlaceId = int.Parse (placeId);
									placeRelations.Add (InsertPlaceRelation);
								}
							}
							tran.InsertAll (placeRelations, true);

							if (result ["slideshow_images"] != null) {
								foreach (var slideshow in result["slideshow_images"])
								{
									foreach (var prop in slideshow) {
										var curProp = (JProperty) prop;
										if (curProp.Name.Equals ("content")) {
											var images = new List<IngredientImage> ();
											foreach (var slideshowImage in curProp.Value)
											{
												var ImageModel = new IngredientImage();

												ImageModel.IngredientId = Item.ID;
												// Slideshow images here also keep their "distance"
												// value, which place images do not read.
												ImageModel.PhotoDistance = (string)(slideshowImage["distance"]);
												ImageModel.Url = (string)(slideshowImage["image_url"]);

												images.Add (ImageModel);

												DatabaseHelper.AddPreloadContent (ImageModel.Url, tran);
											}
											tran.InsertAll (images, true); // runInTransaction=true, a savepoint inside this transaction
										}
									}
								}
							}

							// content is an object whose property names are tab names. {"tabA":
							// [b1, b2]} gives two IngredientContent rows, both tagged "tabA", in
							// block order.
							foreach (var item_content in result ["content"]) {
								var curProp = (JProperty) item_content;

								foreach (var block in curProp.Value) {
									var contentId = DatabaseHelper.HandleContentBlock (block, tran);

									var newContentBlock = new IngredientContent ();
									newContentBlock.IngredientID = Item.ID;
									newContentBlock.ContentID = contentId;
									newContentBlock.Tab = curProp.Name;

									tran.Insert (newContentBlock);
								}
							}
						}
					});
					Database.Instance.NotifyTypesUpdated (new HashSet<Type> { typeof (Models.Ingredient) });
					await DatabaseHelper.UpdateResponseHash (responseKey, responseHash);
				}
			}
			catch (Exception exception)
			{
				Logger.Info("Exception happened: " + exception.Message);
			}
		}

		/// <summary>
		/// Attempts a login with the given credentials
		/// </summary>
		/// <returns>The login task.</returns>
		/// <param name="email">Email.</param>
		/// <param name="password">Password.</param>
		public async Task LoginUser(string email, string password) {
			// Credentials and tokens are stored only when the reply has userId, so a refused login
			// leaves the previous session settings unchanged.
			await TryApiRequest (async () => {
				var parameters = BaseParameters.Concat (new List<ParameterModel> {
					new ParameterModel("email", email),
					new ParameterModel("password", password),
				});

				// Posted as a form, so the credentials are not in the URL.
				var url = $"{ApiBaseUrl}" + $"/User/Login";

				string responseText = await url.PostAsync(new BigFormUrlEncodedContent(parameters.Select(p => new KeyValuePair<string, string>(p.Parameter, p.Value)))).ReceiveString();

				JObject jsonObject = JObject.Parse(responseText);
				if (jsonObject ["userId"] != null) {
					Helpers.Settings.Email = email;
					Helpers.Settings.Password = password;
					Helpers.Settings.UserID = (int)jsonObject ["userId"];
					Helpers.Settings.UserToken = (string)jsonObject ["user_token"];
					Helpers.Settings.DidLogIn = true;

					// After storing the session, the new user's data is fetched through
					// DatabaseHelper, still inside TryApiRequest so its Flurl errors are mapped
					// too.
					await Database.Instance.DatabaseHelper.CheckForNewData();
				} else {
					// A reply without errorMessage gives a null message here.
					throw new ErrorMessageException ((string)jsonObject ["errorMessage"]);
				}
			});
		}

		/// <summary>
		/// Takes a session obtained elsewhere. It makes no API call and is not wrapped in
		/// TryApiRequest, so failures from CheckForNewData reach the caller unmapped.
		/// </summary>
		public async Task LoggedInWithUniLogin(int userId, string userToken) {
			Helpers.Settings.UserID = userId;
			Helpers.Settings.UserToken = userToken;
			Helpers.Settings.DidLogIn = true;
			Helpers.Settings.TermsAgreed = true;
			Helpers.Settings.UniLoginCompleted = true;
			// This login path forces child content, which changes the contentrequested value that
			// BaseParameters sends from now on.
			Helpers.Settings.ContentType = Helpers.Settings.ContentTypes.CHILD;

			await Database.Instance.DatabaseHelper.CheckForNewData ();
		}

		public async Task ForgotPassword(string email) {
			await TryApiRequest (async () => {
				var parameters = BaseParameters.Concat (new List<ParameterModel> {
					new ParameterModel("email", email)
				});

				// The email goes in the URL parameters of a GET, and the reply body is read but
				// ignored; success means only that no exception was raised.
				var url = ParameterHelper.MakeUrlWithParameters($"{ApiBaseUrl}" + $"/User/ForgotPass", parameters);

				await url.GetStringAsync();
			});
		}

		/// <summary>
		/// The server call comes first, with the parameters on the URL and an empty body. The local
		/// bookmark is inserted only after the server accepts it.
		/// </summary>
		public async Task CreateBookmark(IBookmarkable bookmarkable) {
			await TryApiRequest (async () => {
				var parameters = AuthorizedParameters.Concat (new [] {
					new ParameterModel ("bookmark_type", bookmarkable.BookmarkType()),
					new ParameterModel ("bookmark_id", bookmarkable.BookmarkId())
				});

				var url = ParameterHelper.MakeUrlWithParameters($"{ApiBaseUrl}" + $"/User/Bookmark", parameters);

				await url.PostStringAsync("");

				var bookmark = new Bookmark () { EntityID = bookmarkable.BookmarkId (), Type = bookmarkable.BookmarkType (), Note = null };
				await Database.Instance.Connection.InsertAsync (bookmark);
				Database.Instance.NotifyTypesUpdated (new HashSet<Type> { typeof(Models.Bookmark) });
			});
		}

		public async Task DeleteBookmark(IBookmarkable bookmarkable) {
			await TryApiRequest (async () => {
				var parameters = AuthorizedParameters.Concat (new [] {
					new ParameterModel ("bookmark_type", bookmarkable.BookmarkType()),
					new ParameterModel ("bookmark_id", bookmarkable.BookmarkId())
				});

				var url = ParameterHelper.MakeUrlWithParameters($"{ApiBaseUrl}" + $"/User/Bookmark", parameters);

				await url.DeleteAsync();

				// The local row is found through the bookmarkable's identity after the server
				// delete succeeds.
				var bookmark = await Database.Instance.GetBookmark (bookmarkable);
				await Database.Instance.Connection.DeleteAsync (bookmark);
				Database.Instance.NotifyTypesUpdated (new HashSet<Type> { typeof(Models.Bookmark) });
			});
		}

		/// <summary>
		/// Overload for when the stored Bookmark is already in hand. It sends that row's Type and
		/// EntityID and deletes the row itself, with no lookup.
		/// </summary>
		public async Task DeleteBookmark(Bookmark b) {
			await TryApiRequest (async () => {
				var parameters = AuthorizedParameters.Concat (new [] {
					new ParameterModel ("bookmark_type", b.Type),
					new ParameterModel ("bookmark_id", b.EntityID)
				});

				var url = ParameterHelper.MakeUrlWithParameters($"{ApiBaseUrl}" + $"/User/Bookmark", parameters);
				await url.DeleteAsync();

				await Database.Instance.Connection.DeleteAsync (b);
				Database.Instance.NotifyTypesUpdated (new HashSet<Type> { typeof(Models.Bookmark) });
			});
		}

		/// <summary>
		/// Fetches the user from the API and stores it with RefreshUser. Only OfflineException
		/// falls back to the stored user; unauthorised, timeout and error-message exceptions still
		/// reach the caller.
		/// </summary>
		public async Task<UserInfo> GetUser() {
			try {
				var userInfo = await TryApiRequest (async () => {
					var url = ParameterHelper.MakeUrlWithParameters ($"{ApiBaseUrl}" + $"/User", AuthorizedParameters);

					return await url.GetJsonAsync<UserInfo> ();
				});

				await Database.Instance.RefreshUser (userInfo);

				return userInfo;
			} catch (OfflineException) {
				return await Database.Instance.GetUser ();
			}
		}

		/// <summary>
		/// Returns the events inserted during this call, an empty list when the hash is unchanged
		/// or the fetch failed, and null on any other exception, such as a parse error or a missing
		/// field.
		/// </summary>
		public async Task<List<Event>> GetEvents()
		{
			try
			{
				var responseKey = "Events";
				var url = $"{ApiBaseUrl}" + $"/Events";
				url = ParameterHelper.MakeUrlWithParameters(url, BaseParameters);
				var allEvents = new List<Event>();

				// These defaults only matter when the request fails, and in that case shouldUpdate
				// is false, so the empty data and empty hash are never written.
				var responseHash = "";
				var shouldUpdate = true;
				JToken oData = new JObject ();

				try {
					string responseText = await url.GetStringAsync();
					JObject jsonObject = JObject.Parse(responseText);
					oData = jsonObject ["data"];
					responseHash = (string) jsonObject["response_hash"];

					shouldUpdate = await DatabaseHelper.ShouldUpdate(responseKey, responseHash);
				} catch (FlurlHttpException ex) {
					Logger.Info (ex.Message);
					// Without an answer the stored events and their hash are kept.
					shouldUpdate = false;
				}
				if (shouldUpdate) {
					await Database.Instance.Truncate<Event>(); // events

					await Database.Instance.Connection.RunInTransactionAsync(tran => {
						foreach (var Event in oData)
						{
							var OEvent = new Event();

							// Every numeric and boolean field is cast directly, so an event
							// missing one of them aborts the transaction and the outer catch
							// returns null.
							OEvent.ID = (int)(Event ["id"]);
							OEvent.MaxParticipants = (int)(Event["maxParticipants"]);
							OEvent.MinParticipants = (int)(Event["minParticipants"]);
							OEvent.CompanyName = (string)(Event["companyName"]);
							OEvent.LocationType = (string)(Event["locationType"]);
							OEvent.CategoryTitle = (string)(Event["categoryTitle"]);
							OEvent.Title = (string)(Event["title"]);
							OEvent.Description = (string)(Event["description"]);
							OEvent.Price = (int)(Event["price"]);
							OEvent.Fee = (int)(Event["fee"]);
							OEvent.Time = (int)(Event["time"]);
							OEvent.Address = (string)(Event["address"]);
							OEvent.Floor = (string)(Event["floor"]);
							OEvent.City = (string)(Event["city"]);
							OEvent.Zipcode = (string)(Event["zipcode"]);
							OEvent.CVR = (string)(Event["cvr"]);
							OEvent.Deadline = (int)(Event["deadline"]);
							OEvent.IsFree = (bool)(Event["isFree"]);
							OEvent.Image = (string)(Event["image"]);
							DatabaseHelper.AddPreloadContent ((string)(Event["image"]), tran);
							OEvent.Link = (string)(Event["link"]);

							tran.Insert(OEvent);
							allEvents.Add(OEvent);
						}
					});
					Database.Instance.NotifyTypesUpdated (new HashSet<Type> { typeof (Models.Event) });
					await DatabaseHelper.UpdateResponseHash (responseKey, responseHash);
				}

				return allEvents;
			}
			catch (Exception exception)
			{
				Logger.Info("Exception happened: " + exception.Message);
				return null;
			}
		}

		/// <summary>
		/// Checks the local database only, with no network call, so its answer reflects the last
		/// bookmark change that succeeded on the server.
		/// </summary>
		public async Task<bool> IsBookmarked(IBookmarkable bookmarkable) {
			var bookmark = await Database.Instance.GetBookmark (bookmarkable);
			return bookmark != null;
		}

		/// <summary>
		/// Clears the session entirely on the client side, without contacting the server.
		/// TryApiRequest calls it on a 401 as well as the UI.
		/// </summary>
		public async Task LogOut() {
			Helpers.Settings.DidLogIn = false;
			Helpers.Settings.UniLoginCompleted = false;
			Helpers.Settings.TermsAgreed = false;

			Helpers.Settings.Email = null;
			Helpers.Settings.Password = null;
			// UserID is set to -1, and the token is cleared below, so any later
			// AuthorizedParameters carries no valid user.
			Helpers.Settings.UserID = -1;

			Helpers.Settings.UserToken = null;
			Helpers.Settings.ContentType = Helpers.Settings.ContentTypes.ADULT;

			// Only user-specific tables are cleared; shared content such as recipes and
			// ingredients stays cached for the next user.
			await Database.Instance.Truncate<UserInfo.UserInfoData.SankedItem>(); // sanked
			await Database.Instance.Truncate<UserInfo.UserInfoData.Badge>(); // badges
			await Database.Instance.Truncate<Bookmark>(); // bookmarks
		}
	}
}
