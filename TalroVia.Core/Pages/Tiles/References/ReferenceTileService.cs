/*
 * Loads a reference for a tile and fills its detail content on demand. GetReferenceFromTile reads
 * the single reference row for the tile. FillReferenceContent then runs once per view model,
 * filling in features, image paths resolved from blob Ids, and the product names through the other
 * reference services.
 */
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Shared.Contracts;
using TalroVia.Core.Shared.Database.Models;
using TalroVia.Core.Shared.Database.Models.Reference;
using TalroVia.Core.Shared.Sync.Models;
using Prinonor.EntityModel.Generics;
using Prinonor.EntityModel.Synchronization.Services.Database;
using Prinonor.EntityModel.Synchronization.Services.User;
using System.Collections.ObjectModel;

namespace TalroVia.Core.Pages.Tiles.References
{
	public class ReferenceTileService : IReferencesTileService
	{
		private readonly IUserService _userService;
		private readonly IReferenceFeatureService _referenceFeatureService;
		private readonly IReferenceImageService _referenceImageService;
		private readonly IReferenceProductService _referenceProductService;
		private readonly ISollalorBlobService _sollalorBlobService;

		public ReferenceTileService(IUserService userService, IReferenceFeatureService referenceFeatureService, IReferenceImageService referenceImageService, IReferenceProductService referenceProductService, ISollalorBlobService sollalorBlobService)
		{
			_userService = userService;
			_referenceFeatureService = referenceFeatureService;
			_referenceImageService = referenceImageService;
			_referenceProductService = referenceProductService;
			_sollalorBlobService = sollalorBlobService;
		}

		public async Task<Reference> GetReferenceFromTile(Tile tile)
		{
			return new Reference(await GetReferenceFromDatabase(tile));
		}

		public async Task FillReferenceContent(ReferenceContentViewModel reference)
		{
			// The flag is set before the first await, so a second call made during loading returns
			// at once. If a later step throws, the flag stays true and the content is not loaded
			// again.
			if (reference != null && !reference.IsContentLoaded)
			{
				reference.IsContentLoaded = true;
				await _referenceFeatureService.FillFeaturesForReference(reference);
				reference.Images = await GetReferenceImageBlobs(reference);
				List<ReferenceProduct> systems = await _referenceProductService.GetReferenceProducts(reference);
				// Product names are joined with a comma and a space, as in "A, B", and with no
				// products Systems becomes an empty string.
				reference.Systems = string.Join(", ", systems.Select(x => x.Name));
			}
		}

		private async Task<ObservableCollection<string>> GetReferenceImageBlobs(ReferenceContentViewModel reference)
		{
			ObservableCollection<string> images = new ObservableCollection<string>();
			// Image paths are resolved one after another and kept in the order the image service
			// returns them.
			foreach (ReferenceImage image in await _referenceImageService.GetReferenceImages(reference))
				images.Add(await _sollalorBlobService.GetImagePathFromBlobId(image.BlobId));
			return images;
		}
		private async Task<ReferenceEntity?> GetReferenceFromDatabase(Tile tile)
		{
			DbConnection connection = await _userService.GetUserConnection();

			IEntityRepository<ReferenceEntity> referenceTileRepo = connection.SynchronizationEntityManager.RepositoryFor<ReferenceEntity>();
			return await referenceTileRepo.FetchOne((x) => x.TileId == tile.Id);
		}
	}
}
