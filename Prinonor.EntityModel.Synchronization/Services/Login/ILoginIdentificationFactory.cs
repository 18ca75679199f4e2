/*
 * Builds an ILoginIdentification from a user name, a password and a dictionary of extra named
 * values.
 */
using Prinonor.EntityModel.Synchronization.Models.Login;
using System.Collections.Generic;

namespace Prinonor.EntityModel.Synchronization.Services.Login
{
    public interface ILoginIdentificationFactory
    {
        ILoginIdentification Create(string userName, string password, Dictionary<string, object> additionalValues);
    }
}
