/*
 * Writable form of ILoadStateInfo: state, content flag and error can be set.
 */
namespace Prinonor.ContentModel.Loading
{
    public interface IMutableLoadStateInfo : ILoadStateInfo
    {
        new LoadingStates State { get; set; }
        new bool HasContent { get; set; }
        void SetError(ErrorDescription error);
    }
}
