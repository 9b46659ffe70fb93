/*
 * A sign-up form model for a school trial: it holds teacher, school and student-password fields,
 * validates them through data-annotation attributes plus a few hand-written checks, and converts
 * them into a remote entry with ToRemoteEntry. The system's two-letter region code, read in Clear,
 * decides whether a country must be chosen and which order the name fields appear in. The country
 * code in turn decides whether a state is required. Clear is called by the constructor and can be
 * called again to reset the form to its starting state.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Annotations;
using QuataTix.Logic.Strings;
using Windows.Globalization;
using TrialSchoolEntry = QuataTix.Logic.Models.Remote.RemoteTrialSchoolEntry;
using System.ComponentModel.DataAnnotations;
// ReSharper disable once CheckNamespace

namespace QuataTix.Logic.ViewModels.Trial
{

    public sealed class TrialSchoolEntryViewModel : ValidatableBindableBase, ITrialSchoolEntryViewModel
    {
        #region fields

        /// <summary>
        /// Backing fields for the bound properties, changed only through SetProperty in the setters
        /// or in Clear.
        /// </summary>
        private string _firstName;
        private string _lastName;
        private string _mailAddress;
        private string _password;
        private string _schoolName;
        private string _schoolId;
        private string _schoolPhoneNumber;
        private string _countryCode;
        private string _stateCode;
        private string _studentPassword;

        #endregion

        #region regex

        /// <summary>
        /// These patterns must be constants because attribute arguments require compile-time
        /// values.
        /// </summary>
        private const string MailAddressRegex = @"^(?(\"")(\""[^\""]+?\""@)|(([0-9a-zA-Z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-zA-Z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]*\.)+[a-zA-Z0-9]+))$";
        /// <summary>
        /// Letters, digits, hyphen and underscore, at least one character, so "north-high_01"
        /// matches and "north high" fails on the space.
        /// </summary>
        private const string SchoolIdRegex = @"^[0-9a-zA-Z-_]+$";
        /// <summary>
        /// Digits and hyphens only, so "03-1234-5678" matches but "+81 3 1234" fails on the plus
        /// sign and spaces.
        /// </summary>
        private const string PhoneNumberRegex = @"^[0-9-]+$";

        #endregion

        /// <summary>
        /// Set only in Clear and read by InJapan, so the region-dependent properties stay fixed
        /// until the next Clear.
        /// </summary>
        private string _systemRegionCode;

        public TrialSchoolEntryViewModel()
        {
            // Running the reset here gives a new instance the same field values, region data and
            // empty error set as a form reset later.
            Clear();
        }

        public void Clear()
        {
            // Validation is off while fields are reset, and the finally block turns it back on
            // even if a step throws.
            IsValidationEnabled = false;
            try
            {
                _systemRegionCode = (new GeographicRegion()).CodeTwoLetter; // システムの地域
                // The region field has no setter of its own, so the properties derived from it are
                // announced here by hand.
                OnPropertyChanged(nameof(ShouldSelectCountry)); // 国選択表示変更通知
                OnPropertyChanged(nameof(IsReverseNameOrder)); // 名前入力順序変更通知

                FirstName = null; // 名入力
                LastName = null; // 姓入力
                MailAddress = null; // メールアドレス
                Password = null; // 先生のパスワード
                SchoolName = null; // 学校名入力
                SchoolId = null; // 学校アカウント入力
                SchoolPhoneNumber = null; // 電話番号入力

                CountryInfo ci;
                // The default country follows the system region; if CountryInfo has no entry for
                // the code, the country is left null.
                CountryCode = CountryInfo.TryGetCountry(_systemRegionCode, out ci) ? ci.Code : null;

                // The CountryCode setter may already have cleared the state; this also covers a US
                // default, where the setter keeps the state.
                StateCode = null; // 郡州入力
                StudentPassword = null;

                // Runs after every reset, so errors raised by the resets above, such as the Name
                // error from ValidateName, are cleared together.
                ClearErrors(); // バリデーションエラークリア
            }
            finally
            {
                IsValidationEnabled = true;
            }
        }

        private bool InJapan
        {
            // The comparison ignores case, so "jp" and "JP" both count as Japan.
            get { return string.Equals(_systemRegionCode, "JP", System.StringComparison.OrdinalIgnoreCase); }
        }

        public bool ShouldSelectCountry
        {
            get { return !InJapan; }
        }

        public bool IsReverseNameOrder
        {
            get { return InJapan; }
        }

        /// <summary>
        /// 州を入力/選択すべきか？
        /// </summary>
        public bool ShouldSelectState
        {
            get { return string.Equals(CountryCode, "US", System.StringComparison.OrdinalIgnoreCase); }
        }

        #region properties

        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                // Either name changing re-runs the combined Name check, which is why the setter
                // tests the return value of SetProperty.
                if (SetProperty(ref _firstName, value))
                    ValidateName();
            }
        }
        
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        public string LastName
        {
            get { return _lastName; }
            set
            {
                if (SetProperty(ref _lastName, value))
                    ValidateName();
            }
        }

        public void ValidateName()
        {
            // Errors are stored under the key "Name", which is not a property, so one message
            // covers both fields. Example: FirstName "Ken" with LastName "" adds the error, and it
            // stays until both are non-empty.
            if (string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName))
                AddPropertyError("Name", ErrorMessagesHelper.RequiredErrorMessage);
            else
                RemovePropertyError("Name");
        }

        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        [RegularExpression(MailAddressRegex, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.IncorrectInputErrorMessage))]
        public string MailAddress
        {
            get { return _mailAddress; }
            set { SetProperty(ref _mailAddress, value); }
        }

        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        [StringLength(int.MaxValue, MinimumLength = 6, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.PasswordLengthErrorMessage))]
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        public string SchoolName
        {
            get { return _schoolName; }
            set { SetProperty(ref _schoolName, value); }
        }

        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        [RegularExpression(SchoolIdRegex, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.SchoolIdRegexErrorMessage))]
        public string SchoolId
        {
            get { return _schoolId; }
            set { SetProperty(ref _schoolId, value); }
        }

        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        [RegularExpression(PhoneNumberRegex, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.IncorrectInputErrorMessage))]
        public string SchoolPhoneNumber
        {
            get { return _schoolPhoneNumber; }
            set { SetProperty(ref _schoolPhoneNumber, value); }
        }

        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        public string CountryCode
        {
            get { return _countryCode; }
            set
            {
                // Only a real change of country runs the state logic, because both state
                // visibility and the state rule depend on the country.
                if (SetProperty(ref _countryCode, value))
                {
                    OnPropertyChanged(nameof(ShouldSelectState));
                    var hasStateCodeChanged = false;
                    // A non-US country forces the state to null and raises the notification under
                    // the StateCode name.
                    if (!string.Equals(_countryCode, "US", System.StringComparison.OrdinalIgnoreCase))
                        hasStateCodeChanged = SetProperty(ref _stateCode, null, nameof(StateCode));
                    // If the state did not change, because the country is US or the state was
                    // already null, the state is re-validated here since its rule depends on the
                    // country. Example: switching from JP to US with a null state gives a required
                    // error.
                    if (!hasStateCodeChanged)
                        ValidateProperty(nameof(StateCode));
                }
            }
        }

        [CustomValidation(typeof(TrialSchoolEntryViewModel), nameof(ValidateStateCode))]
        public string StateCode
        {
            get { return _stateCode; }
            set { SetProperty(ref _stateCode, value); }
        }

        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
        [StringLength(int.MaxValue, MinimumLength = 6, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.PasswordLengthErrorMessage))]
        public string StudentPassword
        {
            get { return _studentPassword; }
            set { SetProperty(ref _studentPassword, value); }
        }

        #endregion

        #region methods

        public TrialSchoolEntry ToRemoteEntry()
        {
            // The argument order must match the RemoteTrialSchoolEntry constructor; StateCode is
            // null unless the country is US.
            return new TrialSchoolEntry(SchoolName, SchoolId, FirstName, LastName, MailAddress, SchoolPhoneNumber, Password, StudentPassword, CountryCode, StateCode);
        }

        [UsedImplicitly]
        public static ValidationResult ValidateStateCode(string input, ValidationContext validationContext)
        {
            // The input argument is ignored; the state is read from the instance being validated.
            // If that instance is not this type, the check passes.
            var instance = validationContext.ObjectInstance as TrialSchoolEntryViewModel;
            if (instance != null)
            {
                // Only a US country makes the state required, so any other country, or a null
                // country, returns Success.
                if (string.Equals("US", instance.CountryCode, System.StringComparison.OrdinalIgnoreCase))
                {
                    if (string.IsNullOrEmpty(instance.StateCode))
                        return new ValidationResult(ErrorMessagesHelper.RequiredErrorMessage);
                }
            }
            return ValidationResult.Success;
        }

        #endregion

    }
}
