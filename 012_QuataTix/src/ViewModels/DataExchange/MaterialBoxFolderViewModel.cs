/*
 * Wraps a MaterialBoxFolder for list binding. At construction it works out whether the given role
 * may edit the folder and which list interactions that allows. Select is always allowed, and
 * Rename and Move are added only for editors. IsEnabled also refuses a rename interaction for
 * non-editors before it consults those caps. Name edits write straight through to the folder.
 */
using DravoNia.Compat;
using QuataTix.Models.Materials;
using QuataTix.Models.Remote;
using QuataTix.UI;
using DravoNia.UI.Lite;
using Prism.Mvvm;

namespace QuataTix.ViewModels.DataExchange
{
	public sealed class MaterialBoxFolderViewModel :
		BindableBase,
		IMaterialBoxItemViewModel
	{
		private readonly bool _canEdit;
		private readonly CompatListViewItemCaps _caps;

		private bool _isSelected;

		public MaterialBoxFolderViewModel(
			MaterialBoxFolder folder,
			Role role)
		{
			this.Folder = folder;

			// The role is checked only here, so a later change in the role's rights is not
			// reflected.
			this._canEdit = folder.CanEdit(role);

			var caps = CompatListViewItemCaps.Select;
			if (this._canEdit)
			{
				caps = caps.AddCaps(CompatListViewItemCaps.Rename);
				caps = caps.AddCaps(CompatListViewItemCaps.Move);
			}
			this._caps = caps;
		}


		public MaterialBoxFolderVisibility FolderVisibility
		{
			get { return this.Folder.Visibility; }
		}
		public bool IsSubFolder
		{
			get { return this.Folder.IsSubFolder; }
		}
		public long DocumentGroupId
		{
			get { return this.Folder.DocumentGroupId; }
		}

		#region Common

		/// <summary>
		/// Renaming requires Interact mode and a UserState that is exactly the string "Rename". Any
		/// other user state falls through to the caps check.
		/// </summary>
		private bool IsRenaming(CompatListViewMode mode)
		{
			return mode.SelectionMode == CompatListViewSelectionMode.Interact &&
				mode.UserState is string &&
				(string)mode.UserState == "Rename";
		}

		public bool IsEnabled(CompatListViewMode mode)
		{
			// For example, a non-editor in Interact mode with UserState "Rename" gets false
			// whatever the caps allow.
			if (this.IsRenaming(mode) && !this._canEdit)
				return false;

			return this._caps.IsEnabled(mode.SelectionMode);
		}

		public bool IsSelected
		{
			get { return this._isSelected; }
			set { this.SetProperty(ref this._isSelected, value); }
		}

		#endregion

		#region Folders

		public bool IsFolder
		{
			get { return true; }
		}

		public string MaterialName
		{
			get { return this.Folder.Name; }
			set
			{
				this.Folder.Name = value;
				OnPropertyChanged("MaterialName");
			}
		}

		public MaterialBoxFolder Folder { get; }

		#endregion

		/// <summary>
		/// Folders have nothing to validate.
		/// </summary>
		public void Validate()
		{
		}

		#region IMaterialBoxItemViewModel members

		public bool HasNext
		{
			get { return true; }
		}

		#endregion
	}
}
