/*
 * Validatable, change-notifying form for a two-page trial school sign-up. The first page holds
 * names, mail address and password. The second holds school details, country, state and student
 * password.
 */
using System.ComponentModel;

namespace QuataTix.Logic.ViewModels.Trial
{
    public interface ITrialSchoolEntryViewModel : DravoNia.UI.IValidatableBindableBase, INotifyPropertyChanged
    {
        //
        // 1ページ目
        //

        /// <summary>
        /// 国(後で選ぶようにするのでtrueじゃなくなる)
        /// </summary>
        bool ShouldSelectCountry { get; }

        /// <summary>
        /// 名前の順を逆にすべきかどうかを取得します。
        /// </summary>
        bool IsReverseNameOrder { get; }

        /// <summary>
        /// 州(アメリカ以外はfalse)
        /// </summary>
        bool ShouldSelectState { get; }

        /// <summary>
        /// These are the first page's fields, settable so the view can write input back.
        /// </summary>
        string FirstName { get; set; }
        string LastName { get; set; }
        string MailAddress { get; set; }
        string Password { get; set; }

        //
        // 2ページ目
        //
        string SchoolName { get; set; }
        string SchoolId { get; set; }
        string SchoolPhoneNumber { get; set; }

        /// <summary>
        /// Country and state are held as codes.
        /// </summary>
        string CountryCode { get; set; }
        string StateCode { get; set; }
        string StudentPassword { get; set; }
    }
}
