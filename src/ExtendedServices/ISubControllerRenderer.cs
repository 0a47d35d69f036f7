/*
 * Contract for producing a render fragment from a business sub-controller, with 15 rows per page
 * by default.
 */
using Silver.Configuration;
using Microsoft.AspNetCore.Components;


namespace Silver.Blazor.ExtendedServices
{
    public interface ISubControllerRenderer
    {
        RenderFragment Render(BusinessSubController controller, string? title = null, int initialPageSize = 15, bool showSearchBtn = false, bool showTitle = false);
    }
}
