/*
 * Maps the solution's business controllers to tables in a SQLite database. Each read builds a
 * SELECT through ReadAsync, which turns rows into records in Update mode and then fills their
 * lookup values. Each write clears Errors and runs an insert, update or delete through RunAsync,
 * which turns any exception into a Failed result and an entry in Errors. Every statement opens its
 * own connection, and values pass through ToDb and FromDb to convert between property types and
 * stored forms. Errors belongs to the instance, so it reflects the last write made through it.
 */
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Silver.Application;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models;
using Silver.Utilities;

namespace Silver.Services.Implementation
{
    /// <summary>
    /// Controllers of the solution and their records in its SQLite database. Every mapping is a column of
    /// the entity's table; names come from the configuration only, values are always parameters.
    /// </summary>
    public partial class ControllerService : IControllerService
    {
        private readonly SilverSolution solution;
        private readonly IUserService userService;

        public ControllerService(ISolutionService solutionService, IUserService userService)
        {
            // The solution is fetched once and kept for the instance's lifetime.
            solution = solutionService.GetSolution();
            this.userService = userService;
        }

        public Errors Errors { get; } = new();

        public SilverBusinessController GetController(string name)
        {
            // Controller and entity names match case-sensitively, and a missing one throws
            // KeyNotFoundException. Each call builds a new controller with a new main record.
            var configuration = solution.BusinessControllers.FirstOrDefault(c => c.Name == name)
                ?? throw new KeyNotFoundException($"No business controller named {name}.");
            var entity = solution.BusinessEntities.FirstOrDefault(e => e.Name == configuration.MainBusinessEntity)
                ?? throw new KeyNotFoundException($"No business entity named {configuration.MainBusinessEntity}.");
            var bc = new SilverBusinessController { Configuration = configuration };
            bc.MainBusinessEntity = bc.InstantiateSilverBusinessEntity(entity);
            return bc;
        }

        /// <summary>
        /// Nothing is written to the database; the record is a fresh instance of the main entity's
        /// configuration.
        /// </summary>
        public Task<SilverBusinessEntity> GetNewSbe(SilverBusinessController bc)
            => Task.FromResult(bc.InstantiateSilverBusinessEntity(bc.MainBusinessEntity.Configuration));

        public async Task<SilverBusinessEntity> GetSbeAsync(SilverBusinessController bc, string key)
        {
            var data = bc.MainBusinessEntity.Configuration.Data;
            // A throwaway record, built from the configuration only to find the key property and
            // its mapping.
            var keyProperty = new BusinessEntity(data, EditModes.AddNew).KeyProperty;
            // The key text is converted to its stored form first, so for an int key "42" is bound
            // as the integer 42. No match throws KeyNotFoundException.
            var found = await ReadAsync(bc, $" WHERE {Quote(keyProperty.Name)} = @p0", new List<object> { ToDb(keyProperty.Mapping, key) });
            return found.FirstOrDefault() ?? throw new KeyNotFoundException($"No {data.Name} with key {key}.");
        }

        public Task<List<SilverBusinessEntity>> GetSbelAsync(SilverBusinessController bc, List<SearchFieldModel> searchFields)
        {
            var template = new BusinessEntity(bc.MainBusinessEntity.Configuration.Data, EditModes.AddNew);
            var conditions = new List<string>();
            var values = new List<object>();
            foreach (var field in searchFields)
            {
                var property = template.Property(field.PropertyName)
                    ?? throw new ArgumentException($"{template.Configuration.Name} has no property {field.PropertyName}.");
                var column = Quote(property.Name);
                // EQ with a null value is treated like ISNull, matching both NULL and empty text.
                if (field.Operator == "ISNull" || (field.Operator == "EQ" && field.Value == null))
                {
                    conditions.Add($"({column} IS NULL OR {column} = '')");
                }
                else if (field.Operator == "EQ")
                {
                    // Parameter numbers follow the value count, not the field index. For example,
                    // fields ISNull A, EQ B=1 and EQ C=2 give (A IS NULL OR A = '') AND B = @p0
                    // AND C = @p1.
                    conditions.Add($"{column} = @p{values.Count}");
                    values.Add(ToDb(property.Mapping, field.Value));
                }
                else
                {
                    // This method is not async, so this exception and the missing-property one
                    // reach the caller directly rather than through the returned task.
                    throw new NotSupportedException($"Search operator {field.Operator} is not supported.");
                }
            }
            // An empty list reads all records, ordered by key.
            var where = conditions.Count == 0 ? "" : " WHERE " + string.Join(" AND ", conditions);
            return ReadAsync(bc, where + $" ORDER BY {Quote(template.KeyProperty.Name)}", values);
        }

