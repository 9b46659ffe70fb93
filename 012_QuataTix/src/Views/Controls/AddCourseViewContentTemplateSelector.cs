/*
 * Selects the content template for each page state of the course-adding flow. It tests the bound
 * item against page view-model interfaces in a fixed order and returns the matching template.
 * UnknownTemplate is used when that template is unset or nothing matches.
 */
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.SelectNote;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    public sealed class AddCourseViewContentTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// 未知の状態の場合に用いられる template を取得・設定します。
        /// </summary>
        public DataTemplate UnknownTemplate { get; set; }

        public DataTemplate ListPageTemplate { get; set; }

        public DataTemplate UserGroupListPageTemplate { get; set; }

        public DataTemplate NewSubjectTemplate { get; set; }

        public DataTemplate ConflictSubjectTemplate { get; set; }

        public DataTemplate ConfirmPageTemplate { get; set; }

        protected override DataTemplate SelectTemplateCore(object item, DependencyObject dependencyObject)
        {
            // Tests run top to bottom, so an item that implements several of these interfaces gets
            // the template of the first match.
            if (item is ISelectItemPageViewModel) return this.ConflictSubjectTemplate ?? this.UnknownTemplate;
            if (item is ISuggestionPageViewModel) return this.NewSubjectTemplate ?? this.UnknownTemplate;
            if (item is IConfirmAddCoursePageViewModel) return this.ConfirmPageTemplate ?? this.UnknownTemplate;
            // There is no ?? here: when UserGroupListPageTemplate is unset, a user-group page
            // falls through to the list-page test below instead of getting UnknownTemplate.
            if (item is ISelectUserGroupPageViewModel && this.UserGroupListPageTemplate != null) return this.UserGroupListPageTemplate;
            if (item is IListPageContentViewModel) return this.ListPageTemplate ?? this.UnknownTemplate;
            return this.UnknownTemplate;
        }
    }
}
