/*
 * Creates a LoginIdentification from just the user name and password, as the
 * ILoginIdentificationFactory implementation.
 */
using System.Collections.Generic;
using Prinonor.EntityModel.Synchronization.Models.Login;

namespace Prinonor.EntityModel.Synchronization.Services.Login
{
    public class LoginIdentificationFactory : ILoginIdentificationFactory
    {
        public ILoginIdentification Create(string userName, string password, Dictionary<string, object> additionalValues)
        {
            return new LoginIdentification(userName, password);
        }
    }
}
