/*
 * Sends an HTTP GET, reads the whole response body as UTF-8 text, and GetXml parses that text as
 * XML after trimming surrounding whitespace.
 */
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Torvavel.Web
{
    public class SimpleWebService : ISimpleWebService
    {
        /// <summary>
        /// Trimming removes leading whitespace, which XDocument.Parse rejects when it comes before
        /// an XML declaration.
        /// </summary>
        public XDocument GetXml(string requestUrl) { return XDocument.Parse(Get(requestUrl).Trim()); }

        public string Get(string requestUrl)
        {
            var request = WebRequest.Create(requestUrl);
            request.Method = "GET";

            // Error status codes make GetResponse throw WebException, so Get never returns the
            // body of a failed request.
            using (var response = request.GetResponse())
            {
                using (var dataStream = response.GetResponseStream())
                {
                    // The body is decoded as UTF-8 whatever charset the response declares.
                    if (dataStream != null)
                        using (var reader = new StreamReader(dataStream, Encoding.UTF8))
                        {
                            return reader.ReadToEnd();
                        }
                }
            }
            // Reached only when the response gives no stream.
            return null;
        }
    }
}
