/*
 * Contract for loading an XML document from a URL, implemented by SimpleWebService.
 */
using System.Xml.Linq;

namespace Torvavel.Web
{
    public interface ISimpleWebService
    {
        XDocument GetXml(string requestUrl);
    }
}
