using System.Text;

namespace Brivizo.Gif
{
    /// <summary>
    /// The six bytes a GIF stream starts with: "GIF87a" or "GIF89a".
    /// </summary>
    internal class GifHeader
    {
        /// <summary>
        /// Reads the signature and version.
        /// </summary>
        /// <exception cref="GifFormatException">The stream does not start with a GIF signature.</exception>
        public GifHeader(IBinaryReader reader)
        {
            var bytes = new byte[6];
            int read = reader.Read(bytes, 0, bytes.Length);
            var text = Encoding.ASCII.GetString(bytes, 0, read);
            if(text != "GIF87a" && text != "GIF89a") {
                throw new GifFormatException("The data has no GIF87a or GIF89a signature.");
            }
        }
    }
}
