/*
 * Closes the generic click arguments over UserRecord for the users grid.
 */
using TELTATRO.Identity.Client.Admin.Model;

namespace TELTATRO.Identity.UI.BlazorComponents.DynamicButtons
{
    public sealed class UsersGridCommandButtonClickEventArgs : GridCommandButtonClickEventArgs<UserRecord>
    {

    }
}
