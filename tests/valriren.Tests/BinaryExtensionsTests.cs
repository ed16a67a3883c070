using System.IO;
using Xunit;

namespace valriren.Tests
{
    /// <summary>
    /// The array format of the replay record (001_ZenneRex/src/BinaryExtensions.cs): a count, then
    /// the objects, as GameRecord writes its player ids and data.
    /// </summary>
    public class BinaryExtensionsTests
    {
        [Fact]
        public void ArrayComesBackAndEmptyOneAsNull()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.WriteArray("p1", "p2");
            writer.WriteArray();
            stream.Position = 0;
            var reader = new BinaryReader(stream);

            Assert.Equal(new object[] { "p1", "p2" }, reader.ReadArray());
            Assert.Null(reader.ReadArray());
        }

        [Fact]
        public void CountPastTheEndOfTheDataIsRefused()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            TNet.Serialization.WriteInt(writer, 1000);
            writer.Write("p1");
            stream.Position = 0;

            var e = Assert.Throws<EndOfStreamException>(() => new BinaryReader(stream).ReadArray());
            Assert.Contains("1000", e.Message);
        }
    }
}
