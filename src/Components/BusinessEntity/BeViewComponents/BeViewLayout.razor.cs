/*
 * Code-behind for a Blazor layout that turns view-toolbar button clicks into calls on a cascaded
 * SbeEditState and builds a media-query string from its layout's Columns value. The edit state
 * comes from the surrounding component through the cascading parameter named "SbeEditState" and
 * must be present before parameters are set.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Silver.Blazor.ExtendedServices;

using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Models;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using static Silver.Models.Template.CardButton;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents;

public partial class BeViewLayout : SilverSolutionComponentBase
{
    private string mediaQuery;

    [Inject]
    private NavigationManager navManager { get; set; }

    [Inject]
    private ISubControllerRenderer SubControllerRenderer { get; set; }


    [CascadingParameter(Name = "SbeEditState")]
    public SbeEditState SbeEditState { get; set; }

    protected override void OnParametersSet()
    {
        // When SbeDetailsLayout is null, mediaQuery keeps its previous value, which is null on the
        // first render; Columns 600 gives "max-width:600px".
        if (SbeEditState.SbeDetailsLayout != null)
        {
            mediaQuery = $"max-width:{SbeEditState.SbeDetailsLayout.Columns}px";
        }
    }
    
    private void HandleButtonClick(BeViewButtonMode mode)
    {
        // Modes without a case here are ignored.
        switch (mode)
        {
            case BeViewButtonMode.RestoreFromDelete:
                // Restoring from delete switches back to edit mode and marks the state as changed.
                SbeEditState.EditMode = true;
                SbeEditState.SetSbeChange(true);
                break;
            case BeViewButtonMode.Cancel:
                SbeEditState.ClickCancel();
                break;
            case BeViewButtonMode.Delete:
                SbeEditState.NotifyOnDelete();
                break;
            // Both modes raise the same save notification in this method.
            case BeViewButtonMode.Save:
            case BeViewButtonMode.GoToMainPageOnSave:
                SbeEditState.NotifyOnSave();
                break;
            case BeViewButtonMode.SaveAndNewCopy:
            case BeViewButtonMode.DraftCopy:
                SbeEditState.NotifyOnSaveAndCopy();
                break;
            case BeViewButtonMode.SaveAndNew:
                SbeEditState.NotifyOnSaveAndNew();
                break;
        }
    }
    
    public void DisableSwiping(SelectingEventArgs args)
    {
        // Only selections triggered by a swipe are cancelled; other selections proceed.
        if (args.IsSwiped)
        {
            args.Cancel = true;
        }
    }
}
