using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace ValtaNex.Helpers
{
    /// <summary>
    /// A form-url-encoded body, like FormUrlEncodedContent, that also takes very long values (such
    /// as base64 images): values are escaped in chunks, because Uri.EscapeDataString limits the
    /// length of its input on some runtimes. A null value is sent as an empty one.
    /// </summary>
    public class BigFormUrlEncodedContent : HttpContent
    {
        const int ChunkSize = 32000;

        readonly byte[] content;

        public BigFormUrlEncodedContent(IEnumerable<KeyValuePair<string, string>> nameValueCollection)
        {
            var builder = new StringBuilder();
            foreach (var pair in nameValueCollection)
            {
                if (builder.Length > 0)
                {
                    builder.Append('&');
                }
                builder.Append(Encode(pair.Key));
                builder.Append('=');
                builder.Append(Encode(pair.Value));
            }

            content = Encoding.ASCII.GetBytes(builder.ToString());
            Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
        }

        static string Encode(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return string.Empty;
            }

            var builder = new StringBuilder();
            int start = 0;
            while (start < data.Length)
            {
                int length = Math.Min(ChunkSize, data.Length - start);
                // A chunk must not end between the two halves of a surrogate pair.
                if (start + length < data.Length && char.IsHighSurrogate(data[start + length - 1]))
                {
                    length--;
                }
                builder.Append(Uri.EscapeDataString(data.Substring(start, length)));
                start += length;
            }
            // Spaces are written as '+', as in FormUrlEncodedContent.
            return builder.Replace("%20", "+").ToString();
        }

        protected override Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            return stream.WriteAsync(content, 0, content.Length);
        }

        protected override bool TryComputeLength(out long length)
        {
            length = content.Length;
            return true;
        }
    }
}
