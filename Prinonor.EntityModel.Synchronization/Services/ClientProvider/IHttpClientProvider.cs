namespace Prinonor.EntityModel.Synchronization.Services.ClientProvider
{
    /// <summary>
    /// The app's provider of the http clients to the content backend.
    /// </summary>
    public interface IHttpClientProvider : IHttpClientProviderService
    {
    }
}
