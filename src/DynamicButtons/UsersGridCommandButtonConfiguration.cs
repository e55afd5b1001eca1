/*
 * Closes the generic button configuration over UserRecord for the users grid.
 */
using TELTATRO.Identity.Client.Admin.Model;

namespace TELTATRO.Identity.UI.BlazorComponents.DynamicButtons
{
    public sealed class UsersGridCommandButtonConfiguration : GridCommandButtonConfiguration<UserRecord>
    {

    }
}
