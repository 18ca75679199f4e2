/*
 * Read-only user name and password pair for logging in.
 */
using System;

namespace Prinonor.EntityModel.Synchronization.Models.Login
{
    public interface ILoginIdentification
    {
        String UserName { get; }
        String Password { get; }
    }
}
