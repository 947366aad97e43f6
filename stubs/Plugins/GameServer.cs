// Stand-in for the Facebook build's game server (the PHP scripts behind ../php/*.php and the ../bin/ downloads): an HTTP
// server on 127.0.0.1 answering in the formats FacebookManager parses, from a data file of players, friends and gifts
// (GameServer.json ships beside it; the server keeps its copy, gameserver.json, up to date in the data folder).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

public static class GameServer
{
	// The game's RC4 key (FacebookManager.encryptedKey); the server shares it.
	const string Key = "RC4_KEY_PLACEHOLDER";
	// Purchase ids below this are counts and levels; the others are owned or not (FacebookManager's purchase map).
	const int CountedPurchases = 12;
	static readonly object gate = new object();
	static readonly HashSet<string> nonces = new HashSet<string>();
	static Hashtable data;
	static string url;

	static GameServer()
	{
		Engine.OnReset += () => { lock (gate) { data = null; Session = null; nonces.Clear(); } };
	}

	// The player the page has logged in (the PHP session): whose gifts use_gift.php marks used and the page sends.
	public static string Session { get; private set; }

	// The stand-in's control surface: starts the server on a free port (once a process) and returns the URL the web
	// player's files are served from (Engine.BaseUrl: "../php/x.php" resolves against it).
	public static string Start()
	{
		lock (gate)
		{
			if (url == null)
				url = Listen("GameServer", (path, query) => { lock (gate) return Answer(path, query); });
			return url + "game/";
		}
	}

