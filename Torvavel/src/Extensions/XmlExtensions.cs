/*
 * Tests whether an element carries an attribute with exactly the given value.
 */
using System;
using System.Xml.Linq;

namespace Torvavel.Extensions
{
    public static class XmlExtensions
    {
        public static bool HasAttribute(this XElement element, string attributeName, string value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            XAttribute attribute = element.Attribute(attributeName);
            // A missing attribute gives false; values are compared case-sensitively and ordinally.
            return (attribute != null && attribute.Value == value);
        }
    }
}
