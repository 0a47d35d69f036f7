global using static Silver.Blazor.Tests.BeViewQueries;
using AngleSharp.Dom;
using Bunit;
using Bunit.Rendering;
using Example;
using Microsoft.AspNetCore.Components;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Silver.Application;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;
using Silver.Models.Template;
using Silver.Services;
using Syncfusion.Blazor.Popups;

namespace Silver.Blazor.Tests;

/// <summary>
/// A bUnit context joined as the example joins the library: AddSilverBlazor over a fresh copy of the
/// sample solution and its database.
/// </summary>
public abstract class SampleContext : BunitContext
{
    protected readonly SilverSolution Solution;
    protected readonly IControllerService Controllers;
    private readonly string folder;

    // Renders wait on the thread pool, which the test classes running in parallel share.
    static SampleContext() => ThreadPool.SetMinThreads(64, 64);

    protected SampleContext()
    {
        folder = Directory.CreateTempSubdirectory("silver-tests").FullName;
        foreach (var file in new[] { "solution.json", "sample.sql" })
        {
            File.Copy(Path.Combine(AppContext.BaseDirectory, "sample", file), Path.Combine(folder, file));
        }
        Services.AddSilverBlazor(Path.Combine(folder, "solution.json"));
        Services.AddFakeLogging();
        JSInterop.Mode = JSRuntimeMode.Loose;
        Solution = Services.GetRequiredService<ISolutionService>().GetSolution();
        SampleDatabase.EnsureCreated(Solution.Configuration.ConnectionString, Path.Combine(folder, "sample.sql"));
        Controllers = Services.GetRequiredService<IControllerService>();
    }

    /// <summary>The edit state the example's record page builds for a stored record.</summary>
    protected SbeEditState EditState(string controller, string key, BeCard? card = null)
    {
        var bc = Controllers.GetController(controller);
        var sbe = Controllers.GetSbeAsync(bc, key).GetAwaiter().GetResult();
        return new SbeEditState(Solution, bc, sbe, card, Services);
    }

    /// <summary>Renders the dialog provider of the host's layout beside BEView, with the host's cascades.</summary>
    protected IRenderedComponent<ContainerFragment> RenderView(SbeEditState state, EventCallback<string> onComplete = default) => Render(builder =>
    {
        builder.OpenComponent<SfDialogProvider>(0);
        builder.CloseComponent();
        builder.OpenComponent<CascadingValue<SilverSolution>>(1);
        builder.AddComponentParameter(2, "Name", "Solution");
        builder.AddComponentParameter(3, "Value", Solution);
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(inner =>
        {
            inner.OpenComponent<CascadingValue<SbeEditState>>(0);
            inner.AddComponentParameter(1, "Name", "SbeEditState");
            inner.AddComponentParameter(2, "Value", state);
            inner.AddComponentParameter(3, "ChildContent", (RenderFragment)(view =>
            {
                view.OpenComponent<BEView>(0);
                view.AddComponentParameter(1, "OnCompelete", onComplete);
                view.CloseComponent();
            }));
            inner.CloseComponent();
        }));
        builder.CloseComponent();
    });

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        SqliteConnection.ClearAllPools();
        try
        {
            Directory.Delete(folder, true);
        }
        catch (IOException)
        {
            // A component's background load (ReplyView, grid tiles) may still open the database.
        }
    }
}

/// <summary>Finds the fields and buttons of a rendered BEView by their visible text, and reads stored records.</summary>
internal static class BeViewQueries
{
    /// <summary>How long a test waits for the renderer; generous, as parallel tests can starve the thread pool.</summary>
    public static readonly TimeSpan Patience = TimeSpan.FromSeconds(5);

    public static IElement Field(this IRenderedComponent<ContainerFragment> view, string label)
        => view.Wait(() => view.FindAll(".sbep-container").FirstOrDefault(x => x.QuerySelector(".label .label")?.TextContent.Trim() == label));

    public static string Value(this IRenderedComponent<ContainerFragment> view, string label)
        => view.Field(label).QuerySelector(".value")!.TextContent.Trim();

    public static void Enter(this IRenderedComponent<ContainerFragment> view, string label, string text)
        => view.Wait(() => view.Field(label).QuerySelector("input")).Change(text);

    public static string[] Labels(this IElement scope)
        => scope.QuerySelectorAll(".sbep-container .label .label").Select(x => x.TextContent.Trim()).ToArray();

    /// <summary>The first button with the text, within the scope (a selector) when one is given.</summary>
    public static IElement Button<T>(this IRenderedComponent<T> view, string text, string scope = "") where T : IComponent
        => view.Wait(() => view.FindAll(scope + " button").FirstOrDefault(x => x.TextContent.Trim() == text));

    public static List<IBusinessEntity> Stored(this IControllerService controllers, string controller)
        => controllers.GetSbelAsync(controllers.GetController(controller), []).GetAwaiter().GetResult().Select(x => x.Data).ToList();

    public static IBusinessEntity Stored(this IControllerService controllers, string controller, string key)
        => controllers.GetSbeAsync(controllers.GetController(controller), key).GetAwaiter().GetResult().Data;

    private static IElement Wait<T>(this IRenderedComponent<T> view, Func<IElement?> find) where T : IComponent
    {
        IElement? found = null;
        view.WaitForState(() => (found = find()) != null, Patience);
        return found!;
    }
}
