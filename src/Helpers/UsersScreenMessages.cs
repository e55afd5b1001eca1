namespace TELTATRO.Identity.UI.BlazorComponents.Helpers;

/// <summary>
/// What the Users screens say, where two views have to say the same thing – so
/// changing the wording means changing it in one place.
/// </summary>
public static class UsersScreenMessages {
  /// <summary>
  /// What the screens say when the identity service could not be reached.
  /// </summary>
  public const string IdentityServiceUnreachable =
    "Users could not be loaded because the sign-in service did not answer. " +
    "Reload the page to try again. If it keeps happening, tell your administrator.";

  /// <summary>
  /// What the screens say when an action is attempted but does not complete.
  /// </summary>
  public const string ActionFailed =
    "That did not complete because the sign-in service refused it or did not answer. " +
    "Check the list, then try again. If it keeps happening, tell your administrator.";

  /// <summary>
  /// What the screens say when adding a user was refused.
  /// </summary>
  public const string UserNotAdded =
    "The user was not added because the sign-in service refused the request. " +
    "Nothing was kept. Try adding them again.";

  /// <summary>
  /// Said when the account found for an email is disabled.
  /// </summary>
  public const string RestoredButDisabled =
    "Their account is disabled, so they can't sign in until an administrator " +
    "enables it in the Keycloak console.";

  /// <summary>
  /// What the screens say when the service refuses the membership itself.
  /// </summary>
  public static string MembershipNotAdded(string email) =>
    email + " was not added because the sign-in service did not accept their membership. " +
    "Nothing was kept. Try adding them again.";

  /// <summary>
  /// What the screens say when the service refuses the role.
  /// </summary>
  public static string RoleNotAssigned(string email) =>
    email + " was not added because the sign-in service did not accept their role. " +
    "Nothing was kept. Try adding them again.";

  /// <summary>
  /// What the screens say when the service refused the role and then also would
  /// not take the membership back.
  /// </summary>
  public static string MembershipsNotTakenBack(string email) =>
    email + " was not added, and the membership the sign-in service had accepted could not " +
    "be taken back. Check their row in the list, then try again.";

  /// <summary>
  /// Said where the email is already on the list.
  /// </summary>
  public static string AlreadyOnTheList(string email) =>
    email + " is already on the list. To change their roles, use Manage Roles on their row.";

  /// <summary>
  /// Said where the email names an account this screen doesn't manage.
  /// </summary>
  public static string HiddenAccount(string email) =>
    email + " belongs to an account this screen doesn't manage. Nothing was changed.";

  /// <summary>
  /// What the screens say when the identity service refuses to delete the account.
  /// </summary>
  public static string NotDeleted(string email) =>
    email + " could not be deleted. Nothing was changed.";

  /// <summary>
  /// What the screens say when the service refuses the generated password.
  /// </summary>
  public static string PasswordNotSet(string email) =>
    email + " was not added because the sign-in service did not accept the generated password. " +
    "Nothing was kept. Try adding them again.";

  /// <summary>
  /// What the screens say when the email already has an account.
  /// </summary>
  public static string ExistingAccount(string fullName) =>
    $"This email already has an account ({fullName}). " +
    "Adding restores their access and keeps their password.";

  /// <summary>
  /// What the screens say when the email already had an account, its access is
  /// restored and the role added – the password is not touched.
  /// </summary>
  public static string Restored(string email, string roleName) =>
    $"{email} already had an account. Their access is restored and the " + roleName +
    " role is added to the roles they hold. Their password has not changed.";
}
