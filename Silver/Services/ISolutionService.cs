using Silver.Application;
using Silver.Models.Dashboard.Grid;
using Silver.Models.Template;

namespace Silver.Services
{
    /// <summary>
    /// Gives the loaded solution and its card and layout configurations.
    /// </summary>
    public interface ISolutionService
    {
        SilverSolution GetSolution();
        SilverSolutionConfigurations GetSolutionConfigurations(SilverSolution solution);
    }

    public class SilverSolutionConfigurations
    {
        public List<BeCard> BusinessEntityCards { get; set; } = new();
        public List<GridLayoutModel> BusinessEntityGridLayouts { get; set; } = new();
    }
}
