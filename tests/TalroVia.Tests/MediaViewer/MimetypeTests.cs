using Prinonor.MediaViewer.Core.Utils;
using Xunit;

namespace TalroVia.Tests.MediaViewer
{
    public class MimetypeTests
    {
        [Fact]
        public void AMalformedTypeIsNotParsedAndAWildcardMatchesFromEitherSide()
        {
            // "pdf" has no slash, so parsing fails and the out value is null.
            Assert.False(Mimetype.TryParse("pdf", out var malformed));
            Assert.Null(malformed);

            var svg = Mimetype.Parse("image/svg+xml");
            var anyImage = Mimetype.Parse("image/*");
            // A wildcard must match whether it is the receiver or the argument.
            Assert.True(svg.Matches(anyImage));
            Assert.True(anyImage.Matches(svg));
        }
    }
}
