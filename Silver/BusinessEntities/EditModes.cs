namespace Silver.BusinessEntities
{
    /// <summary>
    /// A record is new (AddNew) or stored (Update, also called Edit).
    /// </summary>
    public enum EditModes
    {
        AddNew,
        Update,
        Edit = Update
    }
}
