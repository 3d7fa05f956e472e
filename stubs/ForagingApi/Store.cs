// Stands in for the app's content and user server: the seed content and the users, bookmarks, finds and uploads, all in memory.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ForagingApi;

public class Loc
{
	public double Latitude { get; set; }
	public double Longitude { get; set; }
}

public class Sank
{
	public int Id, IngredientId;
	public bool HasImage;
	public string Note;
	public long Timestamp;
	public Loc Location;
}

public class Mark
{
	public int Id, EntityId;
	public string Type;
}

public class User
{
	public int Id;
	public string Name, Email, Password, Token, AvatarKey;
	public bool Child, Newsletter;
	public int FindsMade;
	public List<Mark> Bookmarks = new();
	public List<Sank> Sanks = new();
	public Dictionary<int, long> BadgesWon = new();
}

public class Store
{
	public readonly object Gate = new();
	public readonly JsonObject Seed;
	public readonly List<User> Users = new();
	public readonly Dictionary<string, byte[]> Uploads = new();
	int nextUser = 1, nextSank = 1, nextMark = 1;

	public Store(string seedPath)
	{
		var json = seedPath != null
			? File.ReadAllText(seedPath)
			: new StreamReader(typeof(Store).Assembly.GetManifestResourceStream("ForagingApi.seed.json")).ReadToEnd();
		Seed = JsonNode.Parse(json).AsObject();
	}

	public bool Exists(string seedKey, int id) =>
		Seed[seedKey].AsArray().Any(x => (int)x["id"] == id);

	// Call under Gate: JsonNode materializes lazily, so even reads are not thread-safe.
	// The seed array for the requested kind (content "adult" or "child") with every "/media/..." string made absolute: an entry
	// whose "content" is the other kind is left out (an entry without it, or whose "content" is its body, goes to both).
	// The hash is SHA-256 (hex) of the data array exactly as sent.
	public (string Data, string Hash) Feed(string seedKey, string content, string baseUrl)
	{
		var entries = Seed[seedKey].AsArray().Where(e => !(e["content"] is JsonValue kind && (string)kind != content));
		var data = Absolute(new JsonArray(entries.Select(e => e.DeepClone()).ToArray()), baseUrl).ToJsonString(Server.Json);
		return (data, Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(data))));
	}

	static JsonNode Absolute(JsonNode node, string baseUrl)
	{
		if (node is JsonObject o)
			foreach (var key in o.Select(p => p.Key).ToList()) { var n = Absolute(o[key], baseUrl); if (n != o[key]) o[key] = n; }
		else if (node is JsonArray a)
			for (var i = 0; i < a.Count; i++) { var n = Absolute(a[i], baseUrl); if (n != a[i]) a[i] = n; }
		else if (node is JsonValue v && v.TryGetValue(out string s) && s.StartsWith("/media/"))
			return JsonValue.Create(baseUrl + s);
		return node;
	}

	public User ByEmail(string email) =>
		Users.FirstOrDefault(u => !string.IsNullOrEmpty(u.Email) && string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

	public User Authorized(string userId, string token) =>
		int.TryParse(userId, out var id) && !string.IsNullOrEmpty(token)
			? Users.FirstOrDefault(u => u.Id == id && u.Token == token)
			: null;

	public User AddUser(string name, string email, string password, bool child, bool newsletter)
	{
		var u = new User { Id = nextUser++, Name = name, Email = email?.Trim(), Child = child, Newsletter = newsletter,
			Token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(24)) };
		SetPassword(u, password ?? "");
		Users.Add(u);
		return u;
	}

	public static void SetPassword(User u, string password) => u.Password = password;

	public static bool CheckPassword(User u, string password) => u.Password == (password ?? "");

	public Sank AddSank(User u, int ingredientId, byte[] image, string note, Loc loc)
	{
		var s = new Sank { Id = nextSank++, IngredientId = ingredientId, HasImage = image != null, Note = note, Location = loc,
			Timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
		if (image != null) Uploads[s.Id + ".jpg"] = image;
		u.Sanks.Add(s);
		u.FindsMade++;
		// A badge is won when the number of finds ever made reaches its "finds"; it stays won.
		foreach (var b in Seed["badges"].AsArray())
			if (u.FindsMade >= (int)b["finds"] && !u.BadgesWon.ContainsKey((int)b["id"]))
				u.BadgesWon[(int)b["id"]] = s.Timestamp;
		return s;
	}

	public Mark AddBookmark(User u, string type, int entityId)
	{
		var m = u.Bookmarks.FirstOrDefault(b => b.Type == type && b.EntityId == entityId);
		if (m == null) u.Bookmarks.Add(m = new Mark { Id = nextMark++, Type = type, EntityId = entityId });
		return m;
	}

	public void SetAvatar(User u, byte[] image)
	{
		if (u.AvatarKey != null) Uploads.Remove(u.AvatarKey);
		u.AvatarKey = $"avatar-{u.Id}-{Guid.NewGuid():N}.jpg";
		Uploads[u.AvatarKey] = image;
	}

	// GET /api/User, with the names that the app's UserInfo reads.
	public object UserInfo(User u, string baseUrl) => new
	{
		UserId = u.Id,
		Data = new
		{
			u.Name,
			Email = u.Email ?? "",
			Avatar = u.AvatarKey == null ? "" : $"{baseUrl}/media/uploads/{u.AvatarKey}",
			Bookmarks = u.Bookmarks.Select(b => new { ID = b.Id, b.Type, entity_id = b.EntityId, Note = (string)null }).ToList(),
			SankedItems = u.Sanks.Select(s => new
			{
				SankId = s.Id,
				IngredientID = s.IngredientId,
				Image = s.HasImage ? $"{baseUrl}/media/uploads/{s.Id}.jpg" : null,
				s.Note,
				s.Timestamp,
				s.Location,
			}).ToList(),
			Badges = Seed["badges"].AsArray().Select(b => new
			{
				ID = (int)b["id"],
				Name = (string)b["name"],
				Description = (string)b["description"],
				UserHasBadge = u.BadgesWon.ContainsKey((int)b["id"]),
				Timestamp = u.BadgesWon.GetValueOrDefault((int)b["id"]),
			}).ToList(),
		},
	};
}
