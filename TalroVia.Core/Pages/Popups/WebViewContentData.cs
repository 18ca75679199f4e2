/*
 * Plain data holder pairing a web address with its MIME type.
 */
namespace TalroVia.Core.Pages.Popups;

public class WebViewContentData
{
    public string Url { get; set; }
    public string MimeType { get; set; }
}
