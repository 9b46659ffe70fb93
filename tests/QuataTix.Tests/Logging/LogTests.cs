/*
 * Tests Log.Source, the EventSource behind the logging facade, through an in-process
 * EventListener. One theory maps each writer method to its event level and event name and checks
 * that the JSON string arrives unchanged as the first payload. The other enables a level and
 * checks that facade calls below it produce no event.
 */
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using DravoNia.Logging;
using Xunit;

namespace QuataTix.Tests.Logging
{
    // Enabling a listener on Log.Source turns logging on process-wide, so these run alone.
    [CollectionDefinition(nameof(LogListenerCollection), DisableParallelization = true)]
    public class LogListenerCollection { }

    [Collection(nameof(LogListenerCollection))]
    public class LogTests
    {
        sealed class Capture : EventListener
        {
            public readonly List<EventWrittenEventArgs> Events = new List<EventWrittenEventArgs>();
            /// <summary>
            /// Events from any other source that reach this listener are ignored, so the assertions
            /// see only Log.Source.
            /// </summary>
            protected override void OnEventWritten(EventWrittenEventArgs e) { if (e.EventSource == Log.Source) Events.Add(e); }
        }

        // What FileLoggingService/DebuggerLoggingService read: the level and Payload[0] of each event.
        // (Log.Info itself serializes through Windows.Data.Json, which cannot run here.)
        [Theory]
        [InlineData("Debug", EventLevel.Verbose)]
        [InlineData("Info", EventLevel.Informational)]
        [InlineData("Warn", EventLevel.Warning)]
        [InlineData("Error", EventLevel.Error)]
        [InlineData("Critical", EventLevel.Critical)]
        public void SourceWritesEntryAtItsLevel(string method, EventLevel level)
        {
            using var listener = new Capture();
            listener.EnableEvents(Log.Source, EventLevel.Verbose);
            // The writer is looked up by name through reflection, so each InlineData string must
            // be the name of a public method on Log.Source.
            Log.Source.GetType().GetMethod(method).Invoke(Log.Source, new object[] { "{\"message\":\"m\"}" });
            var e = Assert.Single(listener.Events);
            Assert.Equal(level, e.Level);
            Assert.Equal(method, e.EventName);
            Assert.Equal("{\"message\":\"m\"}", e.Payload[0]);
        }

        // Calls below the enabled level neither format, serialize nor write.
        [Theory]
        [InlineData(EventLevel.Informational, 1)]
        [InlineData(EventLevel.Warning, 2)]
        [InlineData(EventLevel.Error, 3)]
        [InlineData(EventLevel.Critical, 4)]
        public void CallsBelowEnabledLevelAreSkipped(EventLevel enabled, int skippedCount)
        {
            using var listener = new Capture();
            listener.EnableEvents(Log.Source, enabled);
            Assert.True(Log.Source.IsEnabled(enabled, EventKeywords.All));
            var here = Log.Current();
            // The calls are ordered by level, so running the first skippedCount runs exactly those
            // below the enabled level; for example, Warning gives 2, which means Debug and Info.
            // "{9}" names an argument that is never supplied, so these calls pass only if they are
            // skipped before any formatting.
            var calls = new System.Action[]
            {
                () => { Log.Debug("d"); here.DebugFormat("{9}"); },
                () => { Log.Info("i"); here.InfoFormat("{9}"); },
                () => { Log.Warn("w"); here.WarnFormat("{9}"); },
                () => { Log.Error("e"); here.ErrorFormat("{9}"); },
            };
            for (var i = 0; i < skippedCount; i++) calls[i]();
            Assert.Empty(listener.Events);
        }
    }
}
