/*
 * Holds a new password and its confirmation for a password-change form. Data annotations check the
 * confirmation, and the methods pass the new password to the basic validator and the strength
 * evaluator.
 */
using TELTATRO.Identity.UI.BlazorComponents.Validators;
using System.ComponentModel.DataAnnotations;

namespace TELTATRO.Identity.UI.BlazorComponents.Models
{
    public class ChangePasswordModel
    {
      
        public string? NewPassword { get; set; }

        [Required]
        [DataType(DataType.Password)]
        [Compare("NewPassword")]
        [Display(Name = "Confirm Password")]
        public string? ConfirmPassword { get; set; }   

        public bool IsValidPassword()
        {             
            var validator = new BasicPasswordValidator();
            var result = validator.IsValid(this.NewPassword );
            return result.Item1;
        }
        /// <summary>
        /// Validates again with a new validator and returns the error list from the tuple's second
        /// item.
        /// </summary>
        public string[] GetPasswordValidationErrors()
        {
            var validator = new BasicPasswordValidator();
            var result = validator.IsValid(this.NewPassword );
            return result.Item2;
        }

        public (int,string) EvaluatePasswordStrength()
        {
            var evaluator = new PasswordStrengthEvaluator();
            return evaluator.Evaluate(this.NewPassword);
        }


    }
}
