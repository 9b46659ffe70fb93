/*
 * Maps a timeline entry to the view model for its entry type. It casts EntryValue to the matching
 * value class and forwards the shared services. Assignment entries get only the clock and resource
 * loader, since their view model takes no session, command factory or preview callback.
 */
using QuataTix.Models.Remote;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;
using Prism.Windows.AppModel;
using System;
using System.Threading.Tasks;
using DravoNia.UI;

namespace QuataTix.ViewModels.DataExchange {
	public static class Timeline2EntryViewModelFactory {
		public static ITimeline2EntryViewModel TryCreate(Timeline2Entry entry, bool isNewItem, ServerClock serverClock, INoteSession noteSession, IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ICardClipViewModelFactory clipViewModelFactory, Func<DocumentPreviewDialogArgs, Task> documentPreviewFunc) {
			switch(entry.EntryType) {
				case Timeline2EntryType.Share: {
					// EntryValue must be of the class that matches EntryType; a mismatch makes
					// each of these casts throw InvalidCastException.
					var value = (ShareTimeline2EntryValue)entry.EntryValue;
					return new ShareTimeline2EntryViewModel(entry.Id, entry.Timestamp, entry.ActivityType, value, isNewItem, serverClock, noteSession, resourceLoader, safeCommandFactory, clipViewModelFactory, documentPreviewFunc);
				}
				case Timeline2EntryType.Assignment: {
					var value = (AssignmentTimeline2EntryValue)entry.EntryValue;
					return new AssignmentTimeline2EntryViewModel(entry.Id, entry.Timestamp, entry.ActivityType, value, isNewItem, serverClock, resourceLoader);
				}
				case Timeline2EntryType.Submission: {
					var value = (SubmissionTimeline2EntryValue)entry.EntryValue;
					return new SubmissionTimeline2EntryViewModel(entry.Id, entry.Timestamp, entry.ActivityType, value, isNewItem, serverClock, noteSession, resourceLoader, safeCommandFactory, clipViewModelFactory, documentPreviewFunc);
				}
				case Timeline2EntryType.Reply: {
					var value = (ReplyTimeline2EntryValue)entry.EntryValue;
					return new ReplyTimeline2EntryViewModel(entry.Id, entry.Timestamp, entry.ActivityType, value, isNewItem, serverClock, noteSession, resourceLoader, safeCommandFactory, clipViewModelFactory, documentPreviewFunc);
				}
			}
			// Any entry type not listed above returns null, so callers must handle a null result;
			// SeparatorTimeline2EntryViewModel is not created here.
			return null;
		}
	}
}
