using System;
using System.Web;

namespace ValtaNex.Droid
{
	/// <summary>
	/// The school sign-in page ends by redirecting to {BaseUrl}/unilogin/success?user_id=..&amp;user_token=..
	/// </summary>
	public static class UniLoginHelper
	{
		const string SuccessPath = "/unilogin/success";

		public static string GetUniUrl ()
		{
			return Datalayer.BaseUrl + "/unilogin";
		}

		/// <summary>
		/// True for the success redirect: its path ends with /unilogin/success and it carries a
		/// numeric user_id and a user_token.
		/// </summary>
		public static bool CheckForUniLoginSucces (string url)
		{
			System.Uri uri;
			if (string.IsNullOrEmpty (url) || !System.Uri.TryCreate (url, UriKind.Absolute, out uri)) {
				return false;
			}
			if (!uri.AbsolutePath.TrimEnd ('/').EndsWith (SuccessPath, StringComparison.OrdinalIgnoreCase)) {
				return false;
			}

			var query = HttpUtility.ParseQueryString (uri.Query);
			int userId;
			return int.TryParse (query ["user_id"], out userId) && !string.IsNullOrEmpty (query ["user_token"]);
		}

		/// <summary>
		/// Item1 is the user id and Item2 the user token; call only when CheckForUniLoginSucces is true.
		/// </summary>
		public static Tuple<int, string> ExtractUserInfoFromUrl (string url)
		{
			var query = HttpUtility.ParseQueryString (new System.Uri (url).Query);
			return Tuple.Create (int.Parse (query ["user_id"]), query ["user_token"]);
		}
	}
}
