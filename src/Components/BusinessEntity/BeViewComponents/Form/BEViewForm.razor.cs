/*
 * Lets callers force this form to re-render, for example after they change SbeEditState.
 * InvokeAsync makes the call awaitable from any context and runs StateHasChanged on the renderer's
 * dispatcher.
 */
using System;
using System.Threading.Tasks;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Models.EditModel.BusinessEntity;
using Microsoft.AspNetCore.Components;
using Silver.Services;
using Silver.Blazor.Components.BusinessEntity.Property;
using Silver.Blazor.ExtendedServices;
using Silver.Services.Implementation;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form
{
    public partial class BeViewForm
    {
        public async Task Reload()
        {
            await InvokeAsync(StateHasChanged);
        }
    }
}
