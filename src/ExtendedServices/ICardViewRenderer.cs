/*
 * Contract for producing a Blazor render fragment from a card definition.
 */
using Microsoft.AspNetCore.Components;
using Silver.Models.Template;


namespace Silver.Blazor.ExtendedServices
{
    public interface ICardViewRenderer
    {
        RenderFragment Render(BeCard container);
    }
}
