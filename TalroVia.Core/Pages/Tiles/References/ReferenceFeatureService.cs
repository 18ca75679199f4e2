/*
 * Loads the feature rows of a reference from the current user's database and wraps each one in a
 * ReferenceFeature. It then replaces the view model's Features with a new collection holding them.
 * Nothing is returned, so callers read the result from the reference itself.
 */
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Shared.Database.Models.Reference;
using TalroVia.Core.Shared.Sync.Models;
using Prinonor.EntityModel.Generics;
using Prinonor.EntityModel.Synchronization.Services.Database;
using Prinonor.EntityModel.Synchronization.Services.User;
using System.Collections.ObjectModel;

namespace TalroVia.Core.Pages.Tiles.References
{
	public class ReferenceFeatureService : IReferenceFeatureService
	{
		private readonly IUserService _userService;

		public ReferenceFeatureService(IUserService userService)
		{
			_userService = userService;
		}

		public async Task FillFeaturesForReference(ReferenceContentViewModel reference)
		{
			DbConnection connection = await _userService.GetUserConnection();
			IEntityRepository<ReferenceFeatureEntity> referenceFeatureRepo = connection.SynchronizationEntityManager.RepositoryFor<ReferenceFeatureEntity>();

			// Rows are matched on ReferenceId against the view model's Id. If Fetch does not
			// return a List, the as cast yields null and the reference gets an empty Features
			// collection.
			List<ReferenceFeatureEntity>? features = await referenceFeatureRepo.Query.Where(x => x.ReferenceId == reference.Id).Fetch() as List<ReferenceFeatureEntity>;
			List<ReferenceFeature> featureList = features != null ? features.Select(x => new ReferenceFeature(x)).ToList() : new List<ReferenceFeature>();
			FillReferenceContentFeatures(reference, featureList);
		}
		private static void FillReferenceContentFeatures(ReferenceContentViewModel referenceContent, List<ReferenceFeature> features)
		{
			referenceContent.Features = new ObservableCollection<ReferenceFeature>(features);
		}
	}
}
