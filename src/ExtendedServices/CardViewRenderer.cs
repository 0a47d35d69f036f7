using Microsoft.AspNetCore.Components;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form;
using Silver.Models.Template;

namespace Silver.Blazor.ExtendedServices
{
    /// <summary>
    /// Renders a card as a BeCardView, which fills the template from the cascaded edit state.
    /// </summary>
    public class CardViewRenderer : ICardViewRenderer
    {
        public RenderFragment Render(BeCard container)
        {
            return builder =>
            {
                builder.OpenComponent<BeCardView>(0);
                builder.AddComponentParameter(1, nameof(BeCardView.Card), container);
                builder.CloseComponent();
            };
        }
    }
}
