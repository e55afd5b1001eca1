namespace TELTATRO.Identity.UI.BlazorComponents.Models;

/// <summary>
/// Defines a column freely added to the AdminUsersGrid.
/// </summary>
public sealed class UsersGridAdditionalColumn
{
    public string ColumnName { get; }
    public string? HeaderText { get; }

    /// <summary>
    /// HeaderText is optional and stays null when omitted; both values are fixed after
    /// construction.
    /// </summary>
    public UsersGridAdditionalColumn(string columnName, string? headerText = null)
    {
        ColumnName = columnName;
        HeaderText = headerText;
    }
}