        public async Task<SilverActionResult> InsertSbeAsync(IBusinessEntity data)
        {
            Errors.Clear();
            return await RunAsync(() => InsertAsync(data));
        }

        public async Task<SilverActionResult> UpdateSbeAsync(IBusinessEntity data)
        {
            Errors.Clear();
            return await RunAsync(() => UpdateAsync(data));
        }

        /// <summary>
        /// Inserts a new record, updates a stored one; notifies success unless suppressNotification and
        /// failure unless suppressError.
        /// </summary>
        public async Task<SilverActionResult> UpsertSbeAsync(SilverBusinessEntity sbe, bool suppressNotification, bool suppressError)
        {
            Errors.Clear();
            // EditMode decides: AddNew inserts, and any other mode updates.
            var result = await RunAsync(() => sbe.Data.EditMode == EditModes.AddNew ? InsertAsync(sbe.Data) : UpdateAsync(sbe.Data));
            if (result.Result == SilverActionResult.SilverActionsResults.Success && !suppressNotification)
            {
                userService.SetNotification(new Notification { Title = sbe.Name, Message = $"{sbe.Name} saved.", TypeOfNotification = INotification.NotificationType.Success });
            }
            else if (result.Result != SilverActionResult.SilverActionsResults.Success && !suppressError)
            {
                // The message joins the entries in Errors, which RunAsync filled during this call.
                userService.SetNotification(new Notification { Title = $"{sbe.Name} not saved", Message = string.Join(" ", Errors.Select(e => e.Message)), TypeOfNotification = INotification.NotificationType.Error });
            }
            return result;
        }

        public async Task<SilverActionResult> DeleteSbeAsync(IBusinessEntity data)
        {
            Errors.Clear();
            return await RunAsync(async () =>
            {
                var key = data.KeyProperty;
                // The key value is converted by its mapping, and a delete that removes no row
                // counts as a failure.
                var deleted = await ExecuteAsync($"DELETE FROM {Quote(data.Configuration.TableName)} WHERE {Quote(key.Name)} = @p0", new List<object> { ToDb(key.Mapping, key.Value) });
                if (deleted == 0)
                {
                    throw new KeyNotFoundException($"No {data.Configuration.Name} with key {key.ValueToString}.");
                }
            });
        }

        /// <summary>
        /// The lookup query with " AND ColumnName = @pN" (WHERE when it has none) for each where-append, the
        /// value taken from the record's property named after "BusinessEntityProperty:".
        /// </summary>
        public async Task<DataTable> GetLookUpTableAsync(IBusinessEntity data, BusinessEntityProperty sbep)
        {
            // The query and its where-appends come from the property's OleDB lookup domain.
            var domain = sbep.Mapping.Input.LookUp.Domains.OleDB;
            var query = domain.Query;
            var values = new List<object>();
            foreach (var append in domain.QueryExtensions.Where.Appends)
            {
                // A property the record lacks gives a NULL parameter, and a comparison with NULL
                // matches no row.
                var source = data.Property(append.FieldValueFunction.Replace("BusinessEntityProperty:", ""));
                values.Add(source == null ? DBNull.Value : ToDb(source.Mapping, source.Value));
                // RightToLeft finds the last ORDER BY, so each condition goes before it, or at the
                // end when there is none; a where before that point makes the condition an AND.
                // Example: "SELECT Id, Name FROM T ORDER BY Name" with appends Cat and Sub becomes
                // "SELECT Id, Name FROM T WHERE Cat = @p0 AND Sub = @p1 ORDER BY Name".
                var orderBy = OrderByClause().Match(query);
                var at = orderBy.Success ? orderBy.Index : query.Length;
                var clause = (WhereClause().IsMatch(query[..at]) ? " AND " : " WHERE ") + $"{append.ColumnName} = @p{values.Count - 1} ";
                query = query[..at].TrimEnd() + clause + query[at..];
            }

            await using var connection = await OpenAsync();
            await using var command = CreateCommand(connection, query, values);
            await using var reader = await command.ExecuteReaderAsync();
            var table = new DataTable();
            for (var i = 0; i < reader.FieldCount; i++)
            {
                // Columns are typed object, so each cell keeps the type the reader returned.
                table.Columns.Add(reader.GetName(i), typeof(object));
            }
            while (await reader.ReadAsync())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                table.Rows.Add(row);
            }
            return table;
        }

