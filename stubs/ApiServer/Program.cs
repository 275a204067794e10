// Replacement for the app's API server (which can't be had here), written from the app's calls:
// token, account and mobile endpoints over an in-memory store seeded from seed.json. Run alone
// with `dotnet run --project stubs/ApiServer -- --urls http://127.0.0.1:5080`, or in-process
// through ApiServer.StartAsync.
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

if (!args.Contains("--urls"))
    args = args.Concat(new[] { "--urls", "http://127.0.0.1:5080" }).ToArray();
await ApiServer.Build(args, quiet: false).RunAsync();

public static class ApiServer
{
    const string UnknownUser = "Username atau password tidak sesuai.";
    const string WrongPassword = "Password tidak sesuai, Silahkan klik lupa password untuk mereset password anda.";

    /// <summary>Starts the server in this process on url (port 0 takes a free one) and gives back
    /// the address it listens on, ending in a slash as Apps.APIServer does.</summary>
    public static async Task<string> StartAsync(string url)
    {
        var app = Build(new[] { "--urls", url }, quiet: true);
        await app.StartAsync();
        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        return address.TrimEnd('/') + "/";
    }

    public static WebApplication Build(string[] args, bool quiet)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        if (quiet)
            builder.Logging.ClearProviders();
        var app = builder.Build();
        var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));

        IResult Error(string message) => Results.BadRequest(new { Message = message });

        app.MapPost("/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var password = form["password"].ToString();
            foreach (var suffix in new[] { "~~EMAIL", "~~FACEBOOK" })
                if (password.EndsWith(suffix))
                    password = password[..^suffix.Length];
            lock (store)
            {
                var user = store.Find(form["username"]);
                if (user == null)
                    return Results.BadRequest(new { error = UnknownUser, error_description = UnknownUser });
                if (user.Password != password)
                    return Results.BadRequest(new { error = "invalid_grant", error_description = WrongPassword });
                var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
                store.Tokens[token] = user;
                return Results.Ok(new { access_token = token, token_type = "bearer", expires_in = 1209599, user = JsonSerializer.Serialize(user) });
            }
        });

        app.MapPost("/api/account/register", (AuthParam param) =>
        {
            if (string.IsNullOrEmpty(param.UserName) || string.IsNullOrEmpty(param.Password))
                return Error("Email dan password harus diisi.");
            lock (store)
            {
                if (store.Find(param.UserName) != null)
                    return Error($"Email {param.UserName} telah terdaftar.");
                store.Users.Add(new User
                {
                    Id = Guid.NewGuid().ToString(), Email = param.UserName, Password = param.Password,
                    FirstName = param.FirstName, Contact = param.Contact, Company = param.Company,
                    Source = param.Source, SocialId = param.SocialId, CreateDate = DateTime.UtcNow, IsActive = true
                });
                return Results.Ok();
            }
        });

        // The endpoints below answer 401 to a missing or unknown bearer token.
        var bearer = app.MapGroup("/api").AddEndpointFilter(async (context, next) =>
        {
            var header = context.HttpContext.Request.Headers.Authorization.ToString();
            lock (store)
                if (!header.StartsWith("Bearer ") || !store.Tokens.TryGetValue(header[7..], out var user))
                    return Results.Unauthorized();
                else
                    context.HttpContext.Items["user"] = user;
            return await next(context);
        });
        User Me(HttpContext context) => (User)context.Items["user"];

        bearer.MapGet("/mobile/profile", (HttpContext context) => { lock (store) return Results.Ok(Me(context)); });

        bearer.MapGet("/mobile/products", () => store.Headlines.OrderByDescending(h => h.PublishDate));

        bearer.MapGet("/mobile/prizes", (HttpContext context) =>
        {
            lock (store)
            {
                var me = Me(context);
                var prizes = store.Prizes.Select(p => me.Redeemed.TryGetValue(p.Id, out var at)
                    ? p with { IsActive = false, LastUpdateDate = at } : p).ToList();
                return Results.Ok(new { Prizes = prizes, User = me });
            }
        });

        bearer.MapPost("/mobile/point", (HttpContext context, QrParam param) =>
        {
            lock (store)
            {
                var me = Me(context);
                var point = store.Points.FirstOrDefault(p => p.Code == param.Code);
                if (point == null)
                    return Error("QR Code tidak dikenal.");
                if (!me.Scanned.Add(point.Code))
                    return Error("QR Code ini telah anda scan sebelumnya.");
                me.TotalPoint += point.Value;
                me.ItemsCollected++;
                return Results.Ok(new { point.Name, point.Description, point.Image, point.Value, me.TotalPoint, me.RedeemPoint });
            }
        });

        bearer.MapPost("/mobile/validate_redeem", (QrParam param) =>
            store.StaffCodes.Contains(param.Code) ? Results.Ok() : Error("QR Code staf tidak valid."));

        bearer.MapPost("/mobile/redeemprize", (HttpContext context, RedeemParam param) =>
        {
            lock (store)
            {
                var me = Me(context);
                var index = store.Prizes.FindIndex(p => p.Id == param.IdPrize);
                if (index < 0)
                    return Error("Item tidak ditemukan.");
                var prize = store.Prizes[index];
                if (!prize.IsActive || prize.IsEnabled || prize.Stock <= 0)
                    return Error("Item tidak tersedia.");
                if (me.Redeemed.ContainsKey(prize.Id))
                    return Error("Item ini telah anda redeem sebelumnya.");
                if (prize.Points > me.TotalPoint - me.RedeemPoint)
                    return Error("Poin anda tidak mencukupi.");
                me.RedeemPoint += prize.Points;
                me.Redeemed[prize.Id] = DateTime.UtcNow;
                store.Prizes[index] = prize with { Stock = prize.Stock - 1 };
                return Results.Ok();
            }
        });

        bearer.MapPost("/account/profile", (HttpContext context, AuthParam param) =>
        {
            lock (store)
            {
                var me = Me(context);
                me.FirstName = param.FirstName;
                me.Contact = param.Contact;
                me.Company = param.Company;
                me.LastUpdateDate = DateTime.UtcNow;
                return Results.Ok(me);
            }
        });

        return app;
    }
}

