using Syncfusion.Blazor;
using Silver.Application;
using Silver.Blazor.ExtendedServices;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents;

/// <summary>
/// Base class for the component generated from the folder's imports file.
/// </summary>
public partial class _Imports : SilverSolutionComponentBase
{
}
