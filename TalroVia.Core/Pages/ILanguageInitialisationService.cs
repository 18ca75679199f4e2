/*
 * Contract for an asynchronous step that sets up the app's localisation.
 */
namespace TalroVia.Core.Pages
{
    public interface ILanguageInitialisationService
    {
        Task InitLocalisation();
    }
}
