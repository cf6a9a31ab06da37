// CheckForUpdate and CheckifVersionHigher from a later version: never called here, and they need GetWebData and
// UpdaterWin, which exist nowhere. Kept out of the build (see README).
namespace RaltaRo;

public partial class MainWindow
{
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

	private bool CheckifVersionHigher(int channel)
	{
		try
		{
			int Major1 = int.Parse(Utilities.Version.Substring(1, 1));
			int Minor1 = int.Parse(Utilities.Version.Substring(3, 1));
			int Update1 = int.Parse(Utilities.Version.Substring(5, 1));

			int Major2 = int.Parse(Utilities.ServerDevVersion.Substring(1, 1));
			int Minor2 = int.Parse(Utilities.ServerDevVersion.Substring(3, 1));
			int Update2 = int.Parse(Utilities.ServerDevVersion.Substring(5, 1));

			int Major3 = int.Parse(Utilities.ServerStableVersion.Substring(1, 1));
			int Minor3 = int.Parse(Utilities.ServerStableVersion.Substring(3, 1));
			int Update3 = int.Parse(Utilities.ServerStableVersion.Substring(5, 1));

			int Major4 = int.Parse(Utilities.ServerVersion.Substring(1, 1));
			int Minor4 = int.Parse(Utilities.ServerVersion.Substring(3, 1));
			int Update4 = int.Parse(Utilities.ServerVersion.Substring(5, 1));

			if (channel == 0)
			{
				if (Major4 > Major1)
				{
					return true;
				}

				if (Major4 == Major1)
				{
					if (Minor4 > Minor1)
					{
						return true;
					}
					else if (Minor4 == Minor1)
					{
						return Update4 > Update1;
					}
				}
				return false;
			}
			else if (channel == 1)
			{
				if (Major3 > Major1)
				{
					return true;
				}

				if (Major3 == Major1)
				{
					if (Minor3 > Minor1)
					{
						return true;
					}
					else if (Minor3 == Minor1)
					{
						return Update3 > Update1;
					}
				}
				return false;
			}
			else if (channel == 2)
			{
				if (Major2 > Major1)
				{
					return true;
				}

				if (Major2 == Major1)
				{
					if (Minor2 > Minor1)
					{
						return true;
					}
					else if (Minor2 == Minor1)
					{
						return Update2 > Update1;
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
