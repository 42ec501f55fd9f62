// Stand-in for the framework's settings (IDEA.Settings.*, IDEA.MVVM): nodes read from the
// settings.json beside the program, a JsonDefaultValue filling each property the node leaves out.
// Plain stand-in for its test-run database server, which is not rebuilt: the connection data
// name this machine, and the backup is a file that names the database.
using System.IO;
using System.Reflection;
using IDEA.CommonModels.Database;
using IDEA.Settings.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IDEA.Settings.Manager
{
    public class ResultsBackupSettings
    {
    }

    public class SettingsManager
    {
        public static SettingsManager Instance { get; } = new();

        public ResultsBackupSettings? ResultsBackupSettings { get; set; }

        /// <summary>
        /// Reads the file on every call, so a changed file is taken at once.
        /// </summary>
        public T GetNode<T>(string node)
        {
            var settings = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json")));
            return (settings[node] ?? throw new KeyNotFoundException($"Settings node '{node}' is missing.")).ToObject<T>()!;
        }
    }
}

namespace IDEA.Settings.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class JsonDefaultValueAttribute(object value) : Attribute
    {
        public object Value { get; } = value;
    }
}

namespace IDEA.Settings.Serialization
{
    public class JsonAdvConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType) => true;

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            var value = existingValue ?? Activator.CreateInstance(objectType)!;
            foreach (var property in objectType.GetProperties())
            {
                if (property.GetCustomAttribute<JsonDefaultValueAttribute>() is { } attribute)
                    property.SetValue(value, attribute.Value);
            }
            serializer.Populate(reader, value);
            return value;
        }

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) =>
            throw new NotSupportedException();
    }
}

namespace IDEA.MVVM
{
    public abstract record BindableRecordBase
    {
        protected bool SetProperty<T>(ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            return true;
        }
    }
}

namespace IDEA.CommonModels.Database
{
    public record DockerDatabaseConnectionData(string Host, string Database);
}

namespace IDEA.Settings.Database
{
    public class DatabaseConnectionsManager
    {
        public static DatabaseConnectionsManager Instance { get; } = new();

        public DockerDatabaseConnectionData GetDockerConnectionData(string name) => new("localhost", name);
    }
}

namespace IDEA.TestRuns.DB
{
    public static class TestRunDbContext
    {
        public const string ConnSettingNameStr = "TestRuns";
    }

    public static class TestRunSqlUtilities
    {
        public static void BackupAndDeletePreviousTestRuns(DockerDatabaseConnectionData connection, string path) =>
            File.WriteAllText(path, $"-- Backup of the test runs in database {connection.Database} on {connection.Host}\n");
    }
}
