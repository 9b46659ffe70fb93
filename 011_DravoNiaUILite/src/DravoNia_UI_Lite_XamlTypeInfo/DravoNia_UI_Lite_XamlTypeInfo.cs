#pragma warning disable 1591
namespace DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo
{
    using global::System;
    using global::System.Collections.Generic;
    using global::Windows.UI.Xaml;
    using global::Windows.UI.Xaml.Data;
    using global::Windows.UI.Xaml.Controls;
    using global::Windows.UI.Xaml.Controls.Primitives;
    using global::Windows.UI.Xaml.Automation;
    using global::Windows.UI.Xaml.Media;
    using global::Windows.UI.Xaml.Media.Animation;
    using global::System.Runtime.CompilerServices;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks","4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal partial class XamlTypeInfoProvider
    {
        /// <summary>
        /// Type descriptions keyed by full type name; the next field keys them by CLR Type instead.
        /// </summary>
        private Dictionary<string, global::Windows.UI.Xaml.Markup.IXamlType> _xamlTypeCacheByName = new Dictionary<string, global::Windows.UI.Xaml.Markup.IXamlType>();
        private Dictionary<Type, global::Windows.UI.Xaml.Markup.IXamlType> _xamlTypeCacheByType = new Dictionary<Type, global::Windows.UI.Xaml.Markup.IXamlType>();

        /// <summary>
        /// Member descriptions keyed by string; XamlUserType asks the provider for members by a
        /// long name of the form FullName.ShortName.
        /// </summary>
        private Dictionary<string, global::Windows.UI.Xaml.Markup.IXamlMember> _xamlMembers = new Dictionary<string, global::Windows.UI.Xaml.Markup.IXamlMember>();

        public XamlTypeInfoProvider()
        {
        }

    }

    /// <summary>
    /// Answers only FullName and UnderlyingType; every other property and method is virtual and
    /// throws NotImplementedException, so a bare instance is usable only where the name and Type
    /// are read.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks","4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal class XamlSystemBaseType : global::Windows.UI.Xaml.Markup.IXamlType
    {
        string _fullName;
        Type _underlyingType;

        public XamlSystemBaseType(string fullName, Type underlyingType)
        {
            _fullName = fullName;
            _underlyingType = underlyingType;
        }

        public string FullName { get { return _fullName; } }

        public Type UnderlyingType
        {
            get
            {
                return _underlyingType;
            }
        }

        public virtual global::Windows.UI.Xaml.Markup.IXamlType BaseType
        {
            get
            {
                throw new global::System.NotImplementedException();
            }
        }

        public virtual global::Windows.UI.Xaml.Markup.IXamlMember ContentProperty
        {
            get
            {
                throw new global::System.NotImplementedException();
            }
        }

        public virtual global::Windows.UI.Xaml.Markup.IXamlMember GetMember(string name)
        {
            throw new global::System.NotImplementedException();
        }

        public virtual bool IsArray
        {
            get
            {
                throw new global::System.NotImplementedException();
            }
        }

        public virtual bool IsCollection
        {
            get
            {
                throw new global::System.NotImplementedException();
            }
        }

        public virtual bool IsConstructible
        {
            get
            {
                throw new global::System.NotImplementedException();
            }
        }

        public virtual bool IsDictionary
        {
            get
            {
                throw new global::System.NotImplementedException();
            }
        }

        public virtual bool IsMarkupExtension
        {
            get
            {
                throw new global::System.NotImplementedException();
            }
        }

        public virtual bool IsBindable
        {
            get
            {
                throw new global::System.NotImplementedException();
            }
        }

        public virtual bool IsReturnTypeStub
        {
            get
            {
                throw new global::System.NotImplementedException();
            }
        }

        public virtual bool IsLocalType
        {
            get
            {
                throw new global::System.NotImplementedException();
            }
        }

        public virtual global::Windows.UI.Xaml.Markup.IXamlType ItemType
        {
            get
            {
                throw new global::System.NotImplementedException();
            }
        }

        public virtual global::Windows.UI.Xaml.Markup.IXamlType KeyType
        {
            get
            {
                throw new global::System.NotImplementedException();
            }
        }

        public virtual object ActivateInstance()
        {
            throw new global::System.NotImplementedException();
        }

        public virtual void AddToMap(object instance, object key, object item)
        {
            throw new global::System.NotImplementedException();
        }

        public virtual void AddToVector(object instance, object item)
        {
            throw new global::System.NotImplementedException();
        }

        public virtual void RunInitializer()
        {
            throw new global::System.NotImplementedException();
        }

        public virtual object CreateFromString(string input)
        {
            throw new global::System.NotImplementedException();
        }
    }

