/*
 * Carries a document and a long publisher value to event subscribers; both are set once in the
 * constructor and only exposed through read-only properties.
 */
using System;
using QuataTix.Models.Documents;

namespace QuataTix.Services.Sessions
{
	public sealed class DistributeNotifiedEventArgs : EventArgs
	{
		private readonly Document _document;
		private readonly long _publisher;

		public DistributeNotifiedEventArgs(Document document, long publisher)
		{
			_document = document;
			_publisher = publisher;
		}

		public Document Document
		{
			get
			{
				return _document;
			}
		}

		public long Publisher
		{
			get
			{
				return _publisher;
			}
		}

	}
}
