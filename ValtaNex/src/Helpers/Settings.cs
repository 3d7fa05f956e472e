/*
 * Keeps login state, user identity, preferences and a user profile in the cross-platform settings
 * store, each under its own fixed string key. Reads return a stated default when the key is
 * absent, so callers never see a missing value as an error. The store itself is the shared state:
 * a value written by one caller is what the next read anywhere returns. The password is the one
 * exception and lives only in a static field. UserInfo is stored as JSON text and rebuilt on every
 * read.
 */
using System;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using ValtaNex.Models;

namespace ValtaNex.Helpers
{
public static class Settings
{
  /// <summary>
  /// All values but the password are read from the platform store on every access; nothing else
  /// is cached in memory.
  /// </summary>
  private static ISettings AppSettings => CrossSettings.Current;

  public static bool DidOpenApp
  {
    get => AppSettings.GetValueOrDefault("didopenapp", false);
    set => AppSettings.AddOrUpdateValue("didopenapp", value);
  }

  public static bool DidLogIn
  {
    get => AppSettings.GetValueOrDefault("didlogin", false);
    set => AppSettings.AddOrUpdateValue("didlogin", value);
  }

  /// <summary>
  /// A default of -1 means that no user id has been stored yet.
  /// </summary>
  public static int UserID
  {
    get => AppSettings.GetValueOrDefault("user_id", -1);
    set => AppSettings.AddOrUpdateValue("user_id", value);
  }

  public static string Email
  {
    get => AppSettings.GetValueOrDefault("email", (string)null);
    set => AppSettings.AddOrUpdateValue("email", value);
  }

  /// <summary>
  /// Starts as null on each launch because nothing ever loads it from the store.
  /// </summary>
  static string password;

  /// <summary>
  /// Held in memory only, never in the platform store, where backups and device storage could
  /// read it; setting it removes a copy that an earlier version stored there.
  /// </summary>
  public static string Password
  {
    get => password;
    set { password = value; AppSettings.AddOrUpdateValue("password", (string)null); }
  }

  public static string UserToken
  {
    get => AppSettings.GetValueOrDefault("user_token", (string)null);
    set => AppSettings.AddOrUpdateValue("user_token", value);
  }

  public static bool TermsAgreed
  {
    get => AppSettings.GetValueOrDefault("termsAgreed", false);
    set => AppSettings.AddOrUpdateValue("termsAgreed", value);
  }

  public static bool UniLoginCompleted
  {
    get => AppSettings.GetValueOrDefault("UniLoginCompleted", false);
    set => AppSettings.AddOrUpdateValue("UniLoginCompleted", value);
  }

  public static ContentTypes ContentType
  {
    get => AppSettings.GetValueOrDefault("contentType", ContentTypes.ADULT);
    set => AppSettings.AddOrUpdateValue("contentType", value);
  }

  /// <summary>
  /// Kept under its own key and independent of ContentType; both fall back to ADULT.
  /// </summary>
  public static ContentTypes LastFetchedContentType
  {
    get => AppSettings.GetValueOrDefault("lastFetchedContentType", ContentTypes.ADULT);
    set => AppSettings.AddOrUpdateValue("lastFetchedContentType", value);
  }

  public static AvailableLanguages Language
  {
    get => AppSettings.GetValueOrDefault("language", AvailableLanguages.DANISH);
    set => AppSettings.AddOrUpdateValue("language", value);
  }

  public static bool CompletedQuiz
  {
    get => AppSettings.GetValueOrDefault("CompletedQuiz", false);
    set => AppSettings.AddOrUpdateValue("CompletedQuiz", value);
  }

  public static UserInfo UserInfo
  {
    // Each read deserializes the stored JSON again and returns a new object, so changes made to
    // that object are kept only if it is assigned back.
    get
    {
      try
      {
        // An absent key or malformed JSON both end in null, through this call or through the catch
        // below.
        return JsonConvert.DeserializeObject<UserInfo>(AppSettings.GetValueOrDefault("user_info", (string)null));
      }
      catch (Exception)
      {
        return null;
      }
    }
    // Assigning null stores the JSON text "null", which the getter turns back into null.
    set => AppSettings.AddOrUpdateValue("user_info", JsonConvert.SerializeObject(value));
  }

  public enum ContentTypes
  {
    ADULT,
    CHILD
  }

  public enum AvailableLanguages
  {
    DANISH,
    ENGLISH
  }
}
}
