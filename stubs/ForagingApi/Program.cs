// Stands in for the app's content and user server (Datalayer.BaseUrl + "/api", plus the UniLogin school sign-in and the media files).
// It serves the API contract that the app's Datalayer reads. State lives in memory for the server's life.
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Http.Features;

namespace ForagingApi;

public static class Server
{
	public static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	static readonly string[] Feeds = { "Biotopes", "Sankelandskaber", "Recipes", "News", "Leksikon", "Ingredients", "Events" };

	public static void Main(string[] args) => Build(args).Run();

	// In-process use: var app = Server.Build(new[] { "--urls", "http://127.0.0.1:0" }); await app.StartAsync(); var baseUrl = app.Urls.First();
	// Optional "--seed <path>" reads another seed file instead of the embedded seed.json.
	public static WebApplication Build(string[] args)
	{
		var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ApplicationName = typeof(Server).Assembly.GetName().Name });
		if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5080");
		builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
		builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = 64 << 20);
		builder.Services.Configure<FormOptions>(o => { o.ValueLengthLimit = 64 << 20; o.MultipartBodyLengthLimit = 64 << 20; });
		var app = builder.Build();
		var store = new Store(builder.Configuration["seed"]);
		Map(app, store);
		return app;
	}

	static string Base(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}";
	static IResult Ok(object o) => Results.Json(o, Json);
	static IResult Error(int status, string message) => Results.Json(new { errorMessage = message }, Json, statusCode: status);
	static Dictionary<string, string> Params(HttpContext c) => (Dictionary<string, string>)c.Items["p"];
	static string Get(HttpContext c, string key) => Params(c).TryGetValue(key, out var v) && v != "null" ? v : null;

	static byte[] Base64(string s)
	{
		try { return string.IsNullOrWhiteSpace(s) || s == "null" ? null : Convert.FromBase64String(s); }
		catch (FormatException) { return Array.Empty<byte>(); }
	}

	static void Map(WebApplication app, Store store)
	{
		// Every /api call needs an access_token; params come from the query and, for forms, the body.
		app.Use(async (c, next) =>
		{
			if (c.Request.Path.StartsWithSegments("/api"))
			{
				var p = new Dictionary<string, string>();
				foreach (var kv in c.Request.Query) p[kv.Key] = kv.Value.ToString();
				if (c.Request.HasFormContentType)
					foreach (var kv in await c.Request.ReadFormAsync()) p[kv.Key] = kv.Value.ToString();
				c.Items["p"] = p;
				if (string.IsNullOrEmpty(p.GetValueOrDefault("access_token")))
				{
					await Error(401, "Manglende access_token.").ExecuteAsync(c);
					return;
				}
			}
			await next();
		});

		// Wraps an authorized call: checks user_id + user_token (401 otherwise) and runs under the store's lock.
		Delegate Authed(Func<HttpContext, User, IResult> f) => (HttpContext c) =>
		{
			lock (store.Gate)
			{
				var u = store.Authorized(Get(c, "user_id"), Get(c, "user_token"));
				return u == null ? Error(401, "Du er ikke logget ind.") : f(c, u);
			}
		};

		foreach (var feed in Feeds)
			app.MapGet("/api/" + feed, (HttpContext c) =>
			{
				var content = Get(c, "contentrequested") ?? "adult";
				if (content != "adult" && content != "child") return Error(400, "contentrequested skal være adult eller child.");
				string data, hash;
				lock (store.Gate) (data, hash) = store.Feed(feed.ToLowerInvariant(), content, Base(c));
				return Results.Text($"{{\"response_hash\":\"{hash}\",\"data\":{data}}}", "application/json; charset=utf-8");
			});

		app.MapGet("/api/Featured", (HttpContext c) =>
		{
			var content = Get(c, "contentrequested") ?? "adult";
			if (content != "adult" && content != "child") return Error(400, "contentrequested skal være adult eller child.");
			lock (store.Gate)
				return Results.Text($"{{\"data\":{store.Feed("featured", content, Base(c)).Data}}}", "application/json; charset=utf-8");
		});

		app.MapGet("/api/User", Authed((c, u) => Ok(store.UserInfo(u, Base(c)))));

		app.MapPost("/api/User/Login", (HttpContext c) =>
		{
			lock (store.Gate)
			{
				var u = store.ByEmail(Get(c, "email"));
				if (u == null || !Store.CheckPassword(u, Get(c, "password"))) return Ok(new { errorMessage = "Forkert e-mail eller adgangskode." });
				return Ok(new { userId = u.Id, user_token = u.Token });
			}
		});

		app.MapPost("/api/User/Create", (HttpContext c) =>
		{
			string name = Get(c, "name")?.Trim(), email = Get(c, "email")?.Trim(), password = Get(c, "password");
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
				return Ok(new { errorMessage = "Navn, e-mail og adgangskode skal udfyldes." });
			if (!email.Contains('@')) return Ok(new { errorMessage = "E-mailen er ikke gyldig." });
			lock (store.Gate)
			{
				if (store.ByEmail(email) != null) return Ok(new { errorMessage = "Der findes allerede en bruger med den e-mail." });
				var u = store.AddUser(name, email, password, false, Get(c, "newsletter") == "true");
				return Ok(new { userId = u.Id, user_token = u.Token });
			}
		});

		app.MapGet("/api/User/ForgotPass", (HttpContext c) =>
		{
			lock (store.Gate)
				return store.ByEmail(Get(c, "email")) == null
					? Error(400, "Der findes ingen bruger med den e-mail.")
					: Ok(new { message = "Vi har sendt dig en e-mail med en ny adgangskode." });
		});

		IResult Bookmark(HttpContext c, User u, bool add)
		{
			var type = Get(c, "bookmark_type") switch { "Ingredient" => "Ingredient", "Recipe" => "Recipe", _ => null };
			if (type == null || !int.TryParse(Get(c, "bookmark_id"), out var id)) return Error(400, "Ukendt bogmærke.");
			if (!add) { u.Bookmarks.RemoveAll(b => b.Type == type && b.EntityId == id); return Ok(new { success = true }); }
			if (!store.Exists(type == "Ingredient" ? "ingredients" : "recipes", id)) return Error(404, "Findes ikke.");
			var m = store.AddBookmark(u, type, id);
			return Ok(new { ID = m.Id, m.Type, entity_id = m.EntityId, Note = (string)null });
		}
		app.MapPost("/api/User/Bookmark", Authed((c, u) => Bookmark(c, u, true)));
		app.MapDelete("/api/User/Bookmark", Authed((c, u) => Bookmark(c, u, false)));

		app.MapPost("/api/User/Sank/{id:int}", Authed((c, u) =>
		{
			var ingredientId = int.Parse(c.GetRouteValue("id").ToString());
			if (!store.Exists("ingredients", ingredientId)) return Error(404, "Ingrediensen findes ikke.");
			byte[] image = null;
			Loc loc = null;
			try
			{
				var images = JsonSerializer.Deserialize<List<string>>(Get(c, "images") ?? "[]") ?? new List<string>();
				if (images.Count > 0) image = Convert.FromBase64String(images[0]);
				var location = Get(c, "location");
				if (!string.IsNullOrEmpty(location)) loc = JsonSerializer.Deserialize<Loc>(location, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
			}
			catch (Exception e) when (e is JsonException || e is FormatException) { return Error(400, "Billede eller position kunne ikke læses."); }
			var note = Get(c, "note");
			var s = store.AddSank(u, ingredientId, image, string.IsNullOrEmpty(note) ? null : note, loc);
			return Ok(new { SankId = s.Id });
		}));

		app.MapDelete("/api/User/Sank/{id:int}", Authed((c, u) =>
		{
			var id = int.Parse(c.GetRouteValue("id").ToString());
			if (u.Sanks.RemoveAll(s => s.Id == id) == 0) return Error(404, "Fundet findes ikke.");
			store.Uploads.Remove(id + ".jpg");
			return Ok(new { success = true });
		}));

		app.MapPost("/api/User/Update", Authed((c, u) =>
		{
			string name = Get(c, "name")?.Trim(), email = Get(c, "email")?.Trim(), password = Get(c, "newpassword");
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(email)) return Error(400, "Navn og e-mail skal udfyldes.");
			var other = store.ByEmail(email);
			if (other != null && other != u) return Error(400, "Der findes allerede en bruger med den e-mail.");
			var image = Base64(Get(c, "profile_image"));
			if (image != null && image.Length == 0) return Error(400, "Profilbilledet kunne ikke læses.");
			u.Name = name;
			u.Email = email;
			if (!string.IsNullOrWhiteSpace(password)) Store.SetPassword(u, password);
			if (image != null) store.SetAvatar(u, image);
			return Ok(store.UserInfo(u, Base(c)));
		}));

		// UniLogin stand-in: signs in as the one child user "Elev" and hands id + token back in the redirect URL.
		app.MapGet("/unilogin", (HttpContext c) =>
		{
			User u;
			lock (store.Gate) u = store.Users.FirstOrDefault(x => x.Child) ?? store.AddUser("Elev", null, null, true, false);
			return Results.Redirect($"{Base(c)}/unilogin/success?user_id={u.Id}&user_token={u.Token}");
		});
		app.MapGet("/unilogin/success", () => Results.Content(
			"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>UniLogin</title></head><body><p>Du er logget ind.</p></body></html>",
			"text/html; charset=utf-8"));

		app.MapGet("/media/uploads/{name}", (string name) =>
		{
			lock (store.Gate) return store.Uploads.TryGetValue(name, out var bytes) ? Results.Bytes(bytes, "image/jpeg") : Results.NotFound();
		});
		app.MapGet("/media/{**path}", (string path) =>
			path.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase) ? Results.Bytes(Mp3, "audio/mpeg") : Results.Bytes(Jpeg, "image/jpeg"));
	}

	// A valid 8x8 light-grey baseline JPEG: one DC-only block with one-symbol Huffman tables.
	static readonly byte[] Jpeg = Build8x8Jpeg();

	static byte[] Build8x8Jpeg()
	{
		var b = new List<byte> { 0xFF, 0xD8, 0xFF, 0xE0, 0, 16, (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 };
		b.AddRange(new byte[] { 0xFF, 0xDB, 0, 67, 0 }); b.AddRange(Enumerable.Repeat((byte)1, 64));       // quant table: all 1
		b.AddRange(new byte[] { 0xFF, 0xC0, 0, 11, 8, 0, 8, 0, 8, 1, 1, 0x11, 0 });                          // SOF0 8x8, 1 component
		foreach (var (cls, sym) in new[] { (0x00, 10), (0x10, 0) })                                          // DC: category 10; AC: EOB
		{
			b.AddRange(new byte[] { 0xFF, 0xC4, 0, 20, (byte)cls, 1 }); b.AddRange(new byte[15]); b.Add((byte)sym);
		}
		b.AddRange(new byte[] { 0xFF, 0xDA, 0, 8, 1, 1, 0, 0, 63, 0 });                                      // SOS
		b.AddRange(new byte[] { 0x5D, 0x0F, 0xFF, 0xD9 }); // "0" + 744 (=8*(221-128)) in 10 bits + EOB "0" + 1-padding; EOI
		return b.ToArray();
	}

	// A minute and a half of silence, as long as a short audio guide: 2500 MPEG-2 Layer III frames (8 kbit/s, 16 kHz, mono,
	// 36 bytes and 36 ms each) with empty side info.
	static readonly byte[] Mp3 = Enumerable.Range(0, 2500).SelectMany(_ => new byte[] { 0xFF, 0xF3, 0x18, 0xC0 }.Concat(new byte[32])).ToArray();
}
