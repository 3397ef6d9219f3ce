/*
 * Builds InverterErrors from an XML resource embedded in the assembly. ReadErrors loads the
 * document, ConvertXDocumentToErrorGroups maps each ErrorGroup element to an ErrorGroup with its
 * device types and errors, and CreateInverterErrors chains the two steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Torvavel.Solar.Errors
{
    public class InverterErrorsFactory
    {
        public XDocument ReadErrors()
        {
            // GetType returns the runtime type, so a subclass declared in another namespace or
            // assembly would change where the resource is looked up.
            var type = GetType();
            using (Stream stream = type.Assembly.GetManifestResourceStream(type.Namespace + ".InverterErrors.xml"))
            {
                if (stream == null) throw new ApplicationException("InverterErrors.xml not found in resources.");
                return XDocument.Load(stream);
            }
        }

        public IEnumerable<ErrorGroup> ConvertXDocumentToErrorGroups(XDocument doc)
        {
            // The expected shape is Root/ErrorGroups/ErrorGroup, each containing Name,
            // DeviceTypes/int and Errors/Error. A missing element surfaces as a
            // NullReferenceException while the sequence is enumerated.
            var nodes = doc.Root.Element("ErrorGroups").Elements("ErrorGroup");
            foreach (var node in nodes)
            {
                var name = node.Element("Name").Value;
                // byte.Parse throws for device-type values above 255 or for text that is not a
                // number.
                var deviceTypes = node.Element("DeviceTypes").Elements("int").Select(dt => byte.Parse(dt.Value));
                var errorNodes = node.Element("Errors").Elements("Error");
                var errors = errorNodes.Select(e => new Error(
                    int.Parse(e.Element("Code").Value),
                    e.Element("Name").Value,
                    e.Element("Description").Value,
                    e.Element("Causes").Elements("string").Select(c => c.Value).ToArray(),
                    e.Element("Solutions").Elements("string").Select(c => c.Value).ToArray()
                    ));
                // The device types and errors are passed on as deferred queries, and this method
                // is itself an iterator, so no parsing happens until the result is enumerated.
                yield return new ErrorGroup(name, deviceTypes, errors);
            }
        }

        public InverterErrors CreateInverterErrors()
        {
            var doc = ReadErrors();
            var errorGroups = ConvertXDocumentToErrorGroups(doc);
            // ToList forces the lazy iterator to run, so any XML shape or parse errors are raised
            // here.
            return new InverterErrors(errorGroups.ToList());
        }
    }
}
