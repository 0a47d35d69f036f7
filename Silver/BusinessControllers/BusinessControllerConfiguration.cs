using Silver.Configuration;
using Silver.Models.Actions;
using Silver.Models.EditModel;

namespace Silver.BusinessControllers
{
    /// <summary>
    /// A controller of the solution: its main entity (by Name), sub controllers, triggers, methods,
    /// copy actions and rights.
    /// </summary>
    public class BusinessControllerConfiguration
    {
        public string Name { get; set; }
        public string UiName { get; set; }
        public string? Icon { get; set; }
        public string MainBusinessEntity { get; set; }
        public List<BusinessSubController> SubControllers { get; set; } = new();
        public EventTriggersConfiguration? EventTriggers { get; set; }
        public List<BusinessControllerExtendedMethod> ExtendedMethods { get; set; } = new();
        public List<SilverCopyAction> CopyActions { get; set; } = new();
        public ControllerRights Rights { get; set; } = new();
    }

    public class EventTriggersConfiguration
    {
        public List<EventTrigger> EventTrigger { get; set; } = new();
    }

    public class ControllerRights
    {
        public bool Create { get; set; } = true;
        public bool Retrieve { get; set; } = true;
        public bool Update { get; set; } = true;
        public bool Delete { get; set; } = true;
    }

    /// <summary>
    /// A method of the controller shown as a button.
    /// </summary>
    public class BusinessControllerExtendedMethod
    {
        public string Name { get; set; }
        public bool GuiButtonStateDisabled { get; set; }
        public ExtendedMethodConfiguration Configuration { get; set; } = new();
    }

    /// <summary>
    /// Condition names a property that must be true for the method to be offered; empty means always.
    /// </summary>
    public class ExtendedMethodConfiguration
    {
        public bool Inline { get; set; }
        public string UiName { get; set; }
        public string? Condition { get; set; }
    }
}
