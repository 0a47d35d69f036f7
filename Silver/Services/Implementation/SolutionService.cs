/*
 * Deserializes the solution JSON once in the constructor and hands out that same SilverSolution
 * instance on every GetSolution call. Before it is stored, a relative SQLite Data Source in the
 * connection string is rewritten against the solution file's folder. The database is then found
 * there whatever the working directory is.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Data.Sqlite;
using Silver.Application;

namespace Silver.Services.Implementation
{
    /// <summary>
    /// Loads the solution file once; a relative SQLite data source is taken from the file's folder.
    /// </summary>
    public class SolutionService : ISolutionService
    {
        /// <summary>
        /// Property names match case-insensitively, comments and trailing commas are tolerated,
        /// enums are read as names, and type metadata may appear anywhere in an object.
        /// </summary>
        private static readonly JsonSerializerOptions options = new()
        {
            PropertyNameCaseInsensitive = true,
            AllowOutOfOrderMetadataProperties = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            Converters = { new JsonStringEnumConverter() }
        };

        private readonly SilverSolution solution;

        public SolutionService(string solutionFilePath)
        {
            // A file holding JSON null raises InvalidDataException; a missing file or malformed
            // JSON throws from File or JsonSerializer instead.
            solution = JsonSerializer.Deserialize<SilverSolution>(File.ReadAllText(solutionFilePath), options)
                ?? throw new InvalidDataException($"The solution file {solutionFilePath} is empty.");
            solution.Configuration.ConnectionString = ResolveDataSource(solution.Configuration.ConnectionString, Path.GetDirectoryName(Path.GetFullPath(solutionFilePath)));
        }

        public SilverSolution GetSolution() => solution;

        /// <summary>
        /// Uses the solution passed in, not the loaded one, and copies only its cards and grid
        /// layouts into a new object.
        /// </summary>
        public SilverSolutionConfigurations GetSolutionConfigurations(SilverSolution solution) => new()
        {
            BusinessEntityCards = solution.BusinessEntityCards,
            BusinessEntityGridLayouts = solution.BusinessEntityGridLayouts
        };

        private static string ResolveDataSource(string connectionString, string folder)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return connectionString;
            }
            var builder = new SqliteConnectionStringBuilder(connectionString);
            // Empty sources, in-memory databases and absolute paths are returned untouched.
            if (string.IsNullOrEmpty(builder.DataSource) || builder.DataSource == ":memory:" || Path.IsPathRooted(builder.DataSource))
            {
                return connectionString;
            }
            // For a solution at /app/sample/solution.json, "Data Source=data.db" becomes a Data
            // Source of /app/sample/data.db; the builder rebuilds the whole string.
            builder.DataSource = Path.Combine(folder, builder.DataSource);
            return builder.ToString();
        }
    }
}
