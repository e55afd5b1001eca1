namespace TELTATRO.Identity.UI.BlazorComponents.Validators
{
    /// <summary>
    /// At least 8 characters, with an upper-case letter, a lower-case letter and a digit; one message
    /// per broken rule. A null password counts as empty.
    /// </summary>
    public class BasicPasswordValidator : IPasswordValidator
    {
        public (bool valid, string[] messages) IsValid(string? password)
        {
            password ??= string.Empty;
            var messages = new List<string>();
            if (password.Length < 8) messages.Add("Use at least 8 characters.");
            if (!password.Any(char.IsUpper)) messages.Add("Use an upper-case letter.");
            if (!password.Any(char.IsLower)) messages.Add("Use a lower-case letter.");
            if (!password.Any(char.IsDigit)) messages.Add("Use a digit.");
            return (messages.Count == 0, messages.ToArray());
        }
    }
}
