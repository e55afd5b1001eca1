// Stand-in for the NameParserSharp package (not served here): splits a full name into its first
// and last word.
namespace NameParser;

public class HumanName
{
    public HumanName(string? fullName)
    {
        var words = (fullName ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        First = words.FirstOrDefault() ?? "";
        Last = words.Length > 1 ? words[^1] : "";
    }

    public string First { get; }
    public string Last { get; }
}
