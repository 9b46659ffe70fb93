/*
 * Routes item clicks from three lists to matching async view-model commands, and slides an input
 * box and a login button into view as the wizard's under-content ratio grows. Each click handler
 * returns without action if the DataContext is not the expected view model or the clicked item is
 * not the expected type. Positions are recomputed after every arrange pass and whenever the wizard
 * raises its ratio-changed event.
 */
using DravoNia.UI.Lite;
using QuataTix.ViewModels;
using Prism.Windows.Mvvm;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace QuataTix.Views
{
    public sealed partial class ImpersonatePage : SessionStateAwarePage
    {
        public ImpersonatePage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Read afresh on each access. It is null when DataContext is unset or of another type, and
        /// the handlers treat that as nothing to do.
        /// </summary>
        private IImpersonatePageViewModel ViewModel => DataContext as IImpersonatePageViewModel;


        [SuppressMessage("Microsoft.Reliability", "CA2008:SpawnNewTasksOnPersistentThread", Justification = "SPA")]
        private async void OnGradeClick(object sender, ItemClickEventArgs e)
        {
            // Captured once so that the null check and the command call use the same instance.
            var viewModel = ViewModel;
            if (viewModel == null)
            {
                return;
            }

            // クリックした学年を取得する
            var student = e.ClickedItem as QuataTix.Models.Remote.RemoteGrade;
            // The command receives the grade's Value rather than the item itself, unlike the group
            // and student handlers.
            if (student == null)
            {
                return;
            }

            // 生徒の選択
            await viewModel.SelectStudentGradeCommand.ExecuteAsync(student.Value);
        }


        [SuppressMessage("Microsoft.Reliability", "CA2008:SpawnNewTasksOnPersistentThread", Justification = "SPA")]
        private async void OnGroupClick(object sender, ItemClickEventArgs e)
        {
            var viewModel = ViewModel;
            if (viewModel == null)
            {
                return;
            }

            // クリックしたグループを取得する
            var student = e.ClickedItem as QuataTix.Models.Remote.RemoteUserGroup;
            if (student == null)
            {
                return;
            }

            // 生徒の選択
            await viewModel.SelectStudentGroupCommand.ExecuteAsync(student);
        }


        [SuppressMessage("Microsoft.Reliability", "CA2008:SpawnNewTasksOnPersistentThread", Justification = "SPA")]
        private async void OnStudentClick(object sender, ItemClickEventArgs e)
        {
            var viewModel = ViewModel;
            if (viewModel == null)
            {
                return;
            }

            // クリックした生徒を取得する
            var student = e.ClickedItem as QuataTix.Models.Cards.Metadata.UserTag;
            if (student == null)
            {
                return;
            }

            // 生徒の選択
            await viewModel.SelectStudentCommand.ExecuteAsync(student);
        }

        protected override Windows.Foundation.Size ArrangeOverride(Windows.Foundation.Size finalSize)
        {
            // Offsets are recomputed after each layout pass so they follow changes in page or box
            // size.
            var result = base.ArrangeOverride(finalSize);
            UpdateLoginControlPosition();
            return result;
        }

        private void FlipWizardView_OnUnderContentDisplayRaitoChanged(object sender, EventArgs e)
        {
            UpdateLoginControlPosition();
        }

        private void UpdateLoginControlPosition()
        {
            const double epsilon = 1e-10;

            // ActualWidth is a divisor below. If any of these sizes is zero, NaN or infinite, the
            // offsets are reset and the button is hidden and made untappable.
            if (DravoNia.Foundation.Math2D.IsNaNOrInfinityOrZero(ActualWidth, epsilon) ||
                DravoNia.Foundation.Math2D.IsNaNOrInfinityOrZero(InputBoxSize.EnsureWidth, epsilon) ||

                DravoNia.Foundation.Math2D.IsNaNOrInfinityOrZero(ActualHeight, epsilon) ||
                DravoNia.Foundation.Math2D.IsNaNOrInfinityOrZero(InputBoxSize.EnsureHeight, epsilon))
            {
                this.InputBoxTransform.Y = 0;
                this.LoginButtonTransform.Y = 0;
                this.LoginButton.Opacity = 0;
                this.LoginButton.IsHitTestVisible = false;
                return;
            }

            var translate = this.InputBoxSize.TransformToVisual(this).TransformPoint(new Windows.Foundation.Point(0, 0));

            // This is the vertical shift that would put the box's bottom at the page's middle. For
            // example, height 800, box height 100 and box top 500 give 400 - 100 - 500 = -200,
            // which moves it up 200.
            var h = (this.ActualHeight * 0.5) - this.InputBoxSize.EnsureHeight - translate.Y;
            // This is the width fraction reached by the right edge of a centred box. For example,
            // width 1000 and box 400 give (300 + 400) / 1000 = 0.7. The cap of 0.9 keeps the
            // divisor below at least 0.1.
            var t = Math.Min(0.9,
                    Math.Max(0, ((this.ActualWidth - this.InputBoxSize.EnsureWidth) * 0.5
                             + this.InputBoxSize.EnsureWidth) / this.ActualWidth));
            // The ratio beyond t is rescaled to the range 0 to 1. With t = 0.7 and a ratio of
            // 0.85, r = 0.15 / 0.3 = 0.5, so both controls shift by -100 and the button is half
            // opaque.
            var r = Math.Max(0, this.Wizard.UnderContentDisplayRaito - t) / (1.0 - t);
            this.InputBoxTransform.Y = r * h;
            this.LoginButtonTransform.Y = r * h;
            this.LoginButton.Opacity = r;
            // Hidden, the button would take the taps of the list rows beneath it.
            this.LoginButton.IsHitTestVisible = r > 0;
        }
    }
}
