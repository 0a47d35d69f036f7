using Microsoft.AspNetCore.Components;
using Silver.BusinessEntities;
using Silver.Blazor.ExtendedServices;

namespace Silver.Blazor.Components.BusinessEntity.Property
{
    /// <summary>
    /// Base of SilverInput, LookupInput, ThumbnailInput and SilverSliderRange: the cascaded edit state, the
    /// property and its validation message; they redraw when the record, the edit mode or the validation changes.
    /// </summary>
    public abstract class SbepInputBase : SilverSolutionComponentBase, IDisposable
    {
        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState SbeEditState { get; set; }

        [Parameter]
        public BusinessEntityProperty Sbep { get; set; }

        protected bool Invalid { get; set; }
        protected string ValidationError { get; set; }

        protected override void OnInitialized()
        {
            SbeEditState.OnFormValidated += Redraw;
            SbeEditState.OnSbeChange += OnSbeChange;
            SbeEditState.OnEditModeChange += OnEditModeChange;
        }

        protected void Redraw() => InvokeAsync(StateHasChanged);

        private void OnSbeChange(bool changed) => Redraw();

        /// <summary>A message of the edit that ended (saved, cancelled) is not kept.</summary>
        protected virtual void OnEditModeChange()
        {
            Invalid = false;
            Redraw();
        }

        public void Dispose()
        {
            if (SbeEditState is null) return;
            SbeEditState.OnFormValidated -= Redraw;
            SbeEditState.OnSbeChange -= OnSbeChange;
            SbeEditState.OnEditModeChange -= OnEditModeChange;
        }
    }
}
