namespace Silver.Core
{
    /// <summary>
    /// One error message.
    /// </summary>
    public class Error
    {
        public Error(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
    }

    /// <summary>
    /// The errors of one operation.
    /// </summary>
    public class Errors : List<Error>
    {
    }
}
