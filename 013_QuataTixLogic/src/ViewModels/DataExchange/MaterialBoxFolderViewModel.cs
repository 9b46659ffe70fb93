/*
 * Represents one folder in the material box list. A click starts rename while selecting mode is
 * on, and otherwise navigates into the folder through the supplied action. Selectability follows
 * the folder's edit rule for the role given at construction.
 */
using System;
using System.Resources;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Logic.Models.Materials;
using QuataTix.Logic.Models.Remote;
using DravoNia.UI;
using DravoNia.UI.Lite;
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.DataExchange
{
	public sealed class MaterialBoxFolderViewModel : BindableBase, IMaterialBoxItemViewModel, ISelectableViewModel, IClickableViewModel
	{
		readonly MaterialBoxFolder _folder;
		readonly BooleanViewModel _isCheckMarkVisible;
		readonly BooleanViewModel _isSelecting;
		readonly Action<MaterialBoxFolder> _navigateToAction;
		readonly Func<IMaterialBoxItemViewModel, Task> _renameFunc;
		readonly Role _role;
		bool _isSelected;

		public MaterialBoxFolderViewModel(
			ISafeCommandFactory safeCommandFactory,
			MaterialBoxFolder folder,
			Role role,
			Action<MaterialBoxFolder> navigateToAction,
			Func<IMaterialBoxItemViewModel, Task> renameFunc,
			BooleanViewModel isSelecting,
			BooleanViewModel isCheckMarkVisible)
		{
			_folder = folder;
			_role = role;
			_navigateToAction = navigateToAction;
			_renameFunc = renameFunc;

			_isSelecting = isSelecting;
			_isCheckMarkVisible = isCheckMarkVisible;

			// Unlike the document item, this handler takes no command parameter.
			ClickCommand = safeCommandFactory.FromAsyncHandler(new ProcessState(), OnClickAsync);
		}

		public MaterialBoxFolderVisibility FolderVisibility { get { return _folder.Visibility; } }

		public bool IsSubFolder { get { return _folder.IsSubFolder; } }

		public long DocumentGroupId { get { return _folder.DocumentGroupId; } }

		/// <summary>
		/// This is recomputed from the folder and role on every read, and no change notification is
		/// raised for it.
		/// </summary>
		public bool CanSelecting { get { return _folder.CanEdit(_role); } }

		public bool IsSelected { get { return _isSelected; } set { SetProperty(ref _isSelected, value); } }

		public ICommand ClickCommand { get; }

		public bool IsFolder { get { return true; } }

		public string MaterialName
		{
			get { return _folder.Name; }
			set
			{
				// The name is written directly to the folder model, then bindings are notified.
				_folder.Name = value;
				OnPropertyChanged("MaterialName");
			}
		}

		public void Validate()
		{
			// 不要
		}

		public IBooleanViewModel IsSelecting { get { return _isSelecting; } }

		public IBooleanViewModel IsCheckMarkVisible { get { return _isCheckMarkVisible; } }

		private async Task OnClickAsync()
		{
			// In selecting mode a click renames and returns without navigating.
			if (_isSelecting.Value)
			{
				await _renameFunc.Invoke(this);
				return;
			}

			_navigateToAction.Invoke(_folder);
		}
	}
}
