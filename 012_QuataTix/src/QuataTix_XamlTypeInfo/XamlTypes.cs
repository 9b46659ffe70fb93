// The types that the pieces of the app's XamlTypeInfoProvider create
// (XamlSystemBaseType, XamlUserType, XamlMember) and the delegates they hold.
using System;
using System.Collections.Generic;
using Windows.UI.Xaml.Markup;

namespace QuataTix.QuataTix_XamlTypeInfo
{
    /// <summary>
    /// Creates a new instance for XamlUserType.ActivateInstance; a type counts as constructible
    /// exactly when one of these has been assigned.
    /// </summary>
    internal delegate object Activator();
    /// <summary>
    /// Adds one item to a collection instance for AddToVector; assigning one is what makes
    /// IsCollection report true.
    /// </summary>
    internal delegate void AddToCollection(object instance, object item);
    /// <summary>
    /// Adds a keyed item to a dictionary instance for AddToMap; assigning one is what makes
    /// IsDictionary report true.
    /// </summary>
    internal delegate void AddToDictionary(object instance, object key, object item);
    /// <summary>
    /// Reads a member's value from an instance; XamlMember.GetValue calls it and throws
    /// InvalidOperationException when none is set.
    /// </summary>
    internal delegate object Getter(object instance);
    /// <summary>
    /// Writes a member's value on an instance; XamlMember.SetValue calls it and throws
    /// InvalidOperationException when none is set.
    /// </summary>
    internal delegate void Setter(object instance, object value);

    /// <summary>
    /// A type that the framework describes itself: only its name and CLR type are known here.
    /// </summary>
    internal class XamlSystemBaseType : IXamlType
    {
        /// <summary>
        /// Only the name and CLR type are stored, so on a plain instance of this class every other
        /// member throws NotImplementedException when it is used.
        /// </summary>
        public XamlSystemBaseType(string fullName, Type underlyingType)
        {
            FullName = fullName;
            UnderlyingType = underlyingType;
        }

        public string FullName { get; }
        public Type UnderlyingType { get; }
        /// <summary>
        /// Each member from here down is virtual and throws until it is overridden; XamlUserType
        /// overrides every one of them with a real answer.
        /// </summary>
        public virtual IXamlType BaseType => throw new NotImplementedException();
        public virtual IXamlMember ContentProperty => throw new NotImplementedException();
        public virtual bool IsArray => throw new NotImplementedException();
        public virtual bool IsCollection => throw new NotImplementedException();
        public virtual bool IsConstructible => throw new NotImplementedException();
        public virtual bool IsDictionary => throw new NotImplementedException();
        public virtual bool IsMarkupExtension => throw new NotImplementedException();
        public virtual bool IsBindable => throw new NotImplementedException();
        public virtual bool IsReturnTypeStub => throw new NotImplementedException();
        public virtual bool IsLocalType => throw new NotImplementedException();
        public virtual IXamlType ItemType => throw new NotImplementedException();
        public virtual IXamlType KeyType => throw new NotImplementedException();
        public virtual IXamlMember GetMember(string name) => throw new NotImplementedException();
        public virtual object ActivateInstance() => throw new NotImplementedException();
        public virtual void AddToMap(object instance, object key, object item) => throw new NotImplementedException();
        public virtual void AddToVector(object instance, object item) => throw new NotImplementedException();
        public virtual void RunInitializer() => throw new NotImplementedException();
        public virtual object CreateFromString(string input) => throw new NotImplementedException();
    }

    /// <summary>
    /// A type of the app or of a part it uses, with the members, content property and enum values that
    /// CreateXamlType registers for it.
    /// </summary>
    internal class XamlUserType : XamlSystemBaseType
    {
        /// <summary>
        /// Turns long member names into IXamlMember objects for ContentProperty and GetMember, so
        /// member lookup depends on what the provider has registered.
        /// </summary>
        private readonly XamlTypeInfoProvider _provider;
        private readonly IXamlType _baseType;
        private bool _isBindable;
        private bool _isReturnTypeStub;
        private bool _isLocalType;
        private string _contentPropertyName;
        /// <summary>
        /// Maps a short member name to its long name, which is built as FullName plus a dot plus
        /// the short name; stays null until the first AddMemberName.
        /// </summary>
        private Dictionary<string, string> _memberNames;
        /// <summary>
        /// Holds enum names and their values, filled by AddEnumValue; while it is null the type
        /// cannot be parsed from a string and CreateFromString throws.
        /// </summary>
        private Dictionary<string, object> _enumValues;

        public XamlUserType(XamlTypeInfoProvider provider, string fullName, Type fullType, IXamlType baseType) : base(fullName, fullType)
        {
            _provider = provider;
            _baseType = baseType;
        }

        /// <summary>
        /// Null when the type cannot be created; IsConstructible reports whether it is set, and
        /// ActivateInstance invokes it directly.
        /// </summary>
        public Activator Activator { get; set; }
        public AddToCollection CollectionAdd { get; set; }
        public AddToDictionary DictionaryAdd { get; set; }

        public override IXamlType BaseType => _baseType;
        public override bool IsArray => false;
        /// <summary>
        /// These three flags are not stored but derived from whether the matching delegate is
        /// assigned, so setting or clearing a delegate changes them at once.
        /// </summary>
        public override bool IsCollection => CollectionAdd != null;
        public override bool IsConstructible => Activator != null;
        public override bool IsDictionary => DictionaryAdd != null;
        public override bool IsMarkupExtension => false;
        public override bool IsBindable => _isBindable;
        public override bool IsReturnTypeStub => _isReturnTypeStub;
        public override bool IsLocalType => _isLocalType;
        /// <summary>
        /// Resolved through the provider on every read, using the long name that was passed to
        /// SetContentPropertyName.
        /// </summary>
        public override IXamlMember ContentProperty => _provider.GetMemberByLongName(_contentPropertyName);
        /// <summary>
        /// Item and key types are reported as null even when IsCollection or IsDictionary is true.
        /// </summary>
        public override IXamlType ItemType => null;
        public override IXamlType KeyType => null;

