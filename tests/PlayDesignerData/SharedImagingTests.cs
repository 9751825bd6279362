using System.IO;
using GraphicsHelper;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Underlay images are kept in the design files as text: the bytes must come back unchanged.
    /// </summary>
    public class SharedImagingTests
    {
        [Fact]
        public void UnderlayImageTextGivesBackTheSameBytes()
        {
            byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0xFF };
            string text = Imaging.ConvertImageToString(new MemoryStream(png));

            MemoryStream back = Imaging.ConvertStringToImage(text);

            Assert.Equal(0, back.Position);
            Assert.Equal(png, back.ToArray());
        }
    }
}
