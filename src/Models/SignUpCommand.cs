using TELTATRO.Identity.UI.BlazorComponents.Validators;
using NameParser;

namespace TELTATRO.Identity.UI.BlazorComponents.Models;

/// <summary>
/// Command for user sign-up and admin user updates and creations.
/// This object is valid for use in Client/Server scenarios.
/// </summary>
public class SignUpCommand
{
    /// <summary>
    /// The first name associated with the user.
    /// </summary>
    public string FirstName { get; }

    /// <summary>
    /// The last name associated with the user.
    /// </summary>
    public string LastName { get; }

    /// <summary>
    /// The email address associated with the user.
    /// </summary>
    public string Email { get; }

    /// <summary>
    /// Marks the <see cref="Email"/> as actual/fake. This will not send an email.
    /// </summary>
    public bool EmailConfirmed { get; }

    /// <summary>
    /// The username to assign to the user, defaults to Email.
    /// </summary>
    public string Username { get; }

    /// <summary>
    /// Phone number to associate with the user.
    /// </summary>
    public string PhoneNumber { get; }

    /// <summary>
    /// Marks the <see cref="PhoneNumber"/> as actual/fake. This will not send any SMS.
    /// </summary>
    public bool PhoneNumberConfirmed { get; }

    /// <summary>
    /// The password to assign to the user.
    /// </summary>
    public string Password { get; }

    /// <summary>
    /// The same password as <see cref="Password"/>. This must match exactly.
    /// </summary>
    public string ConfirmPassword { get; }


    /// <summary>
    /// The roles to assign to the user, optional.
    /// </summary>
    public string[] Roles { get; }

    /// <summary>
    /// The tenant code to associate with the user.
    /// </summary>
    public string TenantCode { get; }

    /// <summary>
    /// Default constructor.
    /// </summary>
    public SignUpCommand(SignUpModel user, string[] roles )
    {
        this.FirstName = user.FirstName;
        this.LastName = user.LastName;
        this.Email = user.Email;
        // Both confirmation flags are always false here, so this command never marks the email or
        // phone as confirmed.
        this.EmailConfirmed = false;
        this.PhoneNumber = user.Phone;
        this.PhoneNumberConfirmed = false;
        // Any UsernameType other than Email makes the phone number the username.
        this.Username = user.UsernameType == Models.UsernameType.Email ? user.Email : user.Phone;
        this.Password = user.Password;
        // Copied from Password rather than from a separate field, so the two always match.
        this.ConfirmPassword = user.Password;
        // The caller's array is stored, not copied, so later changes to it show through Roles.
        this.Roles = roles;
        this.TenantCode = user.TenantCode;
    }

   
}
