// Stands in for Prism for Windows (Prism.Windows.AppModel.ISessionStateService, SessionStateService), which is not served.
using System.Collections.Generic;

namespace Prism.Windows.AppModel
{
    public interface ISessionStateService
    {
        /// <summary>State kept for the session, such as each page's view-model state.</summary>
        Dictionary<string, object> SessionState { get; }
    }

    public class SessionStateService : ISessionStateService
    {
        public Dictionary<string, object> SessionState { get; } = new Dictionary<string, object>();
    }
}
