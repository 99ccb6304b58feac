using Wellano.Distillery.Common;
using Xunit;

namespace Wellano.Tests.Distillery
{
    public class StringObfuscationTests
    {
        [Fact]
        public void ObfuscatedTextReadsBack()
        {
            // Non-ASCII characters survive the round trip. Null maps to null.
            string obfuscated = StringObfuscation.Obfuscate("pässwörd");

            Assert.NotEqual("pässwörd", obfuscated);
            Assert.Equal("pässwörd", StringObfuscation.Deobfuscate(obfuscated));
            Assert.Null(StringObfuscation.Obfuscate(null));
        }
    }
}
