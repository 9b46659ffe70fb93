/*
 * Presents a map browser dialog that has only its dialog event and dialog state. Commands, layout,
 * card id and the flags keep their defaults. The edit dialog placeholder creates one of these for
 * its map browser slot.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards.Contents;
using QuataTix.ViewModels.Edit;
using System;
using System.Windows.Input;


namespace QuataTix.DesignViewModels.Controls
{
	public sealed class MapCardBrowserDialogDesignViewModel : IMapCardBrowserDialogViewModel
	{
        public MapCardBrowserDialogDesignViewModel()
        {
            // DialogEvent and DialogState are get-only, so this constructor is the only place to
            // set them.
            this.DialogEvent = new DialogEvent();
            this.DialogState = new ProcessState();
        }


        /// <summary>
        /// The submit and copy async commands are null, so no map view parameter is ever processed.
        /// </summary>
        public IAsyncCommand<MapViewCommandParameter> SubmitCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        /// <summary>
        /// Holds MapLayout's default because nothing sets it.
        /// </summary>
        public MapLayout InitialLayout { get; private set; }



        #region IMapCardBrowserDialogViewModel Members

        public Guid CardId { get; private set; }

        /// <summary>
        /// IsActive and IsEnabled both stay false.
        /// </summary>
        public bool IsActive { get; private set; }

        public IAsyncCommand<MapViewCommandParameter> CopyCommand { get; private set; }

        #endregion

        #region IDialogSource Members

        public IDialogEvent DialogEvent { get; }

        public ProcessState DialogState { get; }

        public bool IsEnabled { get; private set; }

        #endregion
    }
}
