/*
 * Builds the example web app: Razor components with interactive server rendering plus the Silver
 * services loaded from sample/solution.json. The sample database is created before the request
 * pipeline starts.
 */
using Example;
using Example.Components;
using Silver.Blazor;
using Silver.Services;
using Stubs.FileServer;

var builder = WebApplication.CreateBuilder(args);
var sampleFolder = Path.Combine(builder.Environment.ContentRootPath, "sample");

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddSilverBlazor(Path.Combine(sampleFolder, "solution.json"));

var app = builder.Build();

var solution = app.Services.GetRequiredService<ISolutionService>().GetSolution();
// Runs after Build because the connection string comes from the solution loaded by the registered
// solution service.
SampleDatabase.EnsureCreated(solution.Configuration.ConnectionString, Path.Combine(sampleFolder, "sample.sql"));

app.UseStaticFiles();
app.UseAntiforgery();
app.MapFileServerStandIn("/fileserver");
app.MapStaticAssets();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

app.Run();
