/*
 * Declares one synchronous call that presents the logs in a modal view.
 */
namespace Prinonor.EntityModel.Synchronization.Services.ExceptionLog
{
    public interface ILoggingViewService
    {
        void ShowLogsInModalView();
    }
}
