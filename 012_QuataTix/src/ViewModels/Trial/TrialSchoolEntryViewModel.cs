/*
 * Collects the details for a trial school sign-up and checks them before they are turned into a
 * RemoteTrialSchoolEntry. Validation attributes on each property hold the per-field rules, and two
 * hand-written rules cover the rest: ValidateName records one combined "Name" error for the two
 * name fields, and ValidateStateCode requires a state only for US. CountryCode's setter links
 * country and state by clearing or re-checking StateCode. Clear resets every field with validators
 * off, seeds the country from the system region, and wipes errors, so the form starts empty and
 * error-free.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Windows.Globalization;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Remote;

namespace QuataTix.ViewModels.Trial
{
    public sealed class TrialSchoolEntryViewModel : ValidatableBindableBase, ITrialSchoolEntryViewModel
    {
        public TrialSchoolEntryViewModel()
        {
            // The constructor runs the full reset, so a new instance already has its region and
            // default country set.
            Clear();
        }

        public void Clear()
        {
            // disable input validators
            IsValidationEnabled = false;
            try
            {
                // Get the current user region code
                var globalizationPreferences = new GeographicRegion();
                _systemRegionCode = globalizationPreferences.CodeTwoLetter;

                // initialize all properties
                OnPropertyChanged(nameof(ShouldSelectCountry));
                OnPropertyChanged(nameof(IsReverseNameOrder));

                // Clear name fields
                FirstName = null;
                LastName = null;

                // Mail address field
                MailAddress = null;

                Password = null;

                SchoolName = null;
                SchoolId = null;

                SchoolPhoneNumber = null;

                // Set current user country, fall back to no country
                CountryInfo countryInfo;
                // If the region code maps to a known country, that country is preselected;
                // otherwise the user must choose one.
                if (CountryInfo.TryGetCountry(_systemRegionCode, out countryInfo))
                {
                    CountryCode = countryInfo.Code;
                }
                else
                {
                    CountryCode = null;
                }

                StateCode = null;

                StudentPassword = null;
                // This runs after every setter, so it also removes errors those setters added
                // during the reset, such as the Name error ValidateName records when a filled-in
                // FirstName is set back to null.
                ClearErrors();
            }
            finally
            {
                // enable input validators
                IsValidationEnabled = true;
            }
        }

        // name fields
        private string _firstName;
        private string _lastName;

        // mail address fields
        private string _mailAddress;  // mail address input field

        // password fields
        private string _password, _studentPassword, _systemRegionCode;

        // schol personal information
        private string _schoolName, _schoolId;

        // phone number input field
        private string _schoolPhoneNumber;

        // country and state information observer fields
        private string _countryCode, _stateCode;
        
        /// <summary>
        /// Compares the stored system region code, not the chosen CountryCode, so picking a country
        /// in the form does not change name order or country selection.
        /// </summary>
        private bool InJapan => string.Equals(_systemRegionCode, "JP", StringComparison.OrdinalIgnoreCase);

        public bool ShouldSelectCountry => !InJapan;

        public bool IsReverseNameOrder => InJapan;

        /// <summary>
        /// Follows the chosen country: true for "US" or "us", false for null or any other code.
        /// </summary>
        public bool ShouldSelectState => string.Equals(CountryCode, "US", StringComparison.OrdinalIgnoreCase);

        // regular expression
        private const string MailAddressRegex = @"^(?("")(""[^""]+?""@)|(([0-9a-zA-Z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-zA-Z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]*\.)+[a-zA-Z0-9]+))$";
        /// <summary>
        /// Needs one or more letters, digits, hyphens or underscores, so "AB-12" passes and "AB 12"
        /// fails because of the space.
        /// </summary>
        private const string SchoolIdRegex = @"^[0-9a-zA-Z-_]+$";
        /// <summary>
        /// Allows digits and hyphens only, so "03-1234" passes while "+81 3 1234" fails on the plus
        /// sign and spaces.
        /// </summary>
        private const string PhoneNumberRegex = @"^[0-9-]+$";


        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                if (SetProperty(ref _firstName, value))
                {
                    // Changing either half re-runs the combined check, so the "Name" error follows
                    // both fields.
                    ValidateName();
                }
            }
        }

        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public string LastName
        {
            get { return _lastName; }
            set
            {
                if (SetProperty(ref _lastName, value))
                {
                    ValidateName();
                }
            }
        }

        /// <summary>
        /// Adds the "Name" error when either part is null or empty, and removes it only once both
        /// are filled. This works alongside the per-field Required attributes.
        /// </summary>
        public void ValidateName()
        {
            if(string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName))
            {
                AddPropertyError("Name", ErrorMessagesHelper.RequiredErrorMessage);
                return;
            }

            RemovePropertyError("Name");
        }

        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        [RegularExpression(MailAddressRegex, ErrorMessageResourceType= typeof(ErrorMessagesHelper), ErrorMessageResourceName = "IncorrectInputErrorMessage")]
        public string MailAddress
        {
            get { return _mailAddress; }
            set { SetProperty(ref _mailAddress, value); }
        }

        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        [StringLength(int.MaxValue, MinimumLength = 6, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "PasswordLengthErrorMessage")]
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public string SchoolName
        {
            get { return _schoolName; }
            set { SetProperty(ref _schoolName, value); }
        }

        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        [RegularExpression(SchoolIdRegex, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "SchoolIdRegexErrorMessage")]
        public string SchoolId
        {
            get { return _schoolId; }
            set { SetProperty(ref _schoolId, value); }
        }

        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        [RegularExpression(PhoneNumberRegex, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "IncorrectInputErrorMessage")]
        public string SchoolPhoneNumber
        {
            get { return _schoolPhoneNumber; }
            set { SetProperty(ref _schoolPhoneNumber, value); }
        }

        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public string CountryCode
        {
            get { return _countryCode; }
            set
            {
                // Runs only when the value actually changes, so setting the same country again
                // leaves StateCode alone.
                if (SetProperty(ref _countryCode, value))
                {
                    // reset state code
                    OnPropertyChanged("ShouldSelectState");

                    var stateCodeSet = false;
                    if (!string.Equals(_countryCode, "US", StringComparison.OrdinalIgnoreCase))
                    {
                        // Moving to any country other than US drops the state, and the change is
                        // raised under StateCode's name.
                        stateCodeSet = SetProperty(ref _stateCode, null, nameof(StateCode));
                    }
                    // run validation
                    if (!stateCodeSet)
                    {
                        // When StateCode did not change here, for example on a switch to US or
                        // when it was already null, the state rule is re-checked directly.
                        // Switching to US with no state therefore shows the required error
                        // straight away.
                        ValidateProperty(nameof(StateCode));
                    }
                }
            }
        }

        [CustomValidation(typeof(TrialSchoolEntryViewModel), "ValidateStateCode")]
        public string StateCode
        {
            get { return _stateCode; }
            set { SetProperty(ref _stateCode, value); }
        }

        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        [StringLength(int.MaxValue, MinimumLength = 6, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "PasswordLengthErrorMessage")]
        public string StudentPassword
        {
            get { return _studentPassword; }
            set { SetProperty(ref _studentPassword, value); }
        }

        public RemoteTrialSchoolEntry ToRemoteEntry()
        {
            // Arguments are positional and follow a different order from the properties above, so
            // any reordering must match RemoteTrialSchoolEntry's constructor.
            return new RemoteTrialSchoolEntry(SchoolName, SchoolId, FirstName, LastName, MailAddress, SchoolPhoneNumber, Password, StudentPassword, CountryCode, StateCode);
        }

        /// <summary>
        /// Reads StateCode from the instance in the validation context rather than from input. It
        /// passes when that instance is not this view model or the country is not US, and fails
        /// only for US with a null or empty state.
        /// </summary>
        public static ValidationResult ValidateStateCode(string input, ValidationContext validationContext)
        {
            var viewModel = validationContext.ObjectInstance as TrialSchoolEntryViewModel;
            if (viewModel != null && string.Equals("US", viewModel.CountryCode, StringComparison.OrdinalIgnoreCase))
            {
                if (string.IsNullOrEmpty(viewModel.StateCode))
                {
                    return new ValidationResult(ErrorMessagesHelper.RequiredErrorMessage);
                }
            }

            return ValidationResult.Success;

        }
    }
}
