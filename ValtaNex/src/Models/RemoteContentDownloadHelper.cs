/*
 * Caches remote files in a "preload" folder in the app's local storage. Each URL maps to a fixed
 * file name: the MD5 hex of the URL path plus the URL's extension. Preload checks for that file,
 * downloads it if it is absent and writes it to disk. GetFilePathIfExists then hands back the
 * local path, and DeleteFileFromUrl and DeleteCache remove files. The class keeps no state of its
 * own; the folder on disk is all it shares. Most failures are logged and become null or false
 * instead of being thrown.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using PCLStorage;
using FileSystem = PCLStorage.FileSystem;
using FileAccess = PCLStorage.FileAccess;

namespace ValtaNex.Models
{
	public class RemoteContentDownloadHelper
	{
		const string PreloadFolder = "preload";

		public async Task<bool> Preload(string url)
		{
			// An unparsable URL yields no file name and counts as not downloaded, so the download
			// is tried and its failure returns false.
			bool alreadyLoaded = await HasUrlBeenDownloaded(url);
			if (!alreadyLoaded)
			{
				var content = await DownloadFileToByteArray(url);
				if (content != null)
				{
					await SaveFileToDisk(content, ExtractFilenameFromUrl(url));
					Logger.Info("Downloaded file: " + url);
					return true;
				}
				else
				{
					Logger.Info("Failed to download: " + url);
					return false;
				}
			}
			else
			{
				Logger.Info("File already downloaded: " + url + " to here: " + ExtractFilenameFromUrl(url));
				return true;
			}
		}

		public async Task<byte[]> DownloadFileToByteArray(string url)
		{
			// A new client is created for each call and disposed when the method returns; a
			// request that runs past 15 seconds throws and ends as null in the catch.
			using var httpClient = new HttpClient
			{
				Timeout = TimeSpan.FromSeconds(15),
			};
			try
			{
				using (HttpResponseMessage httpResponse = await httpClient.GetAsync(url))
				{
					// Only 200 counts as success; every other status, other 2xx codes included,
					// gives null.
					if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
					{
						return await httpResponse.Content.ReadAsByteArrayAsync();
					}
					else
					{
						return null;
					}
				}
			}
			catch (Exception e)
			{
				Logger.Info("Download exception: " + e.Message);
				return null;
			}
		}

		public async Task SaveFileToDisk(byte[] fileData, string filename)
		{
			Logger.Info("Saving file to disk: " + filename);
			try
			{
				IFolder folder = await GetPreloadFolder();
				// ReplaceExisting overwrites any earlier copy stored under the same name.
				IFile file = await folder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);
				using (var s = await file.OpenAsync(FileAccess.ReadAndWrite))
					await s.WriteAsync(fileData, 0, fileData.Length);
			}
			catch (IOException iox)
			{
				Logger.Info("IO Exception caught: " + iox.Message);
			}
			catch (Exception ex)
			{
				Logger.Info("Exception caught: " + ex.Message);
			}
		}

		public string ExtractFilenameFromUrl(string url)
		{
			try
			{
				var uri = new Uri(url);
				return MD5Hash(uri.LocalPath) + System.IO.Path.GetExtension(url);
			}
			catch (Exception)
			{
				// A relative or malformed URL makes the Uri constructor throw, and callers treat
				// the resulting null as not cached.
				return null;
			}
		}

		public async Task<IFolder> GetPreloadFolder()
		{
			// OpenIfExists creates the folder on first use and reuses it afterwards.
			return await FileSystem.Current.LocalStorage.CreateFolderAsync(PreloadFolder, CreationCollisionOption.OpenIfExists);
		}

		public async Task<bool> HasUrlBeenDownloaded(string url)
		{
			var filename = ExtractFilenameFromUrl(url);
			if (string.IsNullOrWhiteSpace(filename))
			{
				return false;
			}
			IFolder folder = await GetPreloadFolder();

			var fileCheckResult = await folder.CheckExistsAsync(filename);
			if (fileCheckResult == ExistenceCheckResult.FileExists)
			{
				return true;
			}
			return false;
		}

		string MD5Hash(string input)
		{
			StringBuilder sb = new StringBuilder();
			var md5 = new MD5CryptoServiceProvider();
			byte[] result = md5.ComputeHash(new UTF8Encoding().GetBytes(input));

			// Two lowercase hex digits per byte, so the 16 hash bytes give a 32-character name.
			for (int i = 0; i < result.Length; i++)
				sb.Append(result[i].ToString("x2"));

			return sb.ToString();
		}

		public async Task DeleteCache()
		{
			var folder = await GetPreloadFolder();
			var files = await folder.GetFilesAsync();
			// Only files are removed; a delete that throws ends the loop and reaches the caller.
			foreach (var file in files)
			{
				await file.DeleteAsync();
				Logger.Info("Deleted: " + file.Path);
			}
		}

		public async Task DeleteFileFromUrl(string url)
		{
			var folder = await GetPreloadFolder();
			string filename = ExtractFilenameFromUrl(url);
			// A URL that was never downloaded has no file to delete.
			if (!string.IsNullOrWhiteSpace(filename) && await folder.CheckExistsAsync(filename) == ExistenceCheckResult.FileExists)
			{
				var file = await folder.GetFileAsync(filename);

				await file.DeleteAsync();
				Logger.Info("Deleted: " + file.Path);
			}
		}

		public async Task<string> GetFilePathIfExists(string url)
		{
			var downloaded = await HasUrlBeenDownloaded(url);
			if (downloaded)
			{
				var folder = await GetPreloadFolder();
				// The path is joined with "/" onto the folder path and points to the same name
				// that Preload wrote.
				return folder.Path + "/" + ExtractFilenameFromUrl(url);
			}
			return null;
		}
	}
}
