using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using CommunityToolkit.Mvvm.DependencyInjection;
using TalroVia.Core.Pages;
using TalroVia.Core.Shared.Contracts;
using TalroVia.Core.Shared.Others;
using TalroVia.WinUI.Contracts.Services;

namespace TalroVia.WinUI.Services;

/// <summary>
/// Navigates the root frame of the window (sync page, main page) and the content frame of the main page (pages,
/// detail pages, popups); the page type comes from the page service, and the view model of each page is told when it
/// is navigated to and from. It is the navigation service the tiles navigate with (MainViewModel hands it to them).
/// </summary>
public class WinUINavigationService : IWinUINavigationService
{
    /// <summary>
    /// Pages with these keys always go to the root frame, even while a content frame is set.
    /// </summary>
    private static readonly string[] RootPageKeys = { typeof(SyncViewModel).FullName!, typeof(MainViewModel).FullName! };

    private readonly IPageService _pageService;
    private Frame? _frame;
    private Frame? _contentFrame;
    private object? _lastParameterUsed;

    public WinUINavigationService(IPageService pageService)
    {
        _pageService = pageService;
    }

    public Frame? Frame
    {
        get
        {
            // The window content is taken as the root frame. If it is not a Frame, null is
            // returned, and the next read tries again.
            if (_frame == null)
            {
                _frame = App.MainWindow.Content as Frame;
                RegisterFrameEvents(_frame);
            }

            return _frame;
        }
        set
        {
            // Moving the handler keeps one Navigated subscription on the tracked frame only.
            UnregisterFrameEvents(_frame);
            _frame = value;
            RegisterFrameEvents(_frame);
        }
    }

    public void SetFrameContent(object content)
    {
        UnregisterFrameEvents(_contentFrame);
        _contentFrame = content as Frame;
        RegisterFrameEvents(_contentFrame);
    }

    public bool NavigateTo(string pageKey, object parameter, bool clearNavigation = false)
    {
        // Root keys use the root frame. Other keys use the content frame once the main page has
        // set it, else the root frame.
        var frame = _contentFrame != null && !RootPageKeys.Contains(pageKey) ? _contentFrame : Frame;
        var pageType = _pageService.GetPageType(pageKey);
        // Navigating again to the current page with the same parameter is skipped and returns
        // false. Two null parameters count as equal.
        if (frame == null || (frame.Content?.GetType() == pageType && Equals(parameter, _lastParameterUsed)))
        {
            return false;
        }

        // A NavigationContext passes through as is. Any other parameter is wrapped with the view
        // model resolved from the page key.
        var navigationContext = parameter as NavigationContext ?? NavigationContext.Create(ViewModelFor(pageKey), parameter);
        // Only the pages of the content frame are navigated from: the root frame goes from the sync page, whose view
        // model does not support that, on to the main page.
        var viewModelBefore = frame == _contentFrame ? (frame.Content as FrameworkElement)?.DataContext : null;
        if (frame != _contentFrame)
        {
            // The pages of the root frame take their view model from the frame; those of the content frame take the
            // main page's and then set their own.
            frame.DataContext = navigationContext.Context;
        }

        // The view model gets ready before its page binds to it.
        (navigationContext.Context as INavigationAware)?.OnNavigatedTo(navigationContext.Parameter);

        // The tag tells OnNavigated whether to clear the back stack after this navigation.
        frame.Tag = clearNavigation;
        var navigated = frame.Navigate(pageType, navigationContext);
        if (navigated)
        {
            // Only a successful navigation records the parameter and tells the previous view model
            // it was left.
            _lastParameterUsed = parameter;
            (viewModelBefore as INavigationAware)?.OnNavigatedFrom();
        }

        return navigated;
    }

    public void NavigateToMainPage()
    {
        // Without a content frame, the main page goes to the root frame. MainPage sets a new
        // content frame when it is navigated to.
        _contentFrame = null;
        NavigateTo(typeof(MainViewModel).FullName!, NavigationContext.Create(Ioc.Default.GetService<MainViewModel>()), clearNavigation: true);
    }

    public bool GoBack()
    {
        // Only the content frame goes back. Returns false when that frame is unset or has no
        // history.
        if (_contentFrame?.CanGoBack != true)
        {
            return false;
        }

        var viewModelBefore = (_contentFrame.Content as FrameworkElement)?.DataContext;
        _contentFrame.GoBack();
        (viewModelBefore as INavigationAware)?.OnNavigatedFrom();
        return true;
    }

    private static object? ViewModelFor(string pageKey)
    {
        // The key must be a full type name in the assembly of SyncViewModel. Otherwise there is no
        // view model.
        var viewModelType = typeof(SyncViewModel).Assembly.GetType(pageKey);
        return viewModelType == null ? null : Ioc.Default.GetService(viewModelType);
    }

    private void RegisterFrameEvents(Frame? frame)
    {
        if (frame != null)
        {
            frame.Navigated += OnNavigated;
        }
    }

    private void UnregisterFrameEvents(Frame? frame)
    {
        if (frame != null)
        {
            frame.Navigated -= OnNavigated;
        }
    }

    private static void OnNavigated(object sender, NavigationEventArgs e)
    {
        // Clearing after Navigated keeps the new page but drops all earlier ones, so Back cannot
        // return to them.
        if (sender is Frame { Tag: true } frame)
        {
            frame.BackStack.Clear();
        }
    }
}
