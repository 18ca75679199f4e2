/*
 * A tile that opens a popup showing its Content. Invoking it records the tile as the static
 * SelectedTile. A null content, or web-view content without a URL, opens the no-data popup.
 * Otherwise any empty headline on reference or gallery content is filled from the tile's own
 * headline. That content is then loaded through the matching service when one was supplied, and
 * the general popup is opened with it.
 */
using TalroVia.Core.Pages.Popups;
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Pages.Tiles.Gallery;
using TalroVia.Core.Pages.Tiles.References;
using System.Threading.Tasks;

namespace TalroVia.Core.Pages.Tiles
{
    public class PopupTileViewModel<PContent> : TileViewModelBase
        where PContent : IPopupContent
    {
        public PContent Content { get; set; }
        /// <summary>
        /// NavigationTileViewModel reads this value to detect benefit and comparison tiles already
        /// in a collection.
        /// </summary>
        public PopupTileType PopupTileType { get; set; } = PopupTileType.Default;
        private readonly IReferencesTileService _referencesTileService;
        private readonly IGalleryTileService _galleryTileService;

        /// <summary>
        /// Both services are optional. When one is null, reference or gallery content is shown
        /// without being filled.
        /// </summary>
        public PopupTileViewModel(PContent content, 
            IReferencesTileService referencesTileService = null,
            IGalleryTileService galleryTileService = null)
        {
            Content = content;
            _referencesTileService = referencesTileService;
            _galleryTileService = galleryTileService;
        }

        public override void InvokeAction()
        {
            SelectedTile = this;
            NavigateFromTileToPopup(Content);
        }

        private async Task NavigateFromTileToPopup(PContent content)
        {
            // The && binds tighter than ||, so a null content or a web view with a null Url gives
            // the no-data popup.
            if (content is null || content is WebViewContent webView && WebViewHasNoData(webView))
            {
                NavigateTo<NoDataPopupViewModel>(parameter: Content);
                return;
            }

            // The headline is filled before the service runs, so the service already sees the
            // tile's headline when the content had none.
            if (Content is ReferenceContentViewModel referenceContent && string.IsNullOrWhiteSpace(referenceContent.Headline))
            {
                referenceContent.Headline = Headline;
            }

            if (Content is GalleryContentViewModel gallery && string.IsNullOrWhiteSpace(gallery.Headline))
            {
                gallery.Headline = Headline;
            }

            if (content is ReferenceContentViewModel referencesContent && _referencesTileService != null)
            {
                await _referencesTileService.FillReferenceContent(referencesContent);
            }

            if (content is GalleryContentViewModel galleryContent && _galleryTileService != null)
            {
                await _galleryTileService.FillGalleryContent(galleryContent);
            }

            // The Content object is passed as the parameter, including any changes made above.
            NavigateTo<PopupViewModel>(parameter: Content);
        }

        private bool WebViewHasNoData(WebViewContent webView)
            => webView.Url is null;
    }
}
