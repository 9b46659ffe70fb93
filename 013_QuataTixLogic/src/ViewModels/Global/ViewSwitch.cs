/*
 * Holds two state objects for a view: a ProcessState for showing progress and a BooleanViewModel
 * for visibility, both created once, never replaced, with visibility starting true.
 */
using DravoNia.Foundation;
using DravoNia.UI;

namespace QuataTix.Logic.ViewModels.Global
{
	public sealed class ViewSwitch : IViewSwitch
	{
		private readonly ProcessState _showProgressState;
		private readonly BooleanViewModel _isVisibleControl;

		public ViewSwitch()
		{
			_showProgressState = new ProcessState();
			_isVisibleControl = new BooleanViewModel
								{
									Value = true
								};
		}

		#region ViewExtension

		public ProcessState ShowProgressState
		{
			get { return _showProgressState; }
		}

		public BooleanViewModel IsVisibleControl
		{
			get { return _isVisibleControl; }
		}

		#endregion
	}
}
