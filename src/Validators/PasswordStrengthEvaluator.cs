namespace TELTATRO.Identity.UI.BlazorComponents.Validators
{
    /// <summary>
    /// Scores a password from 0 (very weak) to 4 (very strong) with zxcvbn, with a caption for each score.
    /// </summary>
    public class PasswordStrengthEvaluator
    {
        private static readonly string[] _captions = ["Very weak", "Weak", "Fair", "Strong", "Very strong"];

        public (int, string) Evaluate(string? password)
        {
            var score = Math.Clamp(Zxcvbn.Zxcvbn.MatchPassword(password ?? string.Empty).Score, 0, 4);
            return (score, _captions[score]);
        }
    }
}
