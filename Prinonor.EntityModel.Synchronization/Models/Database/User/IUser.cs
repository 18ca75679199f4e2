/*
 * A synchronized user record, versioned by long and identified by Guid, with name, email and
 * roles. The file also declares the numeric user role types.
 */
using System;
using System.Collections.Generic;
using Prinonor.ContentModel;
using Prinonor.Common.ObjectModel;

namespace Prinonor.EntityModel.Synchronization.Models.Database.User {
	public interface IUser : ISyncEntity, ISynchronizable<Guid, long>, IVersioned<long>, IIdentifiable<Guid> {
		string Name { get; set; }

		string Email { get; set; }

		List<UserRole> Roles {get; set;}
	}

  public enum UserRoleTypes {
    SuperAdmin = 0,  
    AppUser = 1,
    BackendAdmin = 2
  }
}
