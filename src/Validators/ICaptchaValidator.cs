using System.Threading.Tasks;
using TELTATRO.Identity.UI.BlazorComponents.Configuration;

namespace TELTATRO.Identity.UI.BlazorComponents.Validators
{
    /// <summary>
    /// Checks a token from a captcha
    /// </summary>
    public interface ICaptchaValidator
    {
        /// <summary>
        /// Checks a captcha token provided by the user
        /// </summary>
        /// <param name="token">Captcha token</param>
        public Task Check(string token);

    }
}
