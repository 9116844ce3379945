using System.Collections.Generic;
using System.Text.Json;

namespace IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery
{
    /// <summary>
    /// Параметры запроса, переданные строкой JSON
    /// </summary>
    public class QueryParamDeserialize
    {
        private readonly Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();

        /// <summary>
        /// Разобрать параметры; пустая строка даёт пустой набор
        /// </summary>
        public QueryParamDeserialize(string json)
        {
            if (!string.IsNullOrWhiteSpace(json))
            {
                values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(json);
            }
        }

        /// <summary>
        /// Целое значение параметра (null, если его нет)
        /// </summary>
        public long? GetLong(string name)
        {
            JsonElement value;
            return values.TryGetValue(name, out value) && value.ValueKind == JsonValueKind.Number ? value.GetInt64() : (long?)null;
        }

        /// <summary>
        /// Логическое значение параметра (null, если его нет)
        /// </summary>
        public bool? GetBool(string name)
        {
            JsonElement value;
            return values.TryGetValue(name, out value) && (value.ValueKind == JsonValueKind.True || value.ValueKind == JsonValueKind.False) ? value.GetBoolean() : (bool?)null;
        }
    }
}