        [GeneratedRegex(@"\bwhere\b", RegexOptions.IgnoreCase)]
        private static partial Regex WhereClause();

        [GeneratedRegex(@"\border\s+by\b", RegexOptions.IgnoreCase | RegexOptions.RightToLeft)]
        private static partial Regex OrderByClause();

        private async Task<List<SilverBusinessEntity>> ReadAsync(SilverBusinessController bc, string whereAndOrder, List<object> values)
        {
            var configuration = bc.MainBusinessEntity.Configuration;
            // Columns are selected in the configuration's property order, and column i is assigned
            // to property i, so the instantiated record must list its properties in that same
            // order.
            var columns = string.Join(", ", configuration.Data.Properties.Select(p => Quote(p.PropertyName)));
            var records = new List<SilverBusinessEntity>();
            await using (var connection = await OpenAsync())
            await using (var command = CreateCommand(connection, $"SELECT {columns} FROM {Quote(configuration.Data.TableName)}{whereAndOrder}", values))
            await using (var reader = await command.ExecuteReaderAsync())
            {
                while (await reader.ReadAsync())
                {
                    var sbe = bc.InstantiateSilverBusinessEntity(configuration);
                    // Marked Update, so saving it through UpsertSbeAsync updates rather than
                    // inserts.
                    sbe.Data.EditMode = EditModes.Update;
                    for (var i = 0; i < sbe.Data.Properties.Count; i++)
                    {
                        sbe.Data.Properties[i].Value = FromDb(sbe.Data.Properties[i].Mapping, reader.GetValue(i));
                    }
                    records.Add(sbe);
                }
            }
            // Lookups are filled after the reader and its connection are disposed; each lookup
            // query opens its own connection.
            foreach (var sbe in records)
            {
                await FillLookUpValuesAsync(sbe.Data);
            }
            return records;
        }

