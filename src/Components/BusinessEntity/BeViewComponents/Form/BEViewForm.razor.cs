using System;
using System.Threading.Tasks;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form;
using Silver.Blazor.Components.BusinessEntity.Name;
using Silver.Blazor.Models.Grid;
using Silver.Blazor.Models.Tree;
using Silver.Blazor.PageComponents.SideTreeView;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.BusinessEntities.Definitions;
using Silver.Core.Process;
using Silver.Core.SqlStatementBuilder;
using Silver.Models.EditModel.BusinessEntity;
using Silver.Models.EditModel.BusinessEntity.List;
using Syncfusion.Blazor.TreeView;
using Silver.Tenant;
using Silver.Models.SessionUser.BusinessEntityModels;
using Microsoft.AspNetCore.Components;
using Silver.Extensions;
using Silver.Security;
using Silver.Services;
using Silver.Models.EditModel.BusinessEntity.Property;
using Silver.Blazor.Components.BusinessEntity.Property;
using Silver.Blazor.ExtendedServices;
using Silver.Models.EditModel.BusinessEntity.Property.Input;
using Silver.Models.EditModel.BusinessEntity.Property.Input.DataOptions;
using Silver.Services.Implementation;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form
{
    public partial class BeViewForm
    {
        /// <summary>
        /// Lets a parent that holds a reference to this form force a re-render after it changes the
        /// shared edit state.
        /// </summary>
        public async Task Reload()
        {
            await InvokeAsync(StateHasChanged);
        }
    }
}
