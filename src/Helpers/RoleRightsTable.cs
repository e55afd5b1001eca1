using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TELTATRO.Identity.Client.Admin.Model;

namespace TELTATRO.Identity.UI.BlazorComponents.Helpers;

/// <summary>
/// Laying out the sign-in app's <c>&lt;application&gt;.&lt;area&gt;.&lt;verb&gt;</c> role names as a
/// grid – one row per area, one column per role, each cell listing the verbs that
/// role grants over the area.
///
/// A right that isn't <c>&lt;application&gt;.&lt;area&gt;.&lt;verb&gt;</c> is left out rather
/// than guessed at.
/// </summary>
public sealed class RoleRightsTable {
  /// <summary>The row key reserved for the area column.</summary>
  public const string AreaKey = "Area";

  /// <summary>
  /// One space either side of a vertically-centred dot, placed between two verbs
  /// in a cell.
  /// </summary>
  private const string CellSeparator = " · ";

  // Characters a column heading may not hold, and the runs of spaces left behind
  // once they are replaced.
  private static readonly Regex UnsupportedTitleCharacters = new(@"[^A-Za-z0-9\-: /.&?\[\]]", RegexOptions.Compiled);
  private static readonly Regex RepeatedSpaces = new(@" {2,}", RegexOptions.Compiled);

  /// <summary>The column names, one per role.</summary>
  public IReadOnlyList<string> Columns { get; init; } = [];

  /// <summary>The rows, one per area, keyed by <see cref="AreaKey"/> and by column name.</summary>
  public IReadOnlyList<IDictionary<string, object?>> Rows { get; init; } = [];

  /// <summary>
  /// The key for the column at the given position.
  /// </summary>
  public static string ColumnKey(int position) => $"Role{position}";

  /// <summary>
  /// The column heading for each role, in the same order – the role's name with
  /// unsupported characters replaced, falling back to its position when nothing
  /// usable is left.
  ///
  /// Two names can shape to the same heading; a heading already taken gets a
  /// number appended so no two columns share one.
  /// </summary>
  public static string[] ColumnTitles(IReadOnlyList<string> roleNames) {
    // Case-insensitive, so "Admin" and "admin" cannot both head a column; the later one gets a
    // number.
    var taken = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    var titles = new string[roleNames.Count];
    for (var position = 0; position < roleNames.Count; position++) {
      var baseTitle = ColumnTitle(roleNames[position], position);
      // Numbering starts at the role's own position, not at 1. If roles "Sales*" and "Sales" sit
      // at positions 0 and 1, both shape to "Sales", and the second becomes "Sales 2".
      var number    = position + 1;
      var title     = baseTitle;
      // Loops until it finds an unused heading, since a numbered heading may itself be taken
      // already.
      while (!taken.Add(title))
        title = $"{baseTitle} {number++}";
      titles[position] = title;
    }
    return titles;
  }

  private static string ColumnTitle(string roleName, int position) {
    var title = RepeatedSpaces.Replace(UnsupportedTitleCharacters.Replace(roleName ?? string.Empty, " "), " ").Trim();
    // A heading that contains "width", in any case, is also replaced by its position.
    return title.Length == 0 || title.Contains("width", StringComparison.OrdinalIgnoreCase)
      ? $"Role {position + 1}"
      : title;
  }

