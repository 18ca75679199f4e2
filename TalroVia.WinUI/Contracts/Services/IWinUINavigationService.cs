using Microsoft.UI.Xaml.Controls;
using TalroVia.Core.Shared.Contracts;

namespace TalroVia.WinUI.Contracts.Services;

/// <summary>
/// The navigation service of the window: its root frame, and the content frame of the main page.
/// </summary>
public interface IWinUINavigationService : INavigationService
{
    /// <summary>
    /// The root frame. The implementation reads it from the window content on first use.
    /// </summary>
    Frame? Frame { get; set; }
}
