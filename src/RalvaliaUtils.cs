using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The hash that every request to the game's servers carries: SHA-256 of a fixed string, keyed
/// (HMAC), as lowercase hex.
/// </summary>
public static class RalvaliaUtils {

	public const string PlaneStr = "YOUR_PLANE_STRING";
	public const string Key = "YOUR_HASH_KEY";
	public const string KeyGameData = "YOUR_GAME_DATA_KEY";

	public static string Sha256 (string plain, string key) {
		using (var hmac = new HMACSHA256 (Encoding.UTF8.GetBytes (key))) {
			byte[] hash = hmac.ComputeHash (Encoding.UTF8.GetBytes (plain));
			var sb = new StringBuilder ();
			foreach (byte b in hash) {
				sb.Append (b.ToString ("x2"));
			}
			return sb.ToString ();
		}
	}
}