	// An HTTP server on 127.0.0.1 (a free port) on a thread of its own, answering each GET with answer's bytes for its path
	// and query (null: 404); returns its URL. The version server's stand-in is one too.
	public static string Listen(string name, Func<string, NameValueCollection, byte[]> answer)
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string at = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(at);
		listener.Start();
		new Thread(() => Serve(listener, answer)) { IsBackground = true, Name = name }.Start();
		return at;
	}

	static void Serve(HttpListener listener, Func<string, NameValueCollection, byte[]> answer)
	{
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			byte[] body;
			try
			{
				body = answer(context.Request.Url.AbsolutePath, context.Request.QueryString);
			}
			catch (Exception e)
			{
				Console.WriteLine("[server] " + context.Request.Url.AbsolutePath + ": " + e.Message);
				body = null;
			}
			context.Response.StatusCode = body == null ? 404 : 200;
			if (body != null)
				context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	// The page's side: the logged-in player's profile as the page pushes it (hex RC4 JSON {"player":{...}}).
	public static string Profile(string facebookId)
	{
		lock (gate)
		{
			Hashtable player = Player(facebookId);
			Session = facebookId;
			Hashtable profile = new Hashtable(player);
			profile.Remove("friends");
			profile.Remove("reward_time");
			profile["hoursElapsed"] = player["reward_time"] == null ? "0" : ((long)(DateTime.Now - DateTime.Parse((string)player["reward_time"], CultureInfo.InvariantCulture)).TotalHours).ToString(CultureInfo.InvariantCulture);
			profile["dayOfTheMonth"] = DateTime.Now.Day.ToString(CultureInfo.InvariantCulture);
			return Encrypt(MiniJSON.jsonEncode(new Hashtable { { "player", profile } }));
		}
	}

	// The page's side: a gift (one supply drop) from the player to each of these friends, waiting in their inboxes.
	public static void SendGifts(string from, string[] to)
	{
		lock (gate)
		{
			IList gifts = (IList)Data()["gifts"];
			foreach (string id in to)
				gifts.Add(new Hashtable { { "id", (gifts.Count + 1).ToString(CultureInfo.InvariantCulture) }, { "gift_id", "1" }, { "sender_id", from }, { "recipient_id", id }, { "quantity", "1" }, { "send_date", Today }, { "used", "0" } });
			Save();
		}
	}

	// The stand-in's records, for the tests: a player's field, or a gift's by its id.
	public static object Record(string facebookId, string field)
	{
		lock (gate)
			return Player(facebookId)[field];
	}

	public static Hashtable Gift(string id)
	{
		lock (gate)
			return Find((IList)Data()["gifts"], "id", id);
	}

	static string Today
	{
		get { return DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); }
	}

	static byte[] Answer(string path, NameValueCollection query)
	{
		if (path.StartsWith("/bin/"))
		{
			byte[] bundle = new byte[path.Contains("game_data") ? 200000 : 100000];
			Encoding.ASCII.GetBytes("UnityWeb").CopyTo(bundle, 0);
			return bundle;
		}
		if (path.StartsWith("/pic/"))
			return new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 50, 0, 0, 0, 50, 8, 2, 0, 0, 0 };
		if (!path.StartsWith("/php/"))
			return null;
		string call = path.Substring(5);
		Hashtable d = query["d"] == null ? null : MiniJSON.jsonDecode(Decrypt(query["d"])) as Hashtable;
		string text;
		switch (call)
		{
		case "get_nonce.php":
			string nonce = Guid.NewGuid().ToString("N").Substring(0, 16);
			nonces.Add(nonce);
			return Encoding.ASCII.GetBytes(nonce);
		case "get_friend_leaderboards.php":
		case "get_world_wide_leaderboards.php":
			text = MiniJSON.jsonEncode(new Hashtable { { "friends", Leaderboard(Player((string)d["facebookId"]), call.StartsWith("get_friend")) } });
			break;
		case "get_friends_not_playing.php":
			ArrayList notPlaying = new ArrayList();
			foreach (Hashtable friend in (IList)Data()["not_playing"])
				if (((IList)Player((string)d["facebookId"])["friends"]).Contains(friend["uid"]))
					notPlaying.Add(new Hashtable(friend) { { "pic_square", Picture(friend["uid"]) } });
			text = MiniJSON.jsonEncode(new Hashtable { { "friends", notPlaying } });
			break;
		case "get_giftable_friends.php":
			ArrayList giftable = new ArrayList();
			foreach (Hashtable friend in Leaderboard(Player((string)d["facebookId"]), true))
				if ((string)friend["is_giftable"] == "1")
					giftable.Add(new Hashtable { { "facebook_id", friend["facebook_id"] }, { "name", friend["name"] }, { "pic_square", friend["pic_square"] } });
			text = MiniJSON.jsonEncode(giftable);
			break;
		case "get_inbox_contents.php":
			ArrayList inbox = new ArrayList();
			foreach (Hashtable gift in (IList)Data()["gifts"])
				if ((string)gift["recipient_id"] == (string)d["facebookId"] && (string)gift["used"] == "0")
					inbox.Add(gift);
			text = MiniJSON.jsonEncode(inbox);
			break;
		case "use_gift.php":
			Hashtable used = Find((IList)Data()["gifts"], "id", Decrypt(query["g"]));
			if (used != null && (string)used["recipient_id"] == Session)
			{
				used["used"] = "1";
				Save();
				Console.WriteLine("[server] gift " + used["id"] + " from " + used["sender_id"] + " marked used");
			}
			return Encoding.ASCII.GetBytes("success");
		case "purchase_item.php":
			text = Purchase(d);
			break;
		default:
			return Write(call, d) ? Encoding.ASCII.GetBytes("success") : null;
		}
		return Encoding.ASCII.GetBytes(Encrypt(text));
	}

	// coins or grubs spent on an item (or a free one recorded): "success", "failed" (a bad nonce) or "insufficient"
	static string Purchase(Hashtable d)
	{
		Hashtable player = Player((string)d["purchaser"]);
		if (!nonces.Remove((string)d["nonce"]))
			return "failed";
		bool free = (bool)d["isFree"], coins = (bool)d["isUsingCoins"];
		string currency = coins ? "coins" : "grub_count", unit = coins ? "coins" : "grubs";
		long cost = free ? 0 : Convert.ToInt64(d[coins ? "coinCost" : "grubCost"], CultureInfo.InvariantCulture);
		if (Number(player, currency) < cost)
		{
			Console.WriteLine("[server] purchase of item " + d["itemId"] + " refused: " + Number(player, currency) + " " + unit + ", " + cost + " needed");
			return "insufficient";
		}
		Add(player, currency, -cost);
		int item = Convert.ToInt32(d["itemId"], CultureInfo.InvariantCulture);
		if (item >= 0)
		{
			Hashtable purchase = Purchased(player, item);
			purchase["quantity"] = item < CountedPurchases ? (Convert.ToInt32(purchase["quantity"], CultureInfo.InvariantCulture) + 1).ToString(CultureInfo.InvariantCulture) : "1";
		}
		Save();
		Console.WriteLine("[server] purchase of item " + item + (free ? " (free)" : " for " + cost + " " + unit) + ": success");
		return "success";
	}

	// save_player_info, give_currency, register_daily_reward, use_item: false when the call is not known
	static bool Write(string call, Hashtable d)
	{
		if (call == "use_item.php")
		{
			Hashtable item = Purchased(Player((string)d["userId"]), int.Parse((string)d["purchaseId"], CultureInfo.InvariantCulture));
			item["quantity"] = Math.Max(0, int.Parse(item["quantity"].ToString(), CultureInfo.InvariantCulture) - 1).ToString(CultureInfo.InvariantCulture);
			Save();
			return true;
		}
		if (call != "save_player_info.php" && call != "give_currency.php" && call != "register_daily_reward.php")
			return false;
		if (!nonces.Remove((string)d["nonce"]))
		{
			Console.WriteLine("[server] " + call + " refused: the nonce is not one it gave out");
			return true;
		}
		if (call == "save_player_info.php")
		{
			Hashtable saved = (Hashtable)d["player"];
			Hashtable player = Player((string)saved["facebook_id"]);
			// The save carries no coins: those of the run come from the total coins' growth.
			Add(player, "coins", Math.Max(0, Number(saved, "total_coins") - Number(player, "total_coins")));
			foreach (DictionaryEntry field in saved)
				if (field.Key.ToString() == "purchases")
				{
					foreach (Hashtable purchase in (IList)((Hashtable)field.Value)["purchase"])
						if (purchase != null)
							Purchased(player, Convert.ToInt32(purchase["purchase_id"], CultureInfo.InvariantCulture))["quantity"] = Convert.ToString(purchase["quantity"], CultureInfo.InvariantCulture);
				}
				else if (field.Key.ToString() != "id")
					player[field.Key] = field.Value is double ? Convert.ToInt64(field.Value).ToString(CultureInfo.InvariantCulture) : field.Value;
			Console.WriteLine("[server] player " + player["facebook_id"] + " saved: score " + player["score"] + ", longest run " + player["longest_run"] + ", coins " + player["coins"] + ", level " + player["level"]);
		}
		else
		{
			Hashtable player = Player((string)d["userId"]);
			bool reward = call == "register_daily_reward.php";
			Add(player, "coins", long.Parse((string)d[reward ? "giveCoins" : "coins"], CultureInfo.InvariantCulture));
			Add(player, "grub_count", long.Parse((string)d[reward ? "giveGrubs" : "grubs"], CultureInfo.InvariantCulture));
			if (reward)
			{
				player["todaysReward"] = d["todaysReward"];
				player["tomorrowsReward"] = d["tomorrowsReward"];
				player["reward_time"] = DateTime.Now.ToString("s", CultureInfo.InvariantCulture);
			}
			Console.WriteLine("[server] " + (reward ? "daily reward " + d["todaysReward"] + " registered" : "currency given") + ": player " + player["facebook_id"] + " has " + player["coins"] + " coins, " + player["grub_count"] + " grubs");
		}
		Save();
		return true;
	}

	// The player and the friends who play (all players worldwide), with what the leaderboard shows
	static ArrayList Leaderboard(Hashtable player, bool friends)
	{
		ArrayList board = new ArrayList();
		foreach (Hashtable p in (IList)Data()["players"])
		{
			if (friends && p != player && !((IList)player["friends"]).Contains(p["facebook_id"]))
				continue;
			bool gifted = false;
			foreach (Hashtable gift in (IList)Data()["gifts"])
				gifted |= (string)gift["sender_id"] == (string)player["facebook_id"] && (string)gift["recipient_id"] == (string)p["facebook_id"] && (string)gift["send_date"] == Today;
			Hashtable row = new Hashtable { { "name", p["name"] }, { "pic_square", Picture(p["facebook_id"]) }, { "facebook_id", p["facebook_id"] }, { "is_giftable", gifted || p == player ? "0" : "1" } };
			foreach (string field in new[] { "score", "total_distance", "longest_run", "level" })
				row[field] = Number(p, field).ToString(CultureInfo.InvariantCulture);
			board.Add(row);
		}
		return board;
	}

	static string Picture(object facebookId)
	{
		return url + "pic/" + facebookId + ".png";
	}

	static Hashtable Player(string id)
	{
		foreach (Hashtable p in (IList)Data()["players"])
			if ((string)p["facebook_id"] == id || (string)p["id"] == id)
				return p;
		throw new ArgumentException("no player " + id);
	}

	// A purchase record of the player's, made when there is none
	static Hashtable Purchased(Hashtable player, int id)
	{
		IList list = (IList)((Hashtable)player["purchases"])["purchase"];
		Hashtable purchase = Find(list, "purchase_id", id.ToString(CultureInfo.InvariantCulture));
		if (purchase == null)
			list.Add(purchase = new Hashtable { { "purchase_id", id.ToString(CultureInfo.InvariantCulture) }, { "quantity", "0" } });
		return purchase;
	}

	static Hashtable Find(IList list, string field, string value)
	{
		foreach (Hashtable entry in list)
			if (entry != null && Convert.ToString(entry[field], CultureInfo.InvariantCulture) == value)
				return entry;
		return null;
	}

	static long Number(Hashtable record, string field)
	{
		return record[field] == null ? 0 : Convert.ToInt64(record[field], CultureInfo.InvariantCulture);
	}

	static void Add(Hashtable record, string field, long amount)
	{
		record[field] = (Number(record, field) + amount).ToString(CultureInfo.InvariantCulture);
	}

	// The data, read from the data folder's copy; a new copy is made from the shipped file, its players' last daily
	// rewards (reward_hours_ago) placed that many hours back from now
	static Hashtable Data()
	{
		if (data != null)
			return data;
		string path = Path.Combine(Engine.DataFolder, "gameserver.json");
		if (File.Exists(path))
			return data = (Hashtable)MiniJSON.jsonDecode(File.ReadAllText(path));
		data = (Hashtable)MiniJSON.jsonDecode(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Plugins", "GameServer.json")));
		foreach (Hashtable p in (IList)data["players"])
			if (p["reward_hours_ago"] != null)
			{
				p["reward_time"] = DateTime.Now.AddHours(-Number(p, "reward_hours_ago")).ToString("s", CultureInfo.InvariantCulture);
				p.Remove("reward_hours_ago");
			}
		Save();
		return data;
	}

	static void Save()
	{
		Directory.CreateDirectory(Engine.DataFolder);
		File.WriteAllText(Path.Combine(Engine.DataFolder, "gameserver.json"), MiniJSON.jsonEncode(data));
	}

	static string Encrypt(string text)
	{
		StringBuilder hex = new StringBuilder();
		foreach (byte b in Crypt(Encoding.UTF8.GetBytes(text)))
			hex.Append(b.ToString("x2"));
		return hex.ToString();
	}

	static string Decrypt(string hex)
	{
		byte[] bytes = new byte[hex.Length / 2];
		for (int i = 0; i < bytes.Length; i++)
			bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
		return Encoding.UTF8.GetString(Crypt(bytes));
	}

	static byte[] Crypt(byte[] bytes)
	{
		byte[] s = new byte[256];
		for (int i = 0; i < 256; i++)
			s[i] = (byte)i;
		for (int i = 0, j = 0; i < 256; i++)
		{
			j = (j + s[i] + Key[i % Key.Length]) & 0xFF;
			byte t = s[i];
			s[i] = s[j];
			s[j] = t;
		}
		byte[] result = new byte[bytes.Length];
		for (int n = 0, i = 0, j = 0; n < bytes.Length; n++)
		{
			i = (i + 1) & 0xFF;
			j = (j + s[i]) & 0xFF;
			byte t = s[i];
			s[i] = s[j];
			s[j] = t;
			result[n] = (byte)(bytes[n] ^ s[(s[i] + s[j]) & 0xFF]);
		}
		return result;
	}
}
