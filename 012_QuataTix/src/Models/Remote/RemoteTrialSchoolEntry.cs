/*
 * Carries the fields of a trial school sign-up: school name and id, the contact's first and last
 * name, email, phone, an account password, a student password, country and state. All ten values
 * are strings stored as given, with no validation, trimming or null checks. Because every
 * constructor parameter has the same type, swapping two arguments compiles without error, and only
 * their position tells them apart.
 */
namespace QuataTix.Models.Remote
{
    public sealed class RemoteTrialSchoolEntry
    {
        private readonly string _schoolName;
        private readonly string _schoolId;
        private readonly string _firstName;
        private readonly string _lastName;
        private readonly string _email;
        private readonly string _phoneNumber;
        private readonly string _password;
        private readonly string _studentPassword;
        private readonly string _country;
        private readonly string _state;

        public RemoteTrialSchoolEntry(string schoolName, string schoolId, string firstName, string lastName, string email, string phoneNumber, string password, string studentPassword, string country, string state)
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

        public string SchoolName => _schoolName;
        public string SchoolId => _schoolId;
        public string FirstName => _firstName;
        public string LastName => _lastName;
        public string Email => _email;
        public string PhoneNumber => _phoneNumber;
        public string Password => _password;
        public string StudentPassword => _studentPassword;
        public string Country => _country;
        public string State => _state;
    }
}
