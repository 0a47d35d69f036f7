/*
 * Lets the user pick a lookup property's value from a lookup table shown in a popup, and writes
 * the choice through the edit state. LoadLookup fetches the table for the current record, then
 * either opens the popup or clears a stored value that no row holds any more. A selection converts
 * the row key to the property's data type before passing the key and display text to
 * OnLookupUpdated. Validate reports an empty required property that is visible.
 */
using System.Data;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Silver.BusinessEntities;
using Silver.Blazor.ExtendedServices;
using Silver.Services;

namespace Silver.Blazor.Components.BusinessEntity.Property
{
    /// <summary>
    /// Picks the value of a lookup property from its lookup table in a popup.
    /// </summary>
    public partial class LookupInput : SbepInputBase
    {
        [Inject]
        IAppState appState { get; set; }

        [Inject]
        IControllerService controllerService { get; set; }

        private DataTable lookupTable;
        private bool popupVisible;
        private string? searchTerm;

        /// <summary>
        /// This is the key column of the OLE DB lookup domain, used to compare row keys with the
        /// stored value.
        /// </summary>
        private OleDbDomain Domain => Sbep.Mapping.Input.LookUp.Domains.OleDB;

        /// <summary>
        /// Reloads the lookup table (its where-appends read other properties). With openPopup the popup opens on
        /// it; otherwise a value that is no longer among the rows is cleared.
        /// </summary>
        public async Task LoadLookup(bool openPopup)
        {
            try
            {
                lookupTable = await controllerService.GetLookUpTableAsync(SbeEditState.Sbe.Data, Sbep);
            }
            catch (Exception ex)
            {
                ManageError(ex);
                // On a load failure, the previous table, if any, stays in place and the popup does
                // not open.
                Invalid = true;
                ValidationError = $"{Sbep.Mapping.Label.LabelText} lookup could not be loaded";
                await InvokeAsync(StateHasChanged);
                return;
            }

            if (openPopup)
            {
                searchTerm = null;
                popupVisible = true;
            }
            else if (Sbep.Value != null && !lookupTable.Rows.Cast<DataRow>().Any(r => Convert.ToString(r[Domain.KeyColumnName], CultureInfo.InvariantCulture) == Sbep.ValueToString))
            {
                await SbeEditState.OnLookupUpdated(Sbep.BaseMappingBaseEntityPropertyName, null, null);
            }
            await InvokeAsync(StateHasChanged);
        }

        private async Task OnItemSelection(KeyValuePair<string, string> item)
        {
            popupVisible = false;
            Invalid = false;
            await SbeEditState.OnLookupUpdated(Sbep.BaseMappingBaseEntityPropertyName, ToPropertyType(item.Key), item.Value);
        }

        /// <summary>
        /// "42" becomes the int 42 for an int property; a key that does not parse, such as "4.5"
        /// for int, and the keys of every other data type stay strings.
        /// </summary>
        private object ToPropertyType(string key) => Sbep.Mapping.DataType switch
        {
            "int" when int.TryParse(key, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) => i,
            "float" when double.TryParse(key, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) => d,
            _ => key
        };

        private async Task Clear()
        {
            await SbeEditState.OnLookupUpdated(Sbep.BaseMappingBaseEntityPropertyName, null, null);
        }

        public bool Validate()
        {
            var valid = !(Sbep.Required && SbeEditState.IsVisible(Sbep) && string.IsNullOrEmpty(Sbep.Value?.ToString()));
            ValidationError = valid ? null : $"{Sbep.Mapping.Label.LabelText} is Required!";
            Invalid = !valid;
            InvokeAsync(StateHasChanged);
            return valid;
        }
    }
}
