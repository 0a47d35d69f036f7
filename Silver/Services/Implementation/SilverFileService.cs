namespace Silver.Services.Implementation
{
    /// <summary>
    /// Recognises image data by its signature.
    /// </summary>
    public static class SilverFileService
    {
        /// <summary>
        /// True for PNG, JPEG, GIF, BMP and WEBP data.
        /// </summary>
        public static bool IsValidImage(byte[]? data) => ImageContentType(data) != null;

        /// <summary>
        /// The content type of PNG, JPEG, GIF, BMP or WEBP data; null for anything else.
        /// </summary>
        public static string? ImageContentType(byte[]? data)
        {
            if (data == null) return null;
            if (StartsWith(data, 0, 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A)) return "image/png";
            if (StartsWith(data, 0, 0xFF, 0xD8, 0xFF)) return "image/jpeg";
            if (StartsWith(data, 0, "GIF87a"u8.ToArray()) || StartsWith(data, 0, "GIF89a"u8.ToArray())) return "image/gif";
            if (StartsWith(data, 0, "BM"u8.ToArray())) return "image/bmp";
            if (StartsWith(data, 0, "RIFF"u8.ToArray()) && StartsWith(data, 8, "WEBP"u8.ToArray())) return "image/webp";
            return null;
        }

        private static bool StartsWith(byte[] data, int offset, params byte[] signature)
            => data.Length >= offset + signature.Length && data.AsSpan(offset, signature.Length).SequenceEqual(signature);
    }
}
