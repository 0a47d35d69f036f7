namespace Silver.Models.Actions
{
    /// <summary>
    /// Opens a record of the user action's target controller in a form; the record is the acting one when it belongs to that controller, else a new one.
    /// </summary>
    public class UpdateEntityFormAction : BaseAction, IEntityFormAction, IEntityAction
    {
        public bool UpsertOnConfirm { get; set; }
        public bool SuppressNotification { get; set; }
        public bool SuppressError { get; set; }
    }

    public interface IEntityFormAction
    {
        bool UpsertOnConfirm { get; set; }
    }

    public interface IEntityAction
    {
        bool SuppressNotification { get; set; }
        bool SuppressError { get; set; }
    }
}
