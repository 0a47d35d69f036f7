using Microsoft.Data.Sqlite;

namespace Example;

/// <summary>
/// Creates the sample's SQLite database from its SQL script the first time it is opened.
/// </summary>
public static class SampleDatabase
{
    public static void EnsureCreated(string connectionString, string sqlFile)
    {
        using var connection = new SqliteConnection(connectionString);
        connection.Open();
        using var check = connection.CreateCommand();
        check.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table'";
        if ((long)check.ExecuteScalar()! > 0)
        {
            return;
        }
        using var create = connection.CreateCommand();
        create.CommandText = File.ReadAllText(sqlFile);
        create.ExecuteNonQuery();
    }
}
