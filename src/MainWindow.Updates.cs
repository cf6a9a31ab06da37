// CheckForUpdate and CheckifVersionHigher from a later version: never called here, and they need GetWebData and
// UpdaterWin, which exist nowhere. Kept out of the build (see README).
namespace RaltaRo;

public partial class MainWindow
{
	/// <summary>
	/// Checks the channel chosen in UpdateChannel, 0, 1 or 2, and shows the updater when that
	/// channel's version is higher.
	/// </summary>
	private async void CheckForUpdate()
	{
		await GetWebData.GetVersion();

		await GetWebData.GetChangelog();

		if (Utilities.UpdateChannel == 0)
		{
			if (CheckifVersionHigher(0))
			{
				UpdaterWin uw = new UpdaterWin(0);
				uw.Show();
				await Console.Out.WriteLineAsync("Version != serverVersion");
			}
		}
		else if (Utilities.UpdateChannel == 1)
		{
			if (CheckifVersionHigher(1))
			{
				UpdaterWin uw = new UpdaterWin(1);
				uw.Show();
				await Console.Out.WriteLineAsync("Version != serverVersion");
			}
		}
		else if (Utilities.UpdateChannel == 2)
		{
			if (CheckifVersionHigher(2))
			{
				UpdaterWin uw = new UpdaterWin(2);
				uw.Show();

				await Console.Out.WriteLineAsync("Version != ServerDevVersion");
			}
		}
	}

	/// <summary>
	/// Each version is read as one digit at positions 1, 3 and 5: "v1.2.3" gives 1, 2, 3. Any other
	/// shape in any of the four strings throws, and the result is false for every channel.
	/// </summary>
	private bool CheckifVersionHigher(int channel)
	{
		try
		{
			int currentMajor = int.Parse(Utilities.Version.Substring(1, 1));
			int currentMinor = int.Parse(Utilities.Version.Substring(3, 1));
			int currentUpdate = int.Parse(Utilities.Version.Substring(5, 1));

			int devMajor = int.Parse(Utilities.ServerDevVersion.Substring(1, 1));
			int devMinor = int.Parse(Utilities.ServerDevVersion.Substring(3, 1));
			int devUpdate = int.Parse(Utilities.ServerDevVersion.Substring(5, 1));

			int stableMajor = int.Parse(Utilities.ServerStableVersion.Substring(1, 1));
			int stableMinor = int.Parse(Utilities.ServerStableVersion.Substring(3, 1));
			int stableUpdate = int.Parse(Utilities.ServerStableVersion.Substring(5, 1));

			int serverMajor = int.Parse(Utilities.ServerVersion.Substring(1, 1));
			int serverMinor = int.Parse(Utilities.ServerVersion.Substring(3, 1));
			int serverUpdate = int.Parse(Utilities.ServerVersion.Substring(5, 1));

			// Channel 0 compares ServerVersion, 1 ServerStableVersion, 2 ServerDevVersion; major
			// decides first, then minor, then update.
			if (channel == 0)
			{
				if (serverMajor > currentMajor)
				{
					return true;
				}

				if (serverMajor == currentMajor)
				{
					if (serverMinor > currentMinor)
					{
						return true;
					}
					else if (serverMinor == currentMinor)
					{
						return serverUpdate > currentUpdate;
					}
				}
				return false;
			}
			else if (channel == 1)
			{
				if (stableMajor > currentMajor)
				{
					return true;
				}

				if (stableMajor == currentMajor)
				{
					if (stableMinor > currentMinor)
					{
						return true;
					}
					else if (stableMinor == currentMinor)
					{
						return stableUpdate > currentUpdate;
					}
				}
				return false;
			}
			else if (channel == 2)
			{
				if (devMajor > currentMajor)
				{
					return true;
				}

				if (devMajor == currentMajor)
				{
					if (devMinor > currentMinor)
					{
						return true;
					}
					else if (devMinor == currentMinor)
					{
						return devUpdate > currentUpdate;
					}
				}
				return false;
			}

			return false;
		}
		catch (Exception)
		{
			return false;
		}
	}
}
