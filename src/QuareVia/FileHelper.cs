using System.IO;

namespace QuareVia
{
	/// <summary>
	/// File calls of the saves.
	/// </summary>
	public static class FileHelper
	{
		/// <summary>
		/// False for a null or empty path.
		/// </summary>
		public static bool FileExists(string path)
		{
			return !string.IsNullOrEmpty(path) && File.Exists(path);
		}

		/// <summary>
		/// Deletes the file if there is one.
		/// </summary>
		public static void FileDelete(string path)
		{
			if (FileExists(path))
			{
				File.Delete(path);
			}
		}
	}
}