        /// <summary>
        /// Two-step lookup: the short name is mapped to its long name here, and the provider turns
        /// that long name into the member. For a type named App.Foo on which AddMemberName("Bar")
        /// was called, GetMember("Bar") asks the provider for App.Foo.Bar; a name that was never
        /// added, or a type with no members at all, returns null.
        /// </summary>
        public override IXamlMember GetMember(string name)
        {
            string longName;
            if (_memberNames == null || !_memberNames.TryGetValue(name, out longName))
            {
                return null;
            }
            return _provider.GetMemberByLongName(longName);
        }

        public override object ActivateInstance() => Activator();

        public override void AddToMap(object instance, object key, object item) => DictionaryAdd(instance, key, item);

        public override void AddToVector(object instance, object item) => CollectionAdd(instance, item);

        /// <summary>
        /// Runs the static constructor of the underlying type; the runtime runs a class constructor
        /// at most once, so repeated calls do no further work.
        /// </summary>
        public override void RunInitializer() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(UnderlyingType.TypeHandle);

        /// <summary>
        /// Reads an enum value by name or number; comma-separated parts are combined as flags.
        /// </summary>
        public override object CreateFromString(string input)
        {
            // Only types that had enum values added can be parsed; the exception carries the input
            // as its message and FullName as the parameter name.
            if (_enumValues == null)
            {
                throw new ArgumentException(input, FullName);
            }
            // Each comma-separated part is trimmed and matched first as a registered name, then as
            // a whole number, and the results are ORed together. With Read = 1 and Write = 2
            // registered, "Read, Write" gives 3 and "Read, 4" gives 5; an empty string yields one
            // empty part that matches neither, so it throws like any unknown part.
            long value = 0;
            foreach (var part in input.Split(','))
            {
                var key = part.Trim();
                object partValue;
                long number;
                if (_enumValues.TryGetValue(key, out partValue))
                {
                    value |= Convert.ToInt64(partValue);
                }
                else if (long.TryParse(key, out number))
                {
                    value |= number;
                }
                else
                {
                    throw new ArgumentException(input, FullName);
                }
            }
            // Converts the combined number to the enum type, whether or not that number equals a
            // declared value.
            return Enum.ToObject(UnderlyingType, value);
        }

        public void SetContentPropertyName(string contentPropertyName) => _contentPropertyName = contentPropertyName;

        public void SetIsBindable() => _isBindable = true;

        public void SetIsReturnTypeStub() => _isReturnTypeStub = true;

        public void SetIsLocalType() => _isLocalType = true;

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the same short name is added twice.
        /// </summary>
        public void AddMemberName(string shortName)
        {
            if (_memberNames == null)
            {
                _memberNames = new Dictionary<string, string>();
            }
            _memberNames.Add(shortName, FullName + "." + shortName);
        }

        /// <summary>
        /// Adding the same enum name twice throws ArgumentException from Dictionary.Add.
        /// </summary>
        public void AddEnumValue(string name, object value)
        {
            if (_enumValues == null)
            {
                _enumValues = new Dictionary<string, object>();
            }
            _enumValues.Add(name, value);
        }
    }

    /// <summary>
    /// A member of a user type, read and written through the provider's getter and setter; an attached
    /// member names the type it attaches to.
    /// </summary>
    internal class XamlMember : IXamlMember
    {
        private readonly XamlTypeInfoProvider _provider;
        private readonly string _typeName;
        /// <summary>
        /// Set only for attached members; TargetType stays null until SetTargetTypeName is called.
        /// </summary>
        private string _targetTypeName;

        public XamlMember(XamlTypeInfoProvider provider, string name, string typeName)
        {
            _provider = provider;
            Name = name;
            _typeName = typeName;
        }

        public string Name { get; }
        /// <summary>
        /// These flags start false, and only the matching Set methods below turn them on; nothing
        /// turns them off again.
        /// </summary>
        public bool IsAttachable { get; private set; }
        public bool IsDependencyProperty { get; private set; }
        public bool IsReadOnly { get; private set; }
        public IXamlType TargetType => _targetTypeName == null ? null : _provider.GetXamlTypeByName(_targetTypeName);
        /// <summary>
        /// The member's type is looked up through the provider by name on each read rather than
        /// cached.
        /// </summary>
        public IXamlType Type => _provider.GetXamlTypeByName(_typeName);
        public Getter Getter { get; set; }
        public Setter Setter { get; set; }

        public void SetTargetTypeName(string targetTypeName) => _targetTypeName = targetTypeName;

        public void SetIsAttachable() => IsAttachable = true;

        public void SetIsDependencyProperty() => IsDependencyProperty = true;

        public void SetIsReadOnly() => IsReadOnly = true;

        /// <summary>
        /// Needs a Getter; with none assigned it throws InvalidOperationException with the message
        /// GetValue.
        /// </summary>
        public object GetValue(object instance)
        {
            if (Getter == null)
            {
                throw new InvalidOperationException("GetValue");
            }
            return Getter(instance);
        }

        /// <summary>
        /// Needs a Setter; with none assigned it throws InvalidOperationException with the message
        /// SetValue.
        /// </summary>
        public void SetValue(object instance, object value)
        {
            if (Setter == null)
            {
                throw new InvalidOperationException("SetValue");
            }
            Setter(instance, value);
        }
    }
}