  public static RoleRightsTable Build(IdentityRole[] allRoles, IDictionary<string, IdentityRole[]> contentsByRoleID) {
    allRoles        ??= [];
    contentsByRoleID ??= new Dictionary<string, IdentityRole[]>();

    var (compositeRoles, isCompositeOnly) = RoleFilter.ForPicker(allRoles, true);
    if (!isCompositeOnly) return new RoleRightsTable();

    var roles = compositeRoles
      .OrderBy(r => r.Name, StringComparer.OrdinalIgnoreCase)
      .ToArray();

    // Distinct here is ordinal, unlike the case-insensitive sort, so names that differ only in
    // case stay as separate columns.
    var columns = roles
      .Select(r => r.Name ?? string.Empty)
      .Distinct()
      .ToArray();

    // Rows come from every role passed in, not only the filtered ones, so an area that no column
    // grants still gets a row of empty cells.
    var rights = allRoles
      .Select(r => ParseRight(r.Name))
      .OfType<Right>()
      .Distinct()
      .ToArray();

    var twoApplications = rights.Select(r => r.Application).Distinct().Count() > 1;

    var areas = rights
      .Select(r => (r.Application, r.Area))
      .Distinct()
      .ToArray();

    // Roles sharing a name share a column, and only the first one's contents fill it.
    var cellsByRole = roles.GroupBy(r => r.Name ?? string.Empty)
      .ToDictionary(
        g => g.Key,
        g => CellsFor(g.First(), contentsByRoleID));

    var rows = areas
      .Select(a => (Text: AreaText(a.Application, a.Area, twoApplications), Area: a))
      .OrderBy(a => a.Text, StringComparer.OrdinalIgnoreCase)
      .Select(a => BuildRow(a.Text, a.Area, columns, cellsByRole))
      .ToList();

    return new RoleRightsTable {
                                 Columns = columns,
                                 Rows    = rows
                               };
  }

  private static IDictionary<string, object?> BuildRow(
    string                                                                     areaText,
    (string Application, string Area)                                          area,
    string[]                                                                   columns,
    Dictionary<string, Dictionary<(string Application, string Area), string>> cellsByRole) {
    var row = new Dictionary<string, object?> { [AreaKey] = areaText };
    foreach (var column in columns)
      row[column] = cellsByRole[column].TryGetValue(area, out var cell) ? cell : string.Empty;

    return row;
  }

  private readonly record struct Right(string Application, string Area, string Verb);

  private static Dictionary<(string Application, string Area), string> CellsFor(
    IdentityRole role, IDictionary<string, IdentityRole[]> contentsByRoleID) {
    // A role with no ID or no listed contents yields a column of empty cells.
    if (role.ID is null || !contentsByRoleID.TryGetValue(role.ID, out var contents) || contents is null)
      return new Dictionary<(string Application, string Area), string>();

    // For example, "app.users.edit", "app.users.view" and "app.users.reset.password" give the cell
    // "View · Edit · Reset password".
    return contents
      .Select(c => ParseRight(c.Name))
      .OfType<Right>()
      .GroupBy(r => (r.Application, r.Area))
      .ToDictionary(
        g => g.Key,
        g => string.Join(CellSeparator, OrderVerbs(g.Select(r => r.Verb).Distinct()).Select(VerbText)));
  }

  /// <summary>
  /// View first, then edit, rather than alphabetical. Any other verb falls at the
  /// end, alphabetised among itself.
  /// </summary>
  private static IEnumerable<string> OrderVerbs(IEnumerable<string> verbs) =>
    verbs
      .OrderBy(v => v switch {
                      "view" => 0,
                      "edit" => 1,
                      _      => 2
                    })
      .ThenBy(v => v, StringComparer.Ordinal);

  /// <summary>
  /// The area, capitalised. The application is put in front of it only where the
  /// rights span more than one application.
  /// </summary>
  private static string AreaText(string application, string area, bool twoApplications) {
    var text = Capitalise(area);
    return twoApplications ? application + ": " + text : text;
  }

  private static string VerbText(string verb) =>
    Capitalise(verb.Replace('.', ' '));

  private static string Capitalise(string text) =>
    text.Length == 0 ? text : char.ToUpperInvariant(text[0]) + text[1..];

  /// <summary>
  /// <c>&lt;application&gt;.&lt;area&gt;.&lt;verb&gt;</c> – lowercase throughout, with no empty
  /// segment and no whitespace. Everything after the second dot is kept as the verb.
  /// </summary>
  private static Right? ParseRight(string? name) {
    // Any uppercase letter gets the name rejected rather than lowercased.
    if (string.IsNullOrWhiteSpace(name) || name != name.ToLowerInvariant()) return null;
    var segments = name.Split('.');
    // "app..view" and "app.users" are both rejected.
    if (segments.Length < 3 || segments.Any(s => s.Length == 0 || s.Any(char.IsWhiteSpace))) return null;
    return new Right(segments[0], segments[1], string.Join('.', segments[2..]));
  }
}
