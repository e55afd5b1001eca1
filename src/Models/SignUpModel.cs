/*
 * Holds sign-up form input for a tenant, splits a full name into first and last names, and offers
 * checks the form can run before submitting. Phone and email are each checked only when that field
 * is the username. Password checks and strength come from the shared validator and evaluator.
 */
using System.ComponentModel.DataAnnotations;
using NameParser;
using TELTATRO.Identity.UI.BlazorComponents.Validators;

namespace TELTATRO.Identity.UI.BlazorComponents.Models
{
    public class SignUpModel
    {
        public SignUpModel(string tenantCode)
        {
            // New models start with email as the username type, so the phone number is not checked
            // until the type changes.
            this.UsernameType = Models.UsernameType.Email;
            this.TenantCode = tenantCode;
        }
     
        
        public string? Id { get; set; }

        public string? Phone { get; set; }
       
        public string? Email { get; set; }

        public string? Password { get; set; }

        public UsernameType UsernameType { get; set; }

        public string? TenantCode { get; set; }

        public string? FirstName { get; private set; }
        public string? LastName { get; private set; }

        
        private string? _name;
        public string? Name
        {
            get { return _name; }
            set { 
                // Setting Name is the only way FirstName and LastName change, and both are parsed
                // again from the new value each time.
                _name = value;

                HumanName parsedName = new HumanName(value);
                this.FirstName = parsedName.First;
                this.LastName = parsedName.Last;
            }
        
            
        }

        public string? GoogleCaptchaToken { get; set; }
        
        #region Validation
        public bool IsValidFullName()
        {
            // Name needs a space, and its first two space-separated parts must each be longer than
            // one character. "Jo Li" passes and "A Bob" fails. A double space makes the second
            // part empty, so the name fails.
            return (!string.IsNullOrWhiteSpace(Name) && 
                (Name.Length  > 3) &&  
                Name.Contains(' ') &&
                (Name.Split(" ")[0].Trim().Length >1 )  && 
                (Name.Split(" ")[1].Trim().Length > 1)
                );
        }
        public bool IsValidPhone()
        {
            // Counts raw characters, so any separators in the number count toward the seven
            // needed.
            if( UsernameType ==  UsernameType.Phone)
                return (!string.IsNullOrWhiteSpace(Phone) && Phone.Length > 6);
            else
                return true;
        }
        public bool IsValidEmail()
        {
            if (UsernameType == UsernameType.Email)
            {
                var validator = new BasicEmailValidator();
                var result = validator.IsValid(this.Email);
                return result.Item1;
            }              
            else
                return true;
        }
        public bool IsValidPassword()
        {
            var validator = new BasicPasswordValidator();
            var result = validator.IsValid(this.Password);
            return result.Item1;
        }

        public string[] GetPasswordValidationErrors()
        {
            var validator = new BasicPasswordValidator();
            var result = validator.IsValid(this.Password);
            return result.Item2;
        }

        public (int,string) EvaluatePasswordStrength()
        {
            var evaluator = new PasswordStrengthEvaluator();
            return evaluator.Evaluate(this.Password);
        }

        #endregion
    }
}
