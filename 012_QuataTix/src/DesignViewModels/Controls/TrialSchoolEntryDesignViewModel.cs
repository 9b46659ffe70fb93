/*
 * Derives from ValidatableBindableBase and implements ITrialSchoolEntryViewModel with fixed
 * strings for every name, contact, school, region and password field, and with both selection
 * flags set to true. The string properties are plain auto-properties, so setting one neither
 * raises change notification nor runs any validation in the base class.
 */
using System.ComponentModel.DataAnnotations;
using QuataTix.ViewModels.Trial;
using DravoNia.Foundation;
using Windows.UI.Xaml.Data;
using DravoNia.UI;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class TrialSchoolEntryDesignViewModel: ValidatableBindableBase, ITrialSchoolEntryViewModel
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public TrialSchoolEntryDesignViewModel()
		{
            // The values are assigned straight to the auto-properties, bypassing any base-class
            // change tracking. IsReverseNameOrder is never set and stays false.
            FirstName = "山田";
            LastName = "太郎";
            MailAddress = "a@b.c";
            Password = "pass1234";
            SchoolName = "さくら小学校";
            SchoolId = "dravonia";
            SchoolPhoneNumber = "123456789";
            CountryCode = "US";
            StateCode = "AL";
            StudentPassword = "pass5678";

            ShouldSelectCountry = true;
            ShouldSelectState = true;
        }

        #region ITrialSchoolEntryViewModel メンバ
        public bool ShouldSelectCountry { get; private set; }
        public bool IsReverseNameOrder { get; private set; }
        public bool ShouldSelectState { get; private set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MailAddress { get; set; }
        public string Password { get; set; }
        public string SchoolName { get; set; }
        public string SchoolId { get; set; }
        public string SchoolPhoneNumber { get; set; }
        public string CountryCode { get; set; }
        public string StateCode { get; set; }
        public string StudentPassword { get; set; }
		#endregion
    }
}
