/*
 * Fetches the EntityIdentity values, typed by key and version, for every entity of a
 * synchronizable type given at runtime. It reports stepped progress as it goes and honours
 * cancellation.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.ContentModel.Progress;

namespace Prinonor.EntityModel.Synchronization.Implementations.IdentityGuided {
  public interface IEntityIdentityFetcher<Key, Version>
    where Key : System.IComparable, System.IComparable<Key>, System.IEquatable<Key>
    where Version : System.IComparable, System.IComparable<Version>, System.IEquatable<Version> {
    Task<IList<EntityIdentity<Key, Version>>> FetchAllEntityIdentities(Type synchronizableType,
      IProgress<ISteppedProgressUpdate> progressReporter, CancellationToken cancellationToken);
  }
}
