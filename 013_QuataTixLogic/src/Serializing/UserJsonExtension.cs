/*
 * Converts remote user records to and from JSON. The sign-in id is stored as a string, the numeric
 * id under "serial", the names and language as strings, and the role as "student" or "teacher".
 * GetNamedUser throws when the named object is missing, while SafeGetNamedUser also turns any
 * exception raised while parsing the object into null.
 */
using QuataTix.Logic.Models.Remote;
using DravoNia.Foundation;
using System;
using Windows.Data.Json;

namespace QuataTix.Logic.Serializing
{
    public static class UserJsonExtension
    {
        /// <summary>
        /// A missing role and an unknown name both fall back to defaultValue, e.g. "admin" reads as
        /// Student with the default argument.
        /// </summary>
        static Role SafeGetNamedRole(this JsonObject jsonObject, string name, Role defaultValue = Role.Student)
        {
            var value = jsonObject.SafeGetNamedString(name, null);
            if (value == null) { return defaultValue; }
            switch (value)
            {
                case "student":
                    return Role.Student;
                case "teacher":
                    return Role.Teacher;
                default:
                    return defaultValue;
            }
        }

        static IJsonValue CreateRoleValue(Role role)
        {
            switch (role)
            {
                case Role.Student:
                    return JsonExtension.SafeCreateStringValue("student");
                case Role.Teacher:
                    return JsonExtension.SafeCreateStringValue("teacher");
                default:
                    // A role with no stored name fails the write, because the reader would
                    // otherwise silently turn it into the default role.
                    throw new ArgumentOutOfRangeException("role");
            }
        }

        public static IJsonValue CreateUserValue(RemoteUser user)
        {
            var result = new JsonObject();
            // The id is written with ToString and read back with SignInId.Parse, so the two must
            // round-trip.
            result.Add("id", user.SignInId.ToString().SafeCreateStringValue());
            result.Add("serial", JsonValue.CreateNumberValue(user.Id));
            result.Add("first_name", user.FirstName.SafeCreateStringValue());
            result.Add("last_name", user.LastName.SafeCreateStringValue());
            result.Add("lang", user.Lang.SafeCreateStringValue());
            result.Add("role", CreateRoleValue(user.Role));
            return result;
        }

        static RemoteUser GetUser(JsonObject json)
        {
            // Unlike the other fields, the id has no default: its string goes to SignInId.Parse,
            // and that string is null when "id" is missing.
            var signInId = SignInId.Parse(json.SafeGetNamedString("id", null));
            // A missing serial reads as 0, and missing name or language strings read as null.
            var serial = json.SafeGetNamedInt64("serial", 0);
            var firstName = json.SafeGetNamedString("first_name", null);
            var lastName = json.SafeGetNamedString("last_name", null);
            var lang = json.SafeGetNamedString("lang", null);
            var role = json.SafeGetNamedRole("role", Role.Student);
            return new RemoteUser(
                signInId,
                serial,
                firstName,
                lastName,
                lang,
                role);
        }

        public static RemoteUser GetNamedUser(this JsonObject jsonObject, string name)
        {
            var json = jsonObject.SafeGetNamedObject(name, null);
            if (json == null) { throw new ArgumentException(); }
            return GetUser(json);
        }

        public static RemoteUser SafeGetNamedUser(this JsonObject jsonObject, string name)
        {
            var json = jsonObject.SafeGetNamedObject(name, null);
            if (json == null) { return null; }
            // Catches every exception type, so any parse failure reads as an absent user;
            // GetSignedInUser relies on that null to skip impersonation.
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
