/*
 * Checks that TryFindConstructedGenericTypeForType walks from a derived type to the open base
 * List<> and reports its closed form, List<string>.
 */
using System.Collections.Generic;
using Prinonor.Common.Types;
using Xunit;

namespace TalroVia.Tests.Common
{
    public class ReflectionMagicTests
    {
        private class Names<T> : List<T>
        {
        }

        [Fact]
        public void AConstructedGenericTypeFindsItsGenericBase()
        {
            Assert.True(typeof(Names<string>).TryFindConstructedGenericTypeForType(typeof(List<>), out var constructedBase));
            Assert.Equal(typeof(List<string>), constructedBase);
        }
    }
}
