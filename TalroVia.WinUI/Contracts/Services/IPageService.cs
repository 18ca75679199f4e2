/*
 * Maps a page key, such as a view model's full type name, to a page type.
 */
namespace TalroVia.WinUI.Contracts.Services;

public interface IPageService
{
    Type GetPageType(string key);
}
