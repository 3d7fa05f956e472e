// Stand-in for the PCLStorage package: the folder and file calls that ValtaNex's
// RemoteContentDownloadHelper makes, done with System.IO under Environment.SpecialFolder.Personal.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PCLStorage
{
	public enum FileAccess
	{
		Read,
		ReadAndWrite
	}

	public enum CreationCollisionOption
	{
		GenerateUniqueName,
		ReplaceExisting,
		FailIfExists,
		OpenIfExists
	}

	public enum ExistenceCheckResult
	{
		NotFound,
		FileExists,
		FolderExists
	}

	public interface IFileSystem
	{
		IFolder LocalStorage { get; }
	}

	public interface IFolder
	{
		string Name { get; }
		string Path { get; }
		Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
		Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);
		Task<ExistenceCheckResult> CheckExistsAsync(string name);
		Task<IList<IFile>> GetFilesAsync();
		Task<IFile> GetFileAsync(string name);
	}

	public interface IFile
	{
		string Name { get; }
		string Path { get; }
		Task<Stream> OpenAsync(FileAccess fileAccess);
		Task DeleteAsync();
	}

	public static class FileSystem
	{
		static readonly IFileSystem current = new LocalFileSystem();

		public static IFileSystem Current => current;
	}

	class LocalFileSystem : IFileSystem
	{
		// Read each time, so a changed HOME (tests) is picked up. Created if missing: on Linux .NET
		// maps Personal to $HOME/Documents and gives "" while it does not exist.
		public IFolder LocalStorage =>
			new LocalFolder(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create));
	}

	class LocalFolder : IFolder
	{
		public LocalFolder(string path)
		{
			Path = path;
		}

		public string Name => System.IO.Path.GetFileName(Path);
		public string Path { get; }

		/// <summary>
		/// These methods do all their work synchronously on the calling thread and return tasks
		/// that are already complete. PCLStorage's own folder and file methods first switch off the
		/// calling thread and take an optional CancellationToken, which this stub lacks.
		/// </summary>
		public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
		{
			Directory.CreateDirectory(Path);
			var path = System.IO.Path.Combine(Path, desiredName);
			if (File.Exists(path) || Directory.Exists(path))
			{
				switch (option)
				{
					case CreationCollisionOption.OpenIfExists:
						return Task.FromResult<IFile>(new LocalFile(path));
					case CreationCollisionOption.FailIfExists:
						throw new IOException("File already exists: " + path);
					case CreationCollisionOption.GenerateUniqueName:
						path = UniquePath(desiredName);
						break;
				}
			}
			// Creates the file, or empties it for ReplaceExisting.
			using (File.Create(path)) { }
			return Task.FromResult<IFile>(new LocalFile(path));
		}

		public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
		{
			var path = System.IO.Path.Combine(Path, desiredName);
			if (Directory.Exists(path) || File.Exists(path))
			{
				switch (option)
				{
					case CreationCollisionOption.OpenIfExists:
						return Task.FromResult<IFolder>(new LocalFolder(path));
					case CreationCollisionOption.FailIfExists:
						throw new IOException("Folder already exists: " + path);
					case CreationCollisionOption.ReplaceExisting:
						if (Directory.Exists(path))
							Directory.Delete(path, true);
						else
							File.Delete(path);
						break;
					case CreationCollisionOption.GenerateUniqueName:
						path = UniquePath(desiredName);
						break;
				}
			}
			Directory.CreateDirectory(path);
			return Task.FromResult<IFolder>(new LocalFolder(path));
		}

		public Task<ExistenceCheckResult> CheckExistsAsync(string name)
		{
			var path = System.IO.Path.Combine(Path, name);
			if (File.Exists(path))
				return Task.FromResult(ExistenceCheckResult.FileExists);
			if (Directory.Exists(path))
				return Task.FromResult(ExistenceCheckResult.FolderExists);
			return Task.FromResult(ExistenceCheckResult.NotFound);
		}

		public Task<IList<IFile>> GetFilesAsync()
		{
			IList<IFile> files = Directory.Exists(Path)
				? Directory.GetFiles(Path).Select(f => (IFile)new LocalFile(f)).ToList()
				: new List<IFile>();
			return Task.FromResult(files);
		}

		public Task<IFile> GetFileAsync(string name)
		{
			var path = System.IO.Path.Combine(Path, name);
			if (!File.Exists(path))
				throw new FileNotFoundException("File does not exist: " + path, path);
			return Task.FromResult<IFile>(new LocalFile(path));
		}

		// "name (2).ext", "name (3).ext" ... until one is free.
		string UniquePath(string desiredName)
		{
			var stem = System.IO.Path.GetFileNameWithoutExtension(desiredName);
			var ext = System.IO.Path.GetExtension(desiredName);
			for (int n = 2; ; n++)
			{
				var path = System.IO.Path.Combine(Path, stem + " (" + n + ")" + ext);
				if (!File.Exists(path) && !Directory.Exists(path))
					return path;
			}
		}
	}

	class LocalFile : IFile
	{
		public LocalFile(string path)
		{
			Path = path;
		}

		public string Name => System.IO.Path.GetFileName(Path);
		public string Path { get; }

		public Task<Stream> OpenAsync(FileAccess fileAccess)
		{
			Stream stream = fileAccess == FileAccess.ReadAndWrite
				? new FileStream(Path, FileMode.Open, System.IO.FileAccess.ReadWrite)
				: new FileStream(Path, FileMode.Open, System.IO.FileAccess.Read);
			return Task.FromResult(stream);
		}

		public Task DeleteAsync()
		{
			if (!File.Exists(Path))
				throw new FileNotFoundException("File does not exist: " + Path, Path);
			File.Delete(Path);
			return Task.CompletedTask;
		}
	}
}
