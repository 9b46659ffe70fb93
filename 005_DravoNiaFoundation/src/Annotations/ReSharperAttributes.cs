using System;
// ReSharper disable UnusedParameter.Local

namespace DravoNia.Annotations
{
    /// <summary>
    /// Indicates that the value of marked element could be <c>null</c> sometimes,
    /// therefore the check for <c>null</c> is necessary before its usage.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }

    /// <summary>
    /// Indicates that the value of marked element could never be <c>null</c>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class NotNullAttribute : Attribute
    {
    }

    /// <summary>
    /// Indicates that the marked method builds string by format pattern and (optional) arguments.
    /// Parameter, which contains format string, should be given in constructor. The format string
    /// should be in <see cref="String.Format(IFormatProvider,string,object[])"/>-like form
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false, Inherited = true)]
    public sealed class StringFormatMethodAttribute : Attribute
    {
        /// <summary>
        /// Takes the name of the parameter that holds the format string, not the format string
        /// itself.
        /// </summary>
        public StringFormatMethodAttribute(string formatParameterName)
        {
            FormatParameterName = formatParameterName;
        }

        /// <summary>
        /// Set only by the constructor, so it always names the parameter given at construction.
        /// </summary>
        public string FormatParameterName { get; private set; }
    }

    /// <summary>
    /// Marker for string parameters. It has no members, so placing it on a parameter is the whole
    /// signal to code analysis.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
    public sealed class InvokerParameterNameAttribute : Attribute
    {
    }

    /// <summary>
    /// Can go on any target but only once per element.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class LocalizationRequiredAttribute : Attribute
    {
        /// <summary>
        /// The parameterless form means localization is required. It chains to the bool constructor
        /// with true.
        /// </summary>
        public LocalizationRequiredAttribute()
            : this(true)
        {
        }

        /// <summary>
        /// Pass false to mark an element as explicitly not needing localization.
        /// </summary>
        public LocalizationRequiredAttribute(bool required)
        {
            Required = required;
        }

        public bool Required { get; private set; }
    }

    /// <summary>
    /// Indicates that using of equality operators should be disallowed for the marked type. 
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = true)]
    public sealed class CannotApplyEqualityOperatorAttribute : Attribute
    {
    }

    /// <summary>
    /// When applied to an attribute type, the attribute instance with the attribute type becomes an attribute requiring the attributed element to have a base type or a base interface specified by TypeName.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    [BaseTypeRequired(typeof(Attribute))]
    public sealed class BaseTypeRequiredAttribute : Attribute
    {
        /// <summary>
        /// Callers must pass a non-null type. The value is stored as given, without a check.
        /// </summary>
        public BaseTypeRequiredAttribute([NotNull] Type baseType)
        {
            BaseType = baseType;
        }

        /// <summary>
        /// Holds the type handed to the constructor. It is not changed after construction.
        /// </summary>
        [NotNull]
        public Type BaseType { get; private set; }
    }

    /// <summary>
    /// Parameter-only marker. AllowMultiple is left at its default, so one use per parameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = true)]
    public sealed class InstantHandleAttribute : Attribute
    {
    }

    /// <summary>
    /// Indicates that a method does not make any observable state changes.
    /// The same as <see cref="System.Diagnostics.Contracts.PureAttribute"/>
    /// </summary>
    /// <example><code>
    /// [Pure] private int Multiply(int x, int y) { return x * y; }
    /// public void Foo() {
    ///   const int a = 2, b = 2;
    ///   Multiply(a, b); // Waring: Return value of pure method is not used
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public sealed class PureAttribute : Attribute
    {
    }

    // ASP.NET MVC attributes

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaMasterLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// The format argument exists only so the assembly-level annotation can be written. The
        /// constructor does not keep it, so no property exposes it at runtime. The other
        /// location-format attributes below behave the same way.
        /// </summary>
        public AspMvcAreaMasterLocationFormatAttribute(string format)
        {
        }
    }

    /// <summary>
    /// Same as above: the format is accepted but not stored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaPartialViewLocationFormatAttribute : Attribute
    {
        public AspMvcAreaPartialViewLocationFormatAttribute(string format)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaViewLocationFormatAttribute : Attribute
    {
        public AspMvcAreaViewLocationFormatAttribute(string format)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcMasterLocationFormatAttribute : Attribute
    {
        public AspMvcMasterLocationFormatAttribute(string format)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcPartialViewLocationFormatAttribute : Attribute
    {
        public AspMvcPartialViewLocationFormatAttribute(string format)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcViewLocationFormatAttribute : Attribute
    {
        public AspMvcViewLocationFormatAttribute(string format)
        {
        }
    }

    /// <summary>
    /// Parameter-only marker with no data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcMasterAttribute : Attribute
    {
    }

    /// <summary>
    /// ASP.NET MVC attribute. When applied to a parameter of an MVC controller's action,
    /// indicates that this parameter is an MVC model. Usens attribute to suppress the
    /// "model is not resolved" error.
    /// For example, Razor defines how to find a view without specifing its model name,
    /// which could be confused with "view is not resolved" warning
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcModelTypeAttribute : Attribute
    {
    }

    /// <summary>
    /// Any public member, which returns a MVC partial view name
    /// can be marked with this attribute for better IDE navigation
    /// </summary>
    /// <para>available analysis: "missing view" error hint</para>
    /// <example><![CDATA[
    /// // C#:
    /// <code>
    /// [AspMvcPartialView, Pure] private string RenderPartial() { return "Details"; }
    /// </code>
    /// <para>MVC view:</para>
    /// <code>
    /// // Hover over the view name or press Ctrl+B
    /// @Html.RenderPartial(WebClass.RenderPartial()) *@
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
    public sealed class AspMvcPartialViewAttribute : PathReferenceAttribute
    {
    }

    /// <summary>
    /// Name used as it stands. It can go on methods or whole classes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public sealed class AspMvcSupressViewErrorAttribute : Attribute
    {
    }

    /// <summary>
    /// Any public member, which returns a MVC display template name
    /// can be marked with this attribute for better IDE navigation
    /// </summary>
    /// <para>available analysis: "missing view" error hint</para>
    /// <example><code>
    /// // C#:
    /// <![CDATA[public string GetTemplate() { return Path + Extension; } // this MVC robot knows where your template files are]]>
    /// </code>
    /// <para>MVC view:</para>
    /// <code>
    /// // Hover over the view name or press Ctrl+B
    /// @Html.DisplayFor(model => model, WebClass.DisplayTemplate()) *@
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcDisplayTemplateAttribute : Attribute
    {
    }

    /// <summary>
    /// Any public member, which returns a MVC editor template name
    /// can be marked with this attribute for better IDE navigation
    /// </summary>
    /// <para>available analysis: "missing view" error hint</para>
    /// <example><code>
    /// // C#:
    /// public string GetTemplate() { return Path + Extension; } // this MVC robot knows where your template files are
    /// <para>MVC view:</para>
    /// // Hover over the view name or press Ctrl+B
    /// @Html.DisplayFor(WebClass.EditorTemplate(), model => model)
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcEditorTemplateAttribute : Attribute
    {
    }

    /// <summary>
    /// Any public member, which returns a MVC template name
    /// can be marked with this attribute for better IDE navigation
    /// </summary>
    /// <para>available analysis: "missing view" error hint</para>
    /// <example><code>
    /// // C#:
    /// <![CDATA[public string GetTemplate() { return Path + Extension; } // this MVC robot knows where your template files are]]>
    /// </code>
    /// <para>MVC view:</para>
    /// <code>
    /// @Html.EditorFor(model => model, WebClass.Template(), "PROPERTY NAME") *@
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcTemplateAttribute : Attribute
    {
    }

    /// <summary>
    /// Any public member, which returns a MVC view name
    /// can be marked with this attribute for better IDE navigation
    /// </summary>
    /// <para>available analysis: "missing view" error hint</para>
    /// <example><code>
    /// // C#:
    /// <![CDATA[public ActionResult Foo() { return Index(); } // this MVC robot knows where the Index view resides]]>
    /// // MVC view:
    /// @using(Html.BeginForm(WebClass.Action())) {} *@
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
    public sealed class AspMvcViewAttribute : PathReferenceAttribute
    {
    }

    /// <summary>
    /// Marker for parameters and properties. It has no members.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property)]
    public sealed class AspMvcActionSelectorAttribute : Attribute
    {
    }

    /// <summary>
    /// Razor attribute. Indicates that the marked parameter or method is a Razor section.
    /// Use this attribute for custom wrappers similar to
    /// <c>System.Web.WebPages.WebPageBase.RenderSection(String)</c>
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method, Inherited = true)]
    public sealed class RazorSectionAttribute : Attribute
    {
    }

    /// <summary>
    /// Indicates that the marked parameter, field or property is a path; the base of the MVC view attributes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
    public class PathReferenceAttribute : Attribute
    {
    }
}
