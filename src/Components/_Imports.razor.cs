namespace Silver.Blazor.Components;
/// <summary>
/// Every component in this namespace derives from SilverSolutionComponentBase through this class.
/// </summary>
public partial class _Imports : SilverSolutionComponentBase
{
    
}
