// Stand-in for the PelraLio server, which cannot be had here: only the hub and the upload endpoint that PUpload calls.
// Start it with --urls and the API key that it accepts, for instance --urls http://localhost:5080 --ApiKey=my-key.
using Microsoft.AspNetCore.SignalR;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSignalR();
var app = builder.Build();
string apiKey = app.Configuration["ApiKey"];

app.MapHub<PuploadClientHub>("/puploadclienthub");
app.MapPost("/api/Patron/v2/pupload", async (HttpRequest request, IHubContext<PuploadClientHub> hub) =>
{
    var form = await request.ReadFormAsync();
    if (form["Key"] != apiKey)
    {
        return Results.Json(new { status = "401", message = "Invalid API key." }, statusCode: 401);
    }
    var file = form.Files["File"];
    string fileName = Path.GetFileName(file.FileName);
    int rows = 0;
    using (var reader = new StreamReader(file.OpenReadStream()))
    {
        while (await reader.ReadLineAsync() != null)
        {
            rows++;
        }
    }
    string template = form["Template"];
    string tenant = request.Host.Value.Split('.')[0];
    await hub.Clients.Group(tenant).SendAsync("puploadstatus", new { status = "200", message = $"{fileName}: {rows} rows imported." });
    return Results.Json(new { status = "200", message = $"{fileName} received: {rows} rows" + (template == null ? "." : $", template {template}.") });
});

app.Run();

// The tenants are the first labels of the server's host names, as PUpload takes them from its URL.
class PuploadClientHub : Hub
{
    public Task RegisterTenant(string tenant) => Groups.AddToGroupAsync(Context.ConnectionId, tenant);

    public Task UnRegisterTenant(string tenant) => Groups.RemoveFromGroupAsync(Context.ConnectionId, tenant);
}
