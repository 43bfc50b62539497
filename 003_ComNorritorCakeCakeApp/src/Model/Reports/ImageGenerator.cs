namespace Com.Norritor.Cake.CakeApp.Model.Reports
{
    using System.Drawing.Imaging;
    using System.IO;
    using System.Text;

    public static class ImageGenerator
    {
        /// <summary>
        /// Twips per inch; 1 twip is 1/20 point.
        /// </summary>
        public const int TwipsPerInch = 1440;
        /// <summary>
        /// Hundredths of a millimetre per inch.
        /// </summary>
        public const int HmmPerInch = 2540;

        /// <summary>
        /// Returns an RTF string containing the metafile image serialized as unicode text.
        /// </summary>
        public static string GetImageRtf(MemoryStream stream)
        {
            // Determine print size of metafile in twips: 1 twip equals 1/20 point, or 1/1440 inch.
            // We reduce the size by 5% because in RTF wrapped in PCL, the right-side of
            // the image may be cut off by 1-2 pixels if we do not implement this fix.
            stream.Position = 0;
            // Image.FromStream reads both the metafile and the PNG that TopologyImageGenerator
            // returns where libgdiplus cannot record a metafile.
            Image metafile = Image.FromStream(stream);
            // Divides by 1000 and scales by 0.95 and 1440; for example a width of 6000 gives 6 *
            // 0.95 * 1440 = 8208 twips.
            int width = (int)(metafile.Width / 1000f * 0.95 * TwipsPerInch);
            int height = (int)(metafile.Height / 1000f * 0.95 * TwipsPerInch);
            // The dimensions have been read, so the metafile is released; the stream stays open
            // for the hex copy.
            metafile.Dispose();

            return GetImageRtf(stream, width, height);
        }

        /// <summary>
        /// Returns an RTF string containing the metafile image serialized as unicode text
        /// of a certain image height and width.
        /// </summary>
        public static string GetImageRtf(MemoryStream stream, int width, int height)
        {
            stream.Position = 0;
            var metafileBytes = stream.ToArray();

            StringBuilder result = new StringBuilder();
            // picw and pich are written as fixed values regardless of the image; only picwgoal and
            // pichgoal follow the width and height passed in.
            result.Append(@"{\pict" + (IsPng(metafileBytes) ? @"\pngblip" : @"\emfblip") + @"\picw" + 15240 + @"\pich" + 10160 +
                          @"\picwgoal" + width + @"\pichgoal" + height + " ");

            for (int i = 0; i < metafileBytes.Length; i++)
            {
                // RTF pict data is hex text, two characters per byte.
                result.Append(metafileBytes[i].ToString("X2"));
                // Breaks the hex into lines of 1024 bytes (2048 characters) to keep the lines of
                // the RTF text short.
                if (i % 1024 == 1023)
                    result.AppendLine();
            }

            return result.ToString() + "}";
        }

        private static bool IsPng(byte[] imageBytes) =>
            imageBytes.Length > 3 && imageBytes[0] == 0x89 && imageBytes[1] == (byte)'P' && imageBytes[2] == (byte)'N' && imageBytes[3] == (byte)'G';
    }
}
