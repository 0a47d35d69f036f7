namespace Silver.BusinessEntities
{
    /// <summary>
    /// A lookup: its query gives the key and the display value of the choices.
    /// </summary>
    public class LookUpConfiguration
    {
        public LookUpDomains Domains { get; set; }
    }

    public class LookUpDomains
    {
        public OleDbDomain OleDB { get; set; }
    }

    public class OleDbDomain
    {
        public string Query { get; set; }
        public string KeyColumnName { get; set; }
        public string ValueColumnName { get; set; }
        public QueryExtensions QueryExtensions { get; set; } = new();
    }

    public class QueryExtensions
    {
        public WhereExtension Where { get; set; } = new();
    }

    public class WhereExtension
    {
        public List<WhereAppend> Appends { get; set; } = new();
    }

    /// <summary>
    /// Adds "AND ColumnName = value" to the query, the value taken as FieldValueFunction says
    /// ("BusinessEntityProperty:Name" is property Name of the record).
    /// </summary>
    public class WhereAppend
    {
        public string ColumnName { get; set; }
        public string FieldValueFunction { get; set; }
    }
}
