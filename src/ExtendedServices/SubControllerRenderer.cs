/*
 * Returns a render fragment that places a SubControllerView for the given controller, passing the
 * title, page size and display flags as its parameters.
 */
using Microsoft.AspNetCore.Components;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents;
using Silver.Configuration;

namespace Silver.Blazor.ExtendedServices
{
    /// <summary>
    /// Renders a sub controller as a SubControllerView, which reads the cascaded edit state.
    /// </summary>
    public class SubControllerRenderer : ISubControllerRenderer
    {
        /// <summary>
        /// By default a page holds 15 rows and shows no search button and no title. Each call
        /// captures its own arguments, so every call yields an independent fragment.
        /// </summary>
        public RenderFragment Render(BusinessSubController controller, string? title = null, int initialPageSize = 15, bool showSearchBtn = false, bool showTitle = false)
        {
            return builder =>
            {
                builder.OpenComponent<SubControllerView>(0);
                // nameof ties these parameter names to SubControllerView's properties at compile
                // time, so renaming one of them breaks the build instead of failing at render
                // time.
                builder.AddComponentParameter(1, nameof(SubControllerView.SubController), controller);
                builder.AddComponentParameter(2, nameof(SubControllerView.Title), title);
                builder.AddComponentParameter(3, nameof(SubControllerView.PageSize), initialPageSize);
                builder.AddComponentParameter(4, nameof(SubControllerView.ShowSearchBtn), showSearchBtn);
                builder.AddComponentParameter(5, nameof(SubControllerView.ShowTitle), showTitle);
                builder.CloseComponent();
            };
        }
    }
}
