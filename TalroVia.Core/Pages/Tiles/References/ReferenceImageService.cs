/*
 * Returns the image records attached to a reference. They are read from the current user's
 * synchronized database by ReferenceId and wrapped one by one as ReferenceImage objects.
 */
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Shared.Database.Models.Reference;
using TalroVia.Core.Shared.Sync.Models;
using Prinonor.EntityModel.Generics;
using Prinonor.EntityModel.Synchronization.Services.Database;
using Prinonor.EntityModel.Synchronization.Services.User;

namespace TalroVia.Core.Pages.Tiles.References
{
	public class ReferenceImageService : IReferenceImageService
	{
		private readonly IUserService _userService;

		public ReferenceImageService(IUserService userService)
		{
			_userService = userService;
		}

		public async Task<List<ReferenceImage>> GetReferenceImages(ReferenceContentViewModel reference)
		{
			DbConnection connection = await _userService.GetUserConnection();
			IEntityRepository<ReferenceImageEntity> referenceImageRepo = connection.SynchronizationEntityManager.RepositoryFor<ReferenceImageEntity>();

			// A null from the as cast, which happens when Fetch does not return a List, leads to
			// an empty list instead of an exception.
			List<ReferenceImageEntity>? images = await referenceImageRepo.Query.Where(x => x.ReferenceId == reference.Id).Fetch() as List<ReferenceImageEntity>;
			return images != null ? images.Select(x => new ReferenceImage(x)).ToList() : new List<ReferenceImage>();
		}
	}
}
