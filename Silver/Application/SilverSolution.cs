using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Models.Actions;
using Silver.Models.Dashboard.Grid;
using Silver.Models.Template;

namespace Silver.Application
{
    /// <summary>
    /// Root of a solution file: its configuration, controllers, entities, actions, methods, cards and layouts.
    /// </summary>
    public class SilverSolution
    {
        public SolutionConfiguration Configuration { get; set; } = new();
        public List<BusinessControllerConfiguration> BusinessControllers { get; set; } = new();
        public List<BusinessEntityConfiguration> BusinessEntities { get; set; } = new();
        public List<UserAction> UserActions { get; set; } = new();
        public List<EventAction> EventActions { get; set; } = new();
        public List<SolutionMethod> Methods { get; set; } = new();
        public List<BeCard> BusinessEntityCards { get; set; } = new();
        public List<GridLayoutModel> BusinessEntityGridLayouts { get; set; } = new();
    }

    /// <summary>
    /// Identity of a solution, its database and the user name of the stand-in sign-in.
    /// </summary>
    public class SolutionConfiguration
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string ConnectionString { get; set; }
        public string UserName { get; set; }
    }
}