public record Headline(string Id, string Code, string Title, string Content, DateTime PublishDate);
public record Prize(string Id, string Name, int Stock, int Points, string Image, bool IsActive = true, bool IsEnabled = false, DateTime? LastUpdateDate = null);
public record PointCode(string Code, string Name, string Description, string Image, int Value);
public record AuthParam(string UserName, string Password, string FirstName, string Contact, string Company, string Source, string SocialId);
public record QrParam(string Code);
public record RedeemParam(string IdPrize, int? Points);

/// <summary>A user as the app's AspNetUserProfile reads it, with what the server keeps beside.</summary>
public class User
{
    public string Id { get; set; }
    public string Email { get; set; }
    public string FirstName { get; set; }
    public string Contact { get; set; }
    public string Company { get; set; }
    public int TotalPoint { get; set; }
    public int RedeemPoint { get; set; }
    public int ItemsCollected { get; set; }
    public DateTime? CreateDate { get; set; }
    public DateTime? LastUpdateDate { get; set; }
    public bool IsActive { get; set; }
    [JsonIgnore] public string Password { get; set; }
    [JsonIgnore] public string Source { get; set; }
    [JsonIgnore] public string SocialId { get; set; }
    [JsonIgnore] public HashSet<string> Scanned { get; } = new();
    [JsonIgnore] public Dictionary<string, DateTime> Redeemed { get; } = new();
}

public class Store
{
    public List<Headline> Headlines { get; set; }
    public List<Prize> Prizes { get; set; }
    public List<PointCode> Points { get; set; }
    public HashSet<string> StaffCodes { get; set; }
    [JsonIgnore] public List<User> Users { get; } = new();
    [JsonIgnore] public Dictionary<string, User> Tokens { get; } = new();

    public User Find(string email) => Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
}