        private async Task FillLookUpValuesAsync(IBusinessEntity data)
        {
            // Only properties with a lookup and a value are filled. Each runs the full lookup
            // query and takes the row whose key column, as invariant text, equals the property's
            // ValueToString; if no row matches, LookUpValue is null.
            foreach (var property in data.Properties.Where(p => p.Mapping.Input.LookUp != null && p.Value != null))
            {
                var domain = property.Mapping.Input.LookUp.Domains.OleDB;
                var table = await GetLookUpTableAsync(data, property);
                var row = table.Rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToString(r[domain.KeyColumnName], CultureInfo.InvariantCulture) == property.ValueToString);
                property.LookUpValue = row?[domain.ValueColumnName];
            }
        }

        private async Task InsertAsync(IBusinessEntity data)
        {
            var key = data.KeyProperty;
            // Only an int key left null is generated: it is left out of the INSERT and read back.
            // For example, properties Id (int, null) and Name give INSERT INTO "T" ("Name") VALUES
            // (@p0).
            var generateKey = key.Value == null && key.Mapping.DataType == "int";
            var properties = data.Properties.Where(p => !(generateKey && p == key)).ToList();
            var sql = $"INSERT INTO {Quote(data.Configuration.TableName)} ({string.Join(", ", properties.Select(p => Quote(p.Name)))}) " +
                      $"VALUES ({string.Join(", ", properties.Select((p, i) => "@p" + i))})";
            await using var connection = await OpenAsync();
            await using (var command = CreateCommand(connection, sql, properties.Select(p => ToDb(p.Mapping, p.Value)).ToList()))
            {
                await command.ExecuteNonQueryAsync();
            }
            if (generateKey)
            {
                // last_insert_rowid is kept per connection, so it must run on the connection that
                // did the insert.
                await using var command = CreateCommand(connection, "SELECT last_insert_rowid()", new List<object>());
                key.Value = Convert.ToInt32(await command.ExecuteScalarAsync());
            }
            // The stored record switches to Update, so saving it again updates the row.
            data.EditMode = EditModes.Update;
        }

        private async Task UpdateAsync(IBusinessEntity data)
        {
            var key = data.KeyProperty;
            var properties = data.Properties.Where(p => p != key).ToList();
            var values = properties.Select(p => ToDb(p.Mapping, p.Value)).ToList();
            values.Add(ToDb(key.Mapping, key.Value));
            // The key is bound as the last parameter. For example, Id, Name and Qty give SET
            // "Name" = @p0, "Qty" = @p1 WHERE "Id" = @p2.
            var sql = $"UPDATE {Quote(data.Configuration.TableName)} SET {string.Join(", ", properties.Select((p, i) => $"{Quote(p.Name)} = @p{i}"))} " +
                      $"WHERE {Quote(key.Name)} = @p{properties.Count}";
            // No affected row means the key is not stored; this throws, and RunAsync reports
            // Failed.
            if (await ExecuteAsync(sql, values) == 0)
            {
                throw new KeyNotFoundException($"No {data.Configuration.Name} with key {key.ValueToString}.");
            }
        }

        private async Task<SilverActionResult> RunAsync(Func<Task> operation)
        {
            try
            {
                await operation();
                return new SilverActionResult { Result = SilverActionResult.SilverActionsResults.Success };
            }
            catch (Exception e)
            {
                // ResultObject is the Errors collection itself, which the next write through this
                // instance clears.
                Errors.Add(new Error(e.Message));
                return new SilverActionResult { Result = SilverActionResult.SilverActionsResults.Failed, ResultObject = Errors };
            }
        }

        private async Task<int> ExecuteAsync(string sql, List<object> values)
        {
            await using var connection = await OpenAsync();
            await using var command = CreateCommand(connection, sql, values);
            return await command.ExecuteNonQueryAsync();
        }

        private async Task<SqliteConnection> OpenAsync()
        {
            // A new connection for each call, opened from the solution's connection string; the
            // caller disposes it.
            var connection = new SqliteConnection(solution.Configuration.ConnectionString);
            await connection.OpenAsync();
            return connection;
        }

        private static SqliteCommand CreateCommand(SqliteConnection connection, string sql, List<object> values)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            for (var i = 0; i < values.Count; i++)
            {
                // Parameter i is named @p followed by i, matching the placeholders the callers
                // build; null is bound as DBNull.
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }

        /// <summary>
        /// Wraps a name in double quotes and doubles any quote inside it, so a"b becomes "a""b".
        /// </summary>
        private static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        /// <summary>
        /// The stored form of a value: int as integer, float as real, booleans as 0/1, dates as ISO text,
        /// image and file data as BLOB, others as text.
        /// </summary>
        private static object ToDb(PropertyMapping mapping, object? value)
        {
            // Empty text is stored as NULL for every type except string, where it stays empty.
            if (value == null || (value is string s && s.Length == 0 && mapping.DataType != "string"))
            {
                return DBNull.Value;
            }
            // TreatAsBoolean stores a property of any type as 0 or 1 too.
            if (mapping.DataType == "bool" || mapping.TreatAsBoolean)
            {
                return BooleanValue.IsTrue(value) ? 1L : 0L;
            }
            switch (mapping.DataType)
            {
                case "int":
                    // Integers are bound as 64-bit values. Text that is not a number throws
                    // FormatException, which RunAsync reports as Failed but which reads pass to
                    // their caller.
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case "float":
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case "date":
                    // Dates are written as ISO text: date only, or date and time to the second for
                    // datetime.
                    return Convert.ToDateTime(value, CultureInfo.InvariantCulture).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case "datetime":
                    return Convert.ToDateTime(value, CultureInfo.InvariantCulture).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                case "oledbimage":
                case "file":
                    // Byte arrays are kept as BLOB, and anything else is stored as text.
                    return value is byte[] ? value : Convert.ToString(value, CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private static object? FromDb(PropertyMapping mapping, object value)
        {
            if (value is DBNull)
            {
                return null;
            }
            switch (mapping.DataType)
            {
                case "int":
                    // SQLite returns integers as 64-bit values; ToInt32 narrows them and throws
                    // OverflowException outside the int range.
                    return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case "float":
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case "bool":
                    return BooleanValue.IsTrue(value);
                case "date":
                case "datetime":
                    // Dates come back from their stored text and are parsed with the invariant
                    // culture.
                    return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                case "oledbimage":
                case "file":
                    // Returned as read: a byte array for a BLOB, or text if the value was stored
                    // as text.
                    return value;
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
