/*
 * Holds one display group: a header string and a list of item view models. Every static Create
 * overload and public constructor ends in the private two-argument constructor, which uses an
 * empty string when no header is given and a new empty list when no items are given.
 */
using System.Collections.Generic;

namespace QuataTix.Logic.ViewModels.Common
{
    public sealed class ListItemGroupViewModel : IListItemGroupViewModel
    {
        private readonly string _headerText;// ヘッダの文字列
        private readonly List<IListItemViewModel> _items; // ヘッダが持つItem一覧

        public static IListItemGroupViewModel Create(string headerText, List<IListItemViewModel> items)
        {
            return new ListItemGroupViewModel(headerText, items);
        }

        public static IListItemGroupViewModel Create(List<IListItemViewModel> items)
        {
            return new ListItemGroupViewModel(items);
        }

        public static IListItemGroupViewModel Create(string headerText)
        {
            return new ListItemGroupViewModel(headerText);
        }

        private ListItemGroupViewModel(string headerText, List<IListItemViewModel> items)
        {
            _headerText = headerText;
            // The caller's list is stored by reference, so AddItem and Items work on that same
            // list and changes made by either side show on both.
            _items = items;
        }

        public ListItemGroupViewModel(List<IListItemViewModel> courses)
            : this(string.Empty, courses)
        {
        }

        public ListItemGroupViewModel(string headerText)
            : this(headerText, new List<IListItemViewModel>())
        {
        }

        public ListItemGroupViewModel()
            : this(string.Empty)
        {
        }

        public string HeaderText
        {
            get { return _headerText; }
        }

        public IEnumerable<IListItemViewModel> Items
        {
            get { return _items; }
        }

        public void AddItem(IListItemViewModel course)
        {
            _items.Add(course);
        }
    }
}
