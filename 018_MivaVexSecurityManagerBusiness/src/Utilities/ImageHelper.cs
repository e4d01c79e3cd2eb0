/*
 * Checks whether a logo, given either as a URL or as a base64 data URI, is a PNG or JPEG no larger
 * than MAX_LOGO_SIZE bytes, and can upload data-URI images over HTTP. ValidateImage picks the
 * path. URLs get a HEAD request and are judged from the response's content headers. Data URIs are
 * split by the shared regex helper into a media type and a payload and are judged from the decoded
 * bytes. The upload reuses the same parsing, posts the raw bytes with the parsed media type and
 * returns the response body as text.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using System.Net.Http;
using System.Net.Http.Headers;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public static class ImageHelper
    {
        private const long MAX_LOGO_SIZE = 2097152; // 2MB in bytes
        private const string CDN_URL = "https://logo-cdn.example/api/point/logo?code=YOUR_FUNCTION_KEY";

        public static async Task<ImageValidationDTO> ValidateImage(string imageData)
        {
            if (String.IsNullOrEmpty(imageData))
            {
                throw new ArgumentException("imageData cannot be empty");
            }

            // The URL check runs first, so a string that is both a URL and a match for the
            // data-URI pattern takes the URL path; a string matching neither throws.
            if (imageData.IsUrl())
            {
                return await ValidateImageFromUrl(imageData);
            }

            if (getBase64ImageRegexMatchInfo(imageData).Success)
            {
                return ValidateBase64Image(imageData);
            }

            throw new ArgumentException("Unexpected image data format");
        }

        public static ImageValidationDTO ValidateBase64Image(string imageData)
        {
            var (mediaType, stringBytes) = parseBase64Image(imageData);
            // Size is measured on the decoded bytes, not on the base64 text; a payload that is not
            // valid base64 makes FromBase64String throw FormatException.
            var bytes = Convert.FromBase64String(stringBytes);
            return new ImageValidationDTO
            {
                IsValidFormat = mediaType == "image/png" || mediaType == "image/jpeg",
                isValidSize = bytes.Length <= MAX_LOGO_SIZE
            };
        }

        public static async Task<ImageValidationDTO> ValidateImageFromUrl(string imageUrl)
        {
            using (var client = new HttpClient())
            {
                try
                {
                    // HEAD fetches only the headers, so format and size come from what the server
                    // declares rather than from the body.
                    using (var response = await client.SendAsync(new HttpRequestMessage(HttpMethod.Head, imageUrl)))
                    {
                        var contentType = response.Content.Headers.ContentType.MediaType;
                        // ContentLength is nullable: when the server sends no length, null <=
                        // MAX_LOGO_SIZE is false, so isValidSize comes out false.
                        var contentLength = response.Content.Headers.ContentLength;

                        return new ImageValidationDTO
                        {
                            IsValidFormat = contentType == "image/png" || contentType == "image/jpeg",
                            isValidSize = contentLength <= MAX_LOGO_SIZE
                        };
                    }
                }
                catch
                {
                    // Any failure, including a network error or a missing Content-Type header
                    // (reading MediaType from it throws), marks both checks false instead of
                    // throwing.
                    return new ImageValidationDTO
                    {
                        IsValidFormat = false,
                        isValidSize = false
                    };
                }
            }
        }

        public static async Task<string> UploadImageToCdn(string base64Image)
        {
            var (mediaType, stringBytes) = parseBase64Image(base64Image);
            var bytes = Convert.FromBase64String(stringBytes);
          
            using (var client = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Post, CDN_URL);
                request.Content = new ByteArrayContent(bytes);
                // The media type parsed from the data URI becomes the request's Content-Type;
                // Parse throws FormatException if that text is not a valid header value.
                request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(mediaType);

                using (var response = await client.SendAsync(request))
                {
                    // Any non-success status becomes an exception, so callers get a string back
                    // only from a successful upload.
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new Exception("Error while uploading image to the MivaVex CDN");
                    }

                    return await response.Content.ReadAsStringAsync();
                }
            }
        }

        private static (string, string) parseBase64Image(string imageData)
        {
            var match = getBase64ImageRegexMatchInfo(imageData);

            if (!match.Success)
            {
                // Only text that fails the data-URI pattern reaches this line, and the exception
                // carries no message.
                throw new ArgumentException();
            }

            var mediaType = match.Groups[1].Value;
            var stringBytes = match.Groups[2].Value;
            return (mediaType, stringBytes);
        }

        private static Match getBase64ImageRegexMatchInfo(string imageData)
        {
            // The pattern is not anchored and both groups are greedy, so for
            // data:image/png;base64,AAAA group 1 is image/png and group 2 is AAAA; Singleline lets
            // the payload span line breaks.
            var regexPattern = "data:(.+);base64,(.+)";
            var match = Regex.Match(imageData, regexPattern, RegexOptions.Singleline);
            return match;
        }
    }
}
