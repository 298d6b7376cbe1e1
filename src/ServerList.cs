/*
 * CreateDictionary builds a table from three request names to URLs under one root, and GetUrl
 * looks one up.
 */
using System.Collections.Generic;

/// <summary>
/// The game server's URLs by request name.
/// </summary>
public static class ServerList {

	private const string rootUrl = "https://api.example/hitomi_game/hitomi_game/";

	private static Dictionary<string, string> urls;

	public static void CreateDictionary () {
		urls = new Dictionary<string, string> ();
		urls.Add ("get_item_list", rootUrl + "game_data.php");
		urls.Add ("load_user_data_from_old_app_token", rootUrl + "old_app.php");
		urls.Add ("ralvalia", rootUrl + "game.php");
	}

	public static string GetUrl (string key) {
		// An unknown key throws KeyNotFoundException, and a call before CreateDictionary throws
		// NullReferenceException.
		return urls [key];
	}
}
