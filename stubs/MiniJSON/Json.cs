// Stand-in for MiniJSON's Json: writes dictionaries, lists, strings, numbers and bools as JSON text.
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static string Serialize(object value)
        {
            return JsonSerializer.Serialize(value);
        }
    }
}
