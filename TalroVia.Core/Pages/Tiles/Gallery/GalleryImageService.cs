/*
 * Loads the images of a gallery tile. It opens the current user's database connection, fetches the
 * gallery rows whose TileId equals the gallery's Id, and wraps each row in a GalleryImage.
 */
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Shared.Database.Models.Gallery;
using TalroVia.Core.Shared.Sync.Models;
using Prinonor.EntityModel.Generics;
using Prinonor.EntityModel.Synchronization.Services.Database;
using Prinonor.EntityModel.Synchronization.Services.User;

namespace TalroVia.Core.Pages.Tiles.Gallery
{
	public class GalleryImageService : IGalleryImageService
	{
		private readonly IUserService _userService;

		public GalleryImageService(IUserService userService)
		{
			_userService = userService;
		}

		public async Task<List<GalleryImage>> GetGalleryImages(GalleryContentViewModel gallery)
		{
			DbConnection connection = await _userService.GetUserConnection();
			IEntityRepository<GalleryEntity> galleryRepo = connection.SynchronizationEntityManager.RepositoryFor<GalleryEntity>();

			// The result is cast with as, so a Fetch result that is not a List becomes null, and
			// the next line then returns an empty list instead of throwing.
			List<GalleryEntity>? galleryEntities = await galleryRepo.Query.Where(x => x.TileId == gallery.Id).Fetch() as List<GalleryEntity>;
			return galleryEntities != null ? galleryEntities.Select(x => new GalleryImage(x)).ToList() : new List<GalleryImage>();
		}
	}
}
