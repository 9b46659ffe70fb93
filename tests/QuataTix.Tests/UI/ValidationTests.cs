/*
 * Tests ValidatableBindableBase through a private Entry subclass whose two properties carry data
 * annotations. Setting a property validates it and raises ErrorsChanged. With validation disabled,
 * setters skip checks, but ValidateProperties still checks the annotated properties. Errors added
 * by hand stay until their property takes a new value that passes.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DravoNia.UI;
using Xunit;

namespace QuataTix.Tests.UI
{
    public class ValidationTests
    {
        /// <summary>
        /// Both setters go through SetProperty, the path on which validation runs when a value
        /// changes.
        /// </summary>
        private sealed class Entry : ValidatableBindableBase
        {
            private string _name;
            private string _code;

            /// <summary>
            /// Required rejects the empty string as well as null, so Name = "" fails.
            /// </summary>
            [Required(ErrorMessage = "required")]
            public string Name
            {
                get { return _name; }
                set { SetProperty(ref _name, value); }
            }

            /// <summary>
            /// The maximum is int.MaxValue, so only the minimum of 3 matters, and "x" fails.
            /// </summary>
            [StringLength(int.MaxValue, MinimumLength = 3, ErrorMessage = "short")]
            public string Code
            {
                get { return _code; }
                set { SetProperty(ref _code, value); }
            }
        }

        [Fact]
        public void ChangedPropertyIsValidatedAndErrorsChangedIsRaised()
        {
            var entry = new Entry { Name = "a" };
            var changed = new List<string>();
            // Subscribed after the initializer, so setting Name to "a" isn't counted.
            entry.ErrorsChanged += (sender, args) => changed.Add(args.PropertyName);

            entry.Name = "";
            Assert.Equal(new[] { "required" }, entry.GetAllErrors()["Name"]);

            entry.Name = "b";
            Assert.Empty(entry.GetAllErrors());
            // One raise when the error appears and one when it clears.
            Assert.Equal(new[] { "Name", "Name" }, changed);
        }

        [Fact]
        public void DisabledValidationSkipsSettersButValidatePropertiesChecksAnnotatedOnes()
        {
            // The initializer sets this before any setter runs, so setting Code to "x" adds no
            // error.
            var entry = new Entry { IsValidationEnabled = false };
            entry.Code = "x";
            Assert.Empty(entry.GetAllErrors());

            // Only Name is checked, and its null value fails Required, so Name is the only key.
            Assert.False(entry.ValidateProperties("Name"));
            Assert.Equal(new[] { "Name" }, entry.GetAllErrors().Keys);

            // With no arguments, every annotated property is checked, and Code "x" is shorter than
            // 3.
            Assert.False(entry.ValidateProperties());
            Assert.Equal(new[] { "short" }, entry.GetAllErrors()["Code"]);
        }

        [Fact]
        public void ReportedErrorStaysUntilTheValueChangesAndPasses()
        {
            var entry = new Entry { Name = "taken" };
            entry.AddPropertyError("Name", "in use");
            // Group is not a property of Entry, so no setter ever validates it.
            entry.AddPropertyError("Group", "missing");

            // The value is unchanged, and the test expects the error added by hand to stay.
            entry.Name = "taken";
            Assert.Equal(new[] { "in use" }, entry.GetAllErrors()["Name"]);

            entry.Name = "free";
            // A new value that passes clears the Name errors, while Group remains.
            Assert.Equal(new[] { "Group" }, entry.GetAllErrors().Keys);

            entry.RemovePropertyError("Group");
            Assert.Empty(entry.GetAllErrors());
        }
    }
}
