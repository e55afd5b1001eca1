// Stand-ins for the maker's TELTATRO.Data.Core and TELTATRO.UI.Core packages (not served here): the
// dictionary helper and the edit-field models that the library calls.
using System.Text.RegularExpressions;

namespace TELTATRO.Data.Core.Dictionaries
{
    public static class DictionaryExtensions
    {
        /// <summary>The value under the key as text; "" when the key is absent or its value null.</summary>
        public static string GetSafeStringValue(this IDictionary<string, object> values, string key) =>
            values.TryGetValue(key, out var value) ? value?.ToString() ?? "" : "";
    }
}

namespace TELTATRO.UI.Core.Model.FieldDefinitions
{
    public enum DataInputType { String, Number, Date, Boolean }

    public class SelectListFieldDefinition(string name, DataInputType dataType, IList<TELTATRO.UI.Core.Model.SelectListItem> items, bool isRequired)
    {
        public string Name { get; } = name;
        public DataInputType DataType { get; } = dataType;
        public IList<TELTATRO.UI.Core.Model.SelectListItem> Items { get; } = items;
        public bool IsRequired { get; } = isRequired;
    }
}

namespace TELTATRO.UI.Core.Model
{
    using TELTATRO.UI.Core.Model.FieldDefinitions;

    public class SelectListItem
    {
        public string ID { get; set; } = "";
        public string Text { get; set; } = "";
    }

    /// <summary>One field of an edit form, named after its definition.</summary>
    public partial class GenericEditFieldModel(SelectListFieldDefinition definition, bool isReadOnly)
    {
        /// <summary>The definition's name, unchanged; the form's values are keyed by it.</summary>
        public string Name { get; } = definition.Name;

        public bool IsReadOnly { get; } = isReadOnly;

        /// <summary>The name with every character that an HTML id can't hold replaced by "_".</summary>
        public string SimplifiedName => NotIdCharacters().Replace(Name, "_");

        /// <summary>The innermost bracketed part of the name (or the name), its words split: "Event[CharityEvent]" gives "Charity Event".</summary>
        public string DisplayName
        {
            get
            {
                var inner = Regex.Match(Name, @"\[([^\[\]]+)\]\s*$");
                var text = inner.Success ? inner.Groups[1].Value : Name;
                return Regex.Replace(text, "(?<=[a-z0-9])(?=[A-Z])", " ");
            }
        }

        [GeneratedRegex("[^A-Za-z0-9_-]")]
        private static partial Regex NotIdCharacters();
    }
}
