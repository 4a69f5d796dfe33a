/*
 * Declares small platform hooks that the shared code calls: closing the app, locking orientation,
 * vibration, sharing files with a subject and message, and reading the version.
 */
namespace WelriVik
{
	public interface ICloseApp
	{
		void CloseApplication();
	}

	public interface Iorientation
	{
		void ForceLandscape();
		void ForcePortrait();
		void SetOrientionFree();
	}

	public interface IvibrateHelper
	{
		bool Pulse(int timeout);

		bool Start(int timeout);

		bool Stop(int timeout);
	}

	public interface IShare
	{
		void Share(string subject, string message, string[] FilePath);
	}

	public interface IVersionNumber
	{
		string version { get; }
	}
}
