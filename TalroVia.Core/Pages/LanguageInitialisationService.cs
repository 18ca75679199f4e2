/*
 * Loads the language rows from the signed-in user's synchronized database and passes them to the
 * app store as its list of languages. InitLocalisation gets the user's connection and the
 * repository for language entities. The static helper then fetches the rows, removes duplicates
 * and converts them.
 */
using System.Linq;
using System.Threading.Tasks;
using TalroVia.Core.Pages.AppStore;
using TalroVia.Core.Shared.Sync.Models;
using Prinonor.EntityModel.Generics;
using Prinonor.EntityModel.Synchronization.Services.Database;
using Prinonor.EntityModel.Synchronization.Services.User;

namespace TalroVia.Core.Pages;

public class LanguageInitialisationService(IUserService userService, IAppStore appStore) : ILanguageInitialisationService
{
    private readonly IUserService _userService = userService;
    private readonly IAppStore _appStore = appStore;

    public async Task InitLocalisation()
    {
        DbConnection connection = await _userService.GetUserConnection();
        var langRepo = connection.SynchronizationEntityManager.RepositoryFor<LanguageEntity>();
        await SetLanguageInAppStore(langRepo, _appStore);
    }

    private static async Task<IAppStore> SetLanguageInAppStore(IEntityRepository<LanguageEntity> langRepo, IAppStore appStore)
    {
        var languages = await langRepo.Query.Fetch();

        // DistinctBy keeps the first row fetched for each language code, so if two rows share
        // "de", only the first row's name and Id reach the store.
        var distinctLanguages = languages.DistinctBy(x => x.LanguageCode).ToList();
        
        appStore.InitLanguages(distinctLanguages.Select(l => new Language(
            l.LanguageCode,
            string.IsNullOrWhiteSpace(l.Name) ? l.LanguageCode.ToUpperInvariant() : l.Name,
            l.Id
            )).ToList());

        return appStore;
    }
}
