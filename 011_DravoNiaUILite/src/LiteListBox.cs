/*
 * List box that scrolls its selected item into view when CurrentWizardIndex equals WizardIndex.
 * Both indices share one change callback, and the Loaded handler reruns the check because changes
 * before load are ignored.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite
{
    public sealed class LiteListBox : ListBox
    {
        /// <summary>
        /// The default -1, like any negative index, disables the check.
        /// </summary>
        public static readonly DependencyProperty CurrentWizardIndexProperty = DependencyProperty.Register(
            "CurrentWizardIndex",
            typeof(int),
            typeof(LiteListBox),
            new PropertyMetadata(-1, OnWizardIndexPropertyChanged)
        );

        public static readonly DependencyProperty WizardIndexProperty = DependencyProperty.Register(
            "WizardIndex",
            typeof(int),
            typeof(LiteListBox),
            new PropertyMetadata(-1, OnWizardIndexPropertyChanged)
        );

        bool _isLoaded;

        static void OnWizardIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var listBox = d as LiteListBox;
            if (listBox == null)
            {
                return;
            }

            listBox.OnWizardIndexChanged();
        }

        /// <summary>
        /// Equal indices bring SelectedItem into view; with no selection nothing scrolls.
        /// </summary>
        void OnWizardIndexChanged()
        {
            if (false == _isLoaded || this.CurrentWizardIndex < 0 || this.WizardIndex < 0)
            {
                return;
            }

            if (this.CurrentWizardIndex == this.WizardIndex)
            {
                EnsureVisibleSelectedItem();
            }
        }
		
        public int CurrentWizardIndex
        {
            get { return (int)GetValue(CurrentWizardIndexProperty); }
            set { SetValue(CurrentWizardIndexProperty, value); }
        }

        public int WizardIndex
        {
            get { return (int)GetValue(WizardIndexProperty); }
            set { SetValue(WizardIndexProperty, value); }
        }

        public LiteListBox()
        {
            Loaded += LiteListBox_Loaded;
        }

        /// <summary>
        /// Applies indices that were set before the control loaded.
        /// </summary>
        void LiteListBox_Loaded(object sender, RoutedEventArgs e)
        {
            _isLoaded = true;
            this.OnWizardIndexChanged();
        }

        void EnsureVisibleSelectedItem()
        {
            if (this.SelectedItem != null)
            {
                this.ScrollIntoView(this.SelectedItem);
            }
        }
    }
}