    /// <summary>
    /// Filled in step by step: the constructor stores the provider and base type, then the flag
    /// setters, name setters, AddMemberName, AddEnumValue and the three delegate properties
    /// complete it. Flags stay false and names stay null until set.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks","4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal class XamlUserType : XamlSystemBaseType
    {
        XamlTypeInfoProvider _provider;
        global::Windows.UI.Xaml.Markup.IXamlType _baseType;
        bool _isArray;
        bool _isMarkupExtension;
        bool _isBindable;
        bool _isReturnTypeStub;
        bool _isLocalType;
        
        string _contentPropertyName;
        string _itemTypeName;
        string _keyTypeName;

        /// <summary>
        /// Maps a short member name to its long name; stays null until the first AddMemberName
        /// call.
        /// </summary>
        Dictionary<string, string> _memberNames;
        /// <summary>
        /// Maps an enum member name to its value; it is non-null only after AddEnumValue, and
        /// CreateFromString works only then.
        /// </summary>
        Dictionary<string, object> _enumValues;

        public XamlUserType(XamlTypeInfoProvider provider, string fullName, Type fullType, global::Windows.UI.Xaml.Markup.IXamlType baseType) : base(fullName, fullType)
        {
            _provider = provider;
            _baseType = baseType;
        }
        public override global::Windows.UI.Xaml.Markup.IXamlType BaseType
        {
            get
            {
                return _baseType;
            }
        }

        public override bool IsArray
        {
            get
            {
                return _isArray;
            }
        }

        /// <summary>
        /// True only once CollectionAdd has been assigned, which is what AddToVector relies on.
        /// </summary>
        public override bool IsCollection
        {
            get
            {
                return CollectionAdd != null;
            }
        }

        /// <summary>
        /// Constructible exactly when Activator is set, which ActivateInstance needs.
        /// </summary>
        public override bool IsConstructible
        {
            get
            {
                return Activator != null;
            }
        }

        public override bool IsDictionary
        {
            get
            {
                return DictionaryAdd != null;
            }
        }

        public override bool IsMarkupExtension
        {
            get
            {
                return _isMarkupExtension;
            }
        }

        public override bool IsBindable
        {
            get
            {
                return _isBindable;
            }
        }

        public override bool IsReturnTypeStub
        {
            get
            {
                return _isReturnTypeStub;
            }
        }

        public override bool IsLocalType
        {
            get
            {
                return _isLocalType;
            }
        }
        
        /// <summary>
        /// Passes the stored name, which is null until SetContentPropertyName runs, to the
        /// provider's member lookup.
        /// </summary>
        public override global::Windows.UI.Xaml.Markup.IXamlMember ContentProperty
        {
            get
            {
                return _provider.GetMemberByLongName(_contentPropertyName);
            }
        }

        /// <summary>
        /// ItemType and KeyType resolve their stored names through the provider on every read
        /// rather than caching the result here.
        /// </summary>
        public override global::Windows.UI.Xaml.Markup.IXamlType ItemType
        {
            get
            {
                return _provider.GetXamlTypeByName(_itemTypeName);
            }
        }

        public override global::Windows.UI.Xaml.Markup.IXamlType KeyType
        {
            get
            {
                return _provider.GetXamlTypeByName(_keyTypeName);
            }
        }

        /// <summary>
        /// Returns null when no members were ever added or when the short name is unknown. The
        /// lookup is case-sensitive under the default comparer. A known name is turned into its
        /// long name before the provider lookup, e.g. FullName "N.T" with name "X" gives "N.T.X".
        /// </summary>
        public override global::Windows.UI.Xaml.Markup.IXamlMember GetMember(string name)
        {
            if(_memberNames == null)
            {
                return null;
            }


            if(_memberNames.TryGetValue(name, out string longName))
            {
                return _provider.GetMemberByLongName(longName);
            }
            return null;
        }
        
        /// <summary>
        /// Plain settable delegates; leaving one null makes the matching Is* property false, and
        /// the matching call below needs it set.
        /// </summary>
        public Activator Activator { get; set; }
        public AddToCollection CollectionAdd { get; set; }
        public AddToDictionary DictionaryAdd { get; set; }

        public override object ActivateInstance()
        {
            return Activator();
        }

        public override void AddToMap(object instance, object key, object item)
        {
            DictionaryAdd(instance, key, item);
        }

        public override void AddToVector(object instance, object item)
        {
            CollectionAdd(instance, item);
        }

        /// <summary>
        /// Runs the static constructor of the underlying type; the runtime runs a class constructor
        /// at most once, so repeated calls do not rerun it.
        /// </summary>
        public override void RunInitializer()
        {
            global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(UnderlyingType.TypeHandle);
        }

        /// <summary>
        /// Parses a comma-separated list of enum names or numbers and ORs them together, returning
        /// a boxed int rather than a value of the enum type. Example with values A=1 and B=2 and
        /// input "A, b, 4": "A" is found directly (1); "b" fails both the exact lookup and
        /// Convert.ToInt32, then matches "B" ignoring case (2); "4" parses as a number (4). The
        /// result is 1|2|4 = 7.
        /// </summary>
        public override object CreateFromString(string input)
        {
            if(_enumValues !=null)
            {
                int value = 0;
                // Each part is trimmed below, so spaces around the commas do not matter.
                string[] valueParts = input.Split(new char[] { ',' });
                foreach(string valuePart in valueParts)
                {
                    object partValue;
                    int combinableValue = 0;
                    try
                    {
                        string key = valuePart.Trim();
                        if(_enumValues.TryGetValue(key, out partValue))
                        {
                            combinableValue = Convert.ToInt32(partValue);
                        }
                        else
                        {
                            // A part that is not an exact known name is tried as an integer before
                            // the case-insensitive name scan.
                            try
                            {
                                combinableValue = Convert.ToInt32(key);
                            }
                            catch(FormatException)
                            {
                                // Reached only when the number parse throws FormatException. If no
                                // name matches ignoring case, combinableValue stays 0 and the part
                                // adds nothing to the result.
                                foreach(string name in _enumValues.Keys)
                                {
                                    if(string.Compare(key, name, StringComparison.OrdinalIgnoreCase) == 0 &&
                                        _enumValues.TryGetValue(name.Trim(), out partValue))
                                    {
                                        combinableValue = Convert.ToInt32(partValue);
                                        break;
                                    }
                                }
                            }
                        }
                        // The bitwise OR lets flag combinations build up; for a single part it
                        // just yields that part's value.
                        value |= combinableValue;
                    }
                    catch(FormatException)
                    {
                        // Any FormatException that escapes, such as one from converting a stored
                        // value, becomes an ArgumentException with the whole input as message and
                        // FullName as parameter name.
                        throw new ArgumentException(input, FullName);
                    }
                }
                return value;
            }
            // A type with no registered enum values cannot be created from a string.
            throw new ArgumentException(input, FullName);
        }

        /// <summary>
        /// The Set* methods only record data: a flag once set cannot be cleared, and a name setter
        /// replaces any earlier name.
        /// </summary>
        public void SetContentPropertyName(string contentPropertyName)
        {
            _contentPropertyName = contentPropertyName;
        }

        public void SetIsArray()
        {
            _isArray = true;
        }

        public void SetIsMarkupExtension()
        {
            _isMarkupExtension = true;
        }

        public void SetIsBindable()
        {
            _isBindable = true;
        }

        public void SetIsReturnTypeStub()
        {
            _isReturnTypeStub = true;
        }
        public void SetIsLocalType()
        {
            _isLocalType = true;
        }


        public void SetItemTypeName(string itemTypeName)
        {
            _itemTypeName = itemTypeName;
        }

        public void SetKeyTypeName(string keyTypeName)
        {
            _keyTypeName = keyTypeName;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the same short name is added twice.
        /// </summary>
        public void AddMemberName(string shortName)
        {
            if(_memberNames == null)
            {
                _memberNames = new Dictionary<string, string>();
            }
            _memberNames.Add(shortName, FullName + "." + shortName);
        }

        /// <summary>
        /// The same duplicate rule as AddMemberName applies, and the first call is what makes
        /// CreateFromString usable.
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
}
