using CommunityToolkit.WinUI.UI;

using TalroVia.Core.Pages;
using TalroVia.Core.Pages.Popups;
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Shared.Others;
using TalroVia.Core.Shared.Services;
using TalroVia.WinUI.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace TalroVia.WinUI.Views;

public sealed partial class PopupPage : Page
{
    // receives the current parameter from the currently active popup tree, can only be one at a time
    private object? _parameter;

    /// <summary>
    /// Subtracted from the page size, so a 1000 px high page caps image content at 920 px.
    /// </summary>
    private const double DEFAULT_POPUP_MARGIN = 80;           // popup margin by default [px] (if not otherwise specified in popup content)
    /// <summary>
    /// With the same 1000 px page, reference and gallery content is capped at 880 px height.
    /// </summary>
    private const double REFERENCE_POPUP_MARGIN = 120;           // popup margin used for  reference contents [px]

    public PopupPage()
    {
        this.InitializeComponent();
		
    }

    /// <summary>
    /// Runs on every size change and branches on the type stored in OnNavigatedTo; before that
    /// navigation nothing is done.
    /// </summary>
    private void ContentControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Set maximum size of popup inhibits controls to size themselves larger than the popup.
       
        // This seams to be the main issue with "Clip Space inverted" sometimes in 
        // the graphic run time occurring.
        // This issue only occurs with WebView control (Images and such are not a problem).
        // Reduces errors/warnings shown for WebView content while resizing/moving window.
        if (sender is ContentControl controlContent )   
        {
            //Calculate of max paramter
            if(_parameter is WebViewContent webViewContent)
            {
                // The video check runs again on every resize, before the size is applied.
                CreateTempVideoIfMimeTypeIsVideo(webViewContent);
                webViewContent.Height = controlContent.ActualHeight;
                webViewContent.Width = controlContent.ActualWidth;
            }
            else if(_parameter is ImageContent imageContent)
            {
                imageContent.MaxHeight = this.ActualHeight - DEFAULT_POPUP_MARGIN;
                imageContent.MaxWidth  = this.ActualWidth  - DEFAULT_POPUP_MARGIN;
            }
            else if (_parameter is ReferenceContentViewModel || _parameter is GalleryContentViewModel)
            {
               // Only the height of the control itself is capped here; the width stays unbounded.
               controlContent.MaxHeight = this.ActualHeight - REFERENCE_POPUP_MARGIN;
            }
        }
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        // Receives the viewmodel and its parameter from the child page via the Popup Frame & Container
        if(e.Parameter is NavigationContext navigationContext)
        {
            // Set DataContext directly in xaml not possible, contentControl would not get the context...
            this.DataContext =  navigationContext.Context;
            // A parameter that is not a NavigationContext leaves the previous DataContext and
            // _parameter in place.
            _parameter = navigationContext.Parameter;
        }
    }

    /// <summary>
    /// Closes WebView manually when Clicked, because close would only work on every second click
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        // Only WebView content is closed here; other popup contents ignore the click.
        if(this.DataContext is PopupViewModel popupViewModel && popupViewModel.PopupContent is WebViewContent popupContent)
        {
            // This works, because the in-container (the WebView) has focus, although the button is pressed multiple times  
            var webView2 = this.FindDescendant<WebView2>();
            // The first WebView2 in the visual tree is closed, and the call is skipped when none
            // is loaded yet.
            webView2?.Close();
        }
    }

    /// <summary>
    /// Docu:
    /// https://learn.microsoft.com/en-us/microsoft-edge/webview2/how-to/resrequest
    /// https://learn.microsoft.com/en-us/microsoft-edge/webview2/reference/winrt/microsoft_web_webview2_core/corewebview2#remarks-475
    /// </summary>
    /// <param name="webViewContent">Mime Type (ResourceContext)</param>
    private void CreateTempVideoIfMimeTypeIsVideo(WebViewContent webViewContent)
    {
        // Any MIME type containing "video", such as video/mp4, takes this path, and the check is
        // case-sensitive.
        if(webViewContent.WebViewData is not null && webViewContent.WebViewData.MimeType.Contains("video"))
        {
            FileService fileService = new FileService();

            webViewContent.WebViewData.Url = fileService.CopyBlobToTempFolderAndGetPath(webViewContent.Url,webViewContent.WebViewData.MimeType);
            WebView2 webView2 = this.FindDescendant<WebView2>();
            
            if (webView2 != null)
            {
                // Source is only set when a WebView2 is already present; otherwise only the data
                // Url changes.
                webView2.Source = new Uri(webViewContent.WebViewData.Url);
            }
        }
    }
}
