// Stand-in for the Privivel orders service: sign-in with bearer tokens, the reference data, order
// records in a data folder and promotional images per screen. Its files lie beside this one.
using System.Collections.Concurrent;
using System.Text.Json;
using Azure.Storage.Blobs;

// Serves a loopback HTTP API: sign-in checks the users file and returns a random token held only
// in memory, which the alloys and order routes need as a Bearer header; orders are saved as JSON
// named by CADNumber, and screen images are picked at random.
var home = Environment.GetEnvironmentVariable("ORDERS_SERVICE_HOME") ?? Directory.GetCurrentDirectory();
var dataDir = Environment.GetEnvironmentVariable("ORDERS_SERVICE_DATA") ?? Path.Combine(home, "data");
Directory.CreateDirectory(dataDir);
var users = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(home, "users.json")));
var tokens = new ConcurrentDictionary<string, string>();

var storage = Environment.GetEnvironmentVariable("PRIVIVEL_STORAGE_CONNECTION") ?? "UseDevelopmentStorage=true";
new BlobServiceClient(storage).GetBlobContainerClient("rhinofiles").CreateIfNotExists();

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls("http://127.0.0.1:5080");
var app = builder.Build();

string User(HttpRequest request)
{
    var header = request.Headers.Authorization.ToString();
    return header.StartsWith("Bearer ") && tokens.TryGetValue(header.Substring(7), out var user) ? user : null;
}

app.MapPost("/api/Authentication", (LoginModel login) =>
{
    if (string.IsNullOrEmpty(login?.Login) || string.IsNullOrEmpty(login.Password))
        return Results.BadRequest();
    if (!users.TryGetValue(login.Login, out var password) || password != login.Password)
        return Results.Unauthorized();
    var token = Guid.NewGuid().ToString("N");
    tokens[token] = login.Login;
    return Results.Text(token);
});

app.MapGet("/api/file/alloys", (HttpRequest request) =>
    User(request) == null ? Results.Unauthorized()
        : Results.Text(File.ReadAllText(Path.Combine(home, "jewellery-master.json")), "application/json"));

app.MapPost("/api/file/postorder", async (HttpRequest request) =>
{
    var user = User(request);
    if (user == null) return Results.Unauthorized();
    if (!request.HasFormContentType) return Results.BadRequest();
    var form = await request.ReadFormAsync();
    var fields = new[] { "entity", "zipName", "wasCancelled", "CADNumber" };
    if (fields.Any(f => string.IsNullOrEmpty(form[f]))) return Results.BadRequest();
    var order = fields.ToDictionary(f => f, f => (string)form[f]);
    order["user"] = user;
    File.WriteAllText(Path.Combine(dataDir, order["CADNumber"] + ".json"), JsonSerializer.Serialize(order));
    return Results.Ok();
});

app.MapGet("/api/file/getImgForScreen", (int screenID) =>
{
    var images = Directory.GetFiles(Path.Combine(home, "images"), $"screen{screenID}-*.png");
    return images.Length == 0 ? Results.NotFound()
        : Results.File(File.ReadAllBytes(images[Random.Shared.Next(images.Length)]), "image/png");
});

app.Run();

record LoginModel(string Login, string Password);
