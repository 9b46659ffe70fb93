/*
 * Bindable, validatable form data for a trial school registration: names, mail, passwords, school
 * details and country and state codes, all as settable strings. The three read-only flags tell the
 * view whether to ask for a country, whether to ask for a state, and whether to reverse the name
 * order.
 */
using DravoNia.UI;
using System.ComponentModel;
using Windows.UI.Xaml.Data;

namespace QuataTix.ViewModels.Trial
{
    public interface ITrialSchoolEntryViewModel : IValidatableBindableBase, INotifyPropertyChanged
    {
        bool ShouldSelectCountry { get; }
        bool IsReverseNameOrder { get; }
        bool ShouldSelectState { get; }

        string FirstName { get; set; }
        string LastName { get; set; }
        string MailAddress { get; set; }
        string Password { get; set; }
        string SchoolName { get; set; }
        string SchoolId { get; set; }
        string SchoolPhoneNumber { get; set; }
        string CountryCode { get; set; }
        string StateCode { get; set; }
        string StudentPassword { get; set; }
    }
}
