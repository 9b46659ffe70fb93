/*
 * Immutable set of strings describing a trial school registration: school name and id, the contact
 * person's first and last name, email and phone, two passwords, country and state. The constructor
 * assigns each argument to its field unchanged, and each property returns its field. Nothing
 * trims, validates or checks for null or empty values.
 */
using System.Diagnostics.CodeAnalysis;
using DravoNia.Foundation;
namespace QuataTix.Logic.Models.Remote
{
    public sealed class RemoteTrialSchoolEntry
    {
        private readonly string _schoolName;
        private readonly string _schoolId;
        private readonly string _firstName;
        private readonly string _lastName;
        private readonly string _email;
        private readonly string _phoneNumber;
        /// <summary>
        /// Both password values are kept as ordinary strings rather than as SecretText, and they
        /// are returned exactly as stored.
        /// </summary>
        private readonly string _password;
        private readonly string _studentPassword;
        private readonly string _country;
        private readonly string _state;

        /// <summary>
        /// All ten arguments are positional strings, so swapping two of them, such as firstName and
        /// lastName, still compiles; callers must keep this order.
        /// </summary>
        public RemoteTrialSchoolEntry(
            string schoolName,
            string schoolId,
            string firstName,
            string lastName,
            string email,
            string phoneNumber,
            string password,
            string studentPassword,
            string country,
            string state)
        {
            _schoolName = schoolName;
            _schoolId = schoolId;
            _firstName = firstName;
            _lastName = lastName;
            _email = email;
            _phoneNumber = phoneNumber;
            _password = password;
            _studentPassword = studentPassword;
            _country = country;
            _state = state;
        }

        public string SchoolName
        {
            get { return _schoolName; }
        }

        public string SchoolId
        {
            get { return _schoolId; }
        }

        public string FirstName
        {
            get { return _firstName; }
        }

        public string LastName
        {
            get { return _lastName; }
        }

        public string Email
        {
            get { return _email; }
        }

        public string PhoneNumber
        {
            get { return _phoneNumber; }
        }

        public string Password
        {
            get { return _password; }
        }

        public string StudentPassword
        {
            get { return _studentPassword; }
        }

        public string Country
        {
            get { return _country; }
        }

        public string State
        {
            get { return _state; }
        }
    }
}
