/*
 * Maps RemoteUser objects to and from JSON objects with the keys id, serial, first_name,
 * last_name, lang and role. The sign-in id is written as a string and parsed back with
 * SignInId.Parse, while the numeric Id goes under serial. Roles travel as the strings student and
 * teacher. GetNamedUser throws when the named object is absent. SafeGetNamedUser instead returns
 * null for an absent object or for any exception raised while parsing it.
 */
namespace QuataTix.Serializing
{
    using DravoNia.Foundation;
    using QuataTix.Models.Remote;
    using System;
    using Windows.Data.Json;

    public static class UserJsonExtension
    {
        /// <summary>
        /// Unknown or missing role strings fall back to defaultValue, which is Student unless
        /// given, so reading never fails on the role. For example, "admin" reads as Student.
        /// </summary>
        private static Role SafeGetNamedRole(this JsonObject jsonObject, string name, Role defaultValue = Role.Student)
        {
            var roleName = jsonObject.SafeGetNamedString(name);
            if (roleName == null)
            {
                return defaultValue;
            }
            switch (roleName)
            {
                case "student":
                    return Role.Student;
                case "teacher":
                    return Role.Teacher;
                default:
                    return defaultValue;
            }
        }

        /// <summary>
        /// Writing is strict where reading is lenient: a Role other than Student or Teacher throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static IJsonValue CreateRoleValue(Role role)
        {
            switch (role)
            {
                case Role.Student:
                    return "student".SafeCreateStringValue();
                case Role.Teacher:
                    return "teacher".SafeCreateStringValue();
                default:
                    throw new ArgumentOutOfRangeException(nameof(role));
            }
        }

        public static IJsonValue CreateUserValue(RemoteUser user)
        {
            return new JsonObject
                   {
                       { "id", user.SignInId.ToString().SafeCreateStringValue() },
                       { "serial", JsonValue.CreateNumberValue(user.Id) },
                       { "first_name", user.FirstName.SafeCreateStringValue() },
                       { "last_name", user.LastName.SafeCreateStringValue() },
                       { "lang", user.Lang.SafeCreateStringValue() },
                       { "role", CreateRoleValue(user.Role) },
                   };
        }

        private static RemoteUser GetUser(JsonObject json)
        {
            // Any exception from SignInId.Parse propagates through GetNamedUser, but
            // SafeGetNamedUser turns it into null.
            var signInId = SignInId.Parse(json.SafeGetNamedString("id"));
            // A missing serial reads as 0.
            var id = json.SafeGetNamedInt64("serial", 0);
            var firstName = json.SafeGetNamedString("first_name");
            var lastName = json.SafeGetNamedString("last_name");
            var lang = json.SafeGetNamedString("lang");
            var role = json.SafeGetNamedRole("role");
            return new RemoteUser(signInId, id, firstName, lastName, lang, role);
        }

        public static RemoteUser GetNamedUser(this JsonObject jsonObject, string name)
        {
            var json = jsonObject.SafeGetNamedObject(name);
            if (json == null)
            {
                throw new ArgumentException();
            }
            return GetUser(json);
        }

        public static RemoteUser SafeGetNamedUser(this JsonObject jsonObject, string name)
        {
            var json = jsonObject.SafeGetNamedObject(name);
            if (json == null)
            {
                return null;
            }
            // Catching every exception lets optional entries such as impersonate_user fail softly
            // when they are malformed.
            try
            {
                return GetUser(json);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
