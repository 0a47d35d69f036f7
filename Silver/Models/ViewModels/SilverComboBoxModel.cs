namespace Silver.Models.ViewModels
{
    /// <summary>
    /// An item of a combo box or message list.
    /// </summary>
    public class SilverComboBoxModel
    {
    }
}
