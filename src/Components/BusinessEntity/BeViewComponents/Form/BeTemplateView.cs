/*
 * Picks which card to show for the cascaded record and hands it to the card view renderer. When a
 * grid item with a template id is cascaded, the card is looked up among the solution's business
 * entity cards by comparing each card's ControlId as a string; otherwise the edit state's own card
 * is used. A null card, including an id that matches no card, renders nothing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.ExtendedServices;
using Silver.Models.Dashboard.Grid;
using Silver.Models.Template;
using Silver.Services;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form
{
    /// <summary>
    /// Shows the record through its card: the grid item's template when it names one, otherwise
    /// the edit state's card.
    /// </summary>
    public class BeTemplateView : SilverSolutionComponentBase
    {
        [CascadingParameter(Name = "SbeEditState")] public SbeEditState SbeEditState { get; set; }
        [CascadingParameter(Name = "GridBusinessEntityItem")] public GridBusinessEntityItem GridBusinessEntityItem { get; set; }
        [Inject] private ICardViewRenderer cardViewRenderer { get; set; }
        [Inject] private ISolutionService solutionService { get; set; }

        private BeCard GetCard()
        {
            if (GridBusinessEntityItem?.TemplateId != null)
            {
                return solutionService.GetSolutionConfigurations(SbeEditState.Solution).BusinessEntityCards?
                    .FirstOrDefault(x => x.ControlId.ToString() == GridBusinessEntityItem.TemplateId);
            }
            return SbeEditState.Card;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var card = GetCard();
            if (card != null)
            {
                builder.AddContent(0, cardViewRenderer.Render(card));
            }
        }
    }
}
