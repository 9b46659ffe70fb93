using System.Collections.Generic;
using System.Linq;
using QuataTix.Models.Remote;
using QuataTix.ViewModels.DataExchange;
using Xunit;

namespace QuataTix.Tests.App.ViewModels
{
    // The recipients that the Send dialog offers, grouped as it builds them. (The dialog itself keeps them in a CollectionViewSource,
    // a Windows Runtime class, and a check reaches its change source through the UI dispatcher, so neither the dialog nor a change
    // source is made here.)
    public class SendToRecipientsTests
    {
        [Fact]
        public void TheRecipientsLastSentToStartChecked()
        {
            var students = new List<RemoteUser>
            {
                new RemoteUser(SignInId.Parse("hana@school.example"), 11, "Hana", "Sato", "ja", Role.Student),
                new RemoteUser(SignInId.Parse("ken@school.example"), 12, "Ken", "Ito", "ja", Role.Student),
                new RemoteUser(SignInId.Parse("mio@school.example"), 13, "Mio", "Ono", "ja", Role.Student),
            };

            var group = new SendToViewModel("Students", students, null, new List<long> { 13, 7, 11 });

            Assert.Equal(new long[] { 11, 13 }, group.Users.Where(entry => entry.IsSelected).Select(entry => entry.User.Id));
            Assert.Equal(students, group.Users.Select(entry => entry.User));
        }
    }
}
