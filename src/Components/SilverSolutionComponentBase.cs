using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Silver.Application;

namespace Silver.Blazor.Components;

/// <summary>
/// Base of the library's components: receives the cascaded solution and logs errors.
/// </summary>
public class SilverSolutionComponentBase : ComponentBase
{
    [CascadingParameter(Name = "Solution")] public SilverSolution Solution { get; set; }

    [Inject] private ILogger<SilverSolutionComponentBase> Logger { get; set; }

    protected void ManageError(Exception e) => Logger.LogError(e, "{Component}: {Message}", GetType().Name, e.Message);
}
