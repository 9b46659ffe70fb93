// Stands in for Prism for Windows (Prism.Windows.Validation.ValidatableBindableBase), which is not served.
using System.ComponentModel.DataAnnotations;
using Prism.Mvvm;

namespace Prism.Windows.Validation
{
    public abstract class ValidatableBindableBase : BindableBase
    {
        /// <summary>Checks every property against its validation attributes; true when all pass.</summary>
        public bool ValidateProperties()
        {
            return Validator.TryValidateObject(this, new ValidationContext(this), null, true);
        }
    }
}
