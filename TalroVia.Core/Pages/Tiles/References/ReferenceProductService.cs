/*
 * Returns the product rows attached to a reference, queried by ReferenceId from the current user's
 * database and wrapped as ReferenceProduct objects. ReferenceTileService joins their names into
 * one display string.
 */
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Shared.Database.Models.Reference;
using TalroVia.Core.Shared.Sync.Models;
using Prinonor.EntityModel.Generics;
using Prinonor.EntityModel.Synchronization.Services.Database;
using Prinonor.EntityModel.Synchronization.Services.User;

namespace TalroVia.Core.Pages.Tiles.References
{
	public class ReferenceProductService : IReferenceProductService
	{
		private readonly IUserService _userService;

		public ReferenceProductService(IUserService userService)
		{
			_userService = userService;
		}

		public async Task<List<ReferenceProduct>> GetReferenceProducts(ReferenceContentViewModel reference)
		{
			DbConnection connection = await _userService.GetUserConnection();
			IEntityRepository<ReferenceProductEntity> referenceProductRepo = connection.SynchronizationEntityManager.RepositoryFor<ReferenceProductEntity>();

			// A fetched result that is not a List becomes null here and yields an empty list.
			List<ReferenceProductEntity>? products = await referenceProductRepo.Query.Where(x => x.ReferenceId == reference.Id).Fetch() as List<ReferenceProductEntity>;
			return products != null ? products.Select(x => new ReferenceProduct(x)).ToList() : new List<ReferenceProduct>();
		}
	}
}
