// Stand-in for the game's version server (updates.example, studio.example and game-site.example: the *version.php that
// each build's title screen asks every 10th start, by build and platform): an HTTP server on 127.0.0.1 answering each of
// them with the latest version it was given.
using System.Text;

public static class VersionServer
{
	static string url;
	static string latest;

	// The stand-in's control surface: serves this latest version (the start's option) from a server started once a process,
	// and returns its URL, at which a setting (Engine.Hosts) points the code's version host.
	public static string Start(string version)
	{
		latest = version;
		if (url == null)
			url = GameServer.Listen("VersionServer", (path, query) => path.EndsWith("version.php") ? Encoding.ASCII.GetBytes(latest) : null);
		return url;
	}
}
