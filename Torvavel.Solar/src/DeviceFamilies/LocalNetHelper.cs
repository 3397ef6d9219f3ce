/*
 * Loads four embedded XML resources once, in the static constructor, into public arrays of
 * inverter entries, extra inverter entries and DatCom entries, with inverter family names taken
 * from a separate definitions resource. GetDeviceFamily maps a node type byte to a DeviceFamily by
 * testing it against the LnSolarConstants sets in a fixed order. GetDeviceInfo uses that family to
 * choose which array to search for the device type byte and which DeviceInfo to build.
 * GetStandardDeviceName and GetDeviceAddress build on these two, turning a node type and device
 * type into a display name or into an address counted from the start of a node type range. Any
 * exception thrown while the static constructor loads the resources surfaces as a
 * TypeInitializationException when the class is first used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Torvavel.Extensions;
using Torvavel.Solar.Models;
using Torvavel.Solar.Security;

namespace Torvavel.Solar.DeviceFamilies
{
    using System.Reflection;
    using log4net;

    public static class LocalNetHelper
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(LocalNetHelper));

        /// <summary>
        /// Built from the InverterList resource; GetDeviceInfo takes the first entry whose
        /// DeviceType matches, so when device types repeat only the earliest entry is ever
        /// returned.
        /// </summary>
        public static readonly InverterXmlListItem[] InverterXmlListItems;
        /// <summary>
        /// Built from InverterListAdditional; entries that fail to parse are logged and left out
        /// instead of stopping the load.
        /// </summary>
        public static readonly InverterXmlListItemAdditional[] InverterXmlListItemsAdditional;
        
        /// <summary>
        /// Every entry is a DatComXmlListItemStringControl, whatever its family, because
        /// ParseDatComDeviceFamilies builds that type in both of its branches.
        /// </summary>
        public static readonly DatComXmlListItem[] DatComXmlListItems;
        /// <summary>
        /// Smallest node type in NtWechselrichter, used by GetDeviceAddress as the base from which
        /// inverter node types are counted.
        /// </summary>
        private static readonly byte FirstInverterNodeType;
        /// <summary>
        /// Smallest node type in NtSensorkarten, the matching base for sensor card addresses.
        /// </summary>
        private static readonly byte FirstSensorCardNodeType;

        static LocalNetHelper()
        {
            FirstInverterNodeType = LnSolarConstants.NtWechselrichter.Min();
            FirstSensorCardNodeType = LnSolarConstants.NtSensorkarten.Min();

            InverterXmlListItems = GetAllInverterXmlListItems();
            InverterXmlListItemsAdditional = GetAllInverterXmlListItemsAdditional();
            DatComXmlListItems = GetAllDatComXmlListItems();
        }

        private static InverterXmlListItemAdditional[] GetAllInverterXmlListItemsAdditional()
        {
            var assembly = Assembly.GetExecutingAssembly();
            using (Stream stream = assembly.GetManifestResourceStream("Torvavel.Solar.DeviceFamilies.InverterListAdditional.xml"))
            {
                var xdoc = XDocument.Load(stream);

                // SelectMany flattens the one-item or empty arrays that ParseAdditionalInverters
                // returns, so a Device element that fails to parse simply drops out of the result.
                return xdoc.Descendants("Device").SelectMany(ParseAdditionalInverters).ToArray();
            }
        }

        private static InverterXmlListItem[] GetAllInverterXmlListItems()
        {
            var assembly = Assembly.GetExecutingAssembly();
            using (Stream stream = assembly.GetManifestResourceStream("Torvavel.Solar.DeviceFamilies.CommonLNDefinitions.LND.InverterList.xml"))
            {
                var xdoc = XDocument.Load(stream);
                // Family names are loaded before any Device is parsed, because each ParseInverters
                // call looks up its device_family number in this dictionary.
                var inverterFamilies = ParseInverterFamilies();

                // ParseInverters has no catch, so unlike the additional list, a single Device with
                // a missing child element or an unparsable number throws out of the static
                // constructor.
                return xdoc.Descendants("Device").SelectMany(x => ParseInverters(inverterFamilies, x)).ToArray();
            }
        }

        private static Dictionary<int, string> ParseInverterFamilies()
        {
            var assembly = Assembly.GetExecutingAssembly();
            using (Stream stream = assembly.GetManifestResourceStream("Torvavel.Solar.DeviceFamilies.CommonLNDefinitions.DFD.DeviceFamilyDefinitions.xml"))
            {
                var xdoc = XDocument.Load(stream);

                // int.Parse throws on a non-numeric Id, ToDictionary throws ArgumentException on a
                // repeated Id, and a missing Id or Name attribute gives a NullReferenceException.
                return xdoc.Descendants("DeviceFamily").ToDictionary(x => int.Parse(x.Attribute("Id").Value), x => x.Attribute("Name").Value);
            }
        }

        /// <summary>
        /// Returns an array of one item, or an empty array when any attribute, child element or
        /// conversion fails, so the caller can flatten the results with SelectMany.
        /// </summary>
        private static IEnumerable<InverterXmlListItemAdditional> ParseAdditionalInverters(XElement xElement)
        {
            try
            {
                var inverterXmlAdditional = new InverterXmlListItemAdditional
                                                {
                                                    DeviceType = Convert.ToByte(xElement.Attribute("DT").Value),
                                                    Casing = ParseInverterCasing(GetValueFromElement(xElement, "Casing")),
                                                    MppMin = Convert.ToUInt32(GetValueFromElement(xElement, "Mpp_min")),
                                                    MppMax = Convert.ToUInt32(GetValueFromElement(xElement, "Mpp_max")),
                                                    OpenCircuitVoltage = Convert.ToUInt32(GetValueFromElement(xElement, "OpenCircuitVoltage")),
                                                    Series = ParseInverterSeries(GetValueFromElement(xElement, "Series")),
                                                    Oem = GetValueFromElement(xElement, "OEM")
                                                };

                return new InverterXmlListItemAdditional[] { inverterXmlAdditional };
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so only this one entry is lost.
                Logger.Error("Cannot parse additional inverters!", ex);
                return new InverterXmlListItemAdditional[0];
            }
        }

        /// <summary>
        /// An unrecognised casing string yields InverterCasing.Unknown instead of throwing;
        /// Enum.TryParse also accepts a plain number and takes it as the underlying value.
        /// </summary>
        private static InverterCasing ParseInverterCasing(string casingString)
        {
            InverterCasing inverterCasingResult;
            return Enum.TryParse(casingString, out inverterCasingResult) ? inverterCasingResult : InverterCasing.Unknown;
        }

        /// <summary>
        /// Unlike casing, an unknown or differently cased series name makes Enum.Parse throw, and
        /// inside ParseAdditionalInverters that drops the whole entry.
        /// </summary>
        private static InverterSeries ParseInverterSeries(string seriesString)
        {
            return (InverterSeries)Enum.Parse(typeof(InverterSeries), seriesString);
        }

        /// <summary>
        /// Reads one Device element into a single-item array; the device type comes from its Nr
        /// attribute and every other field from the child element of the same name, and each
        /// conversion throws on bad text.
        /// </summary>
        private static IEnumerable<InverterXmlListItem> ParseInverters(Dictionary<int, string> inverterFamilies, XElement xElement)
        {
            var inverterXmlItem = new InverterXmlListItem();

            var deviceFamily = Convert.ToInt32(GetValueFromElement(xElement, "device_family"));
            // The family number is looked up with GetValueOrDefault rather than the indexer, so a
            // number missing from the definitions does not raise KeyNotFoundException here.
            inverterXmlItem.InverterFamily = inverterFamilies.GetValueOrDefault(deviceFamily);

            inverterXmlItem.DeviceType = Convert.ToByte(xElement.Attribute("Nr").Value);
            inverterXmlItem.ProductNameOfficial = GetValueFromElement(xElement, "product_name_official");
            inverterXmlItem.ProductNameInternal = GetValueFromElement(xElement, "product_name_internal");
            inverterXmlItem.NominalPowerAc = Convert.ToUInt32(GetValueFromElement(xElement, "nominal_power_ac"));
            inverterXmlItem.NominalPowerDc = Convert.ToUInt32(GetValueFromElement(xElement, "nominal_power_dc"));
            inverterXmlItem.PhaseCountAc = Convert.ToUInt32(GetValueFromElement(xElement, "phase_count_ac"));
            inverterXmlItem.PowerStageCount = Convert.ToUInt32(GetValueFromElement(xElement, "power_stage_count"));

            // Each region flag is ORed in separately, so one device can carry several regions;
            // Convert.ToBoolean accepts only "True" or "False" in any case and throws
            // FormatException on text such as "1".
            if (Convert.ToBoolean(GetValueFromElement(xElement, "region_nafta")))
                inverterXmlItem.Regions |= InverterRegions.Nafta;
            if (Convert.ToBoolean(GetValueFromElement(xElement, "region_eu")))
                inverterXmlItem.Regions |= InverterRegions.Eu;
            if (Convert.ToBoolean(GetValueFromElement(xElement, "region_asia")))
                inverterXmlItem.Regions |= InverterRegions.Asia;
            if (Convert.ToBoolean(GetValueFromElement(xElement, "region_oceania")))
                inverterXmlItem.Regions |= InverterRegions.Oceania;

            inverterXmlItem.Comments = GetValueFromElement(xElement, "comments");
            inverterXmlItem.ProductionStatus = Convert.ToBoolean(GetValueFromElement(xElement, "production_status"));
            return new[] { inverterXmlItem };
        }

        /// <summary>
        /// Matches direct children by local name only, so a namespace does not matter;
        /// SingleOrDefault throws InvalidOperationException when two children share the name, and a
        /// missing child throws an ApplicationException that names it.
        /// </summary>
        private static string GetValueFromElement(XElement xElement, string elementName)
        {
            var element = xElement.Elements().SingleOrDefault(x => x.Name.LocalName == elementName);

            if ( element != null)
                return element.Value;

            throw new ApplicationException($"Element {elementName} not found!");
        }

        private static DatComXmlListItem[] GetAllDatComXmlListItems()
        {
            var assembly = Assembly.GetExecutingAssembly();
            using (Stream stream = assembly.GetManifestResourceStream("Torvavel.Solar.DeviceFamilies.DatComList.xml"))
            {
                var xdoc = XDocument.Load(stream);

                return xdoc.Descendants("Device").SelectMany(ParseDatComDeviceFamilies).ToArray();
            }
        }

        /// <summary>
        /// The family comes from the parent element's id attribute, so each Device must sit inside
        /// an element whose id names a DeviceFamily member; otherwise Enum.Parse throws.
        /// </summary>
        private static IEnumerable<DatComXmlListItem> ParseDatComDeviceFamilies(XElement xElement)
        {
            var dt = Convert.ToByte(xElement.Attribute("DT").Value);
            var productName = xElement.Attribute("ProductName").Value;
            var deviceFamily = (DeviceFamily)Enum.Parse(typeof(DeviceFamily), xElement.Parent.Attribute("id").Value);

            // Strings is set only for a StringControl device that has a ChannelCount attribute; a
            // StringControl device without one falls through and keeps the default Strings value.
            if (deviceFamily == DeviceFamily.StringControl && xElement.Attribute("ChannelCount") != null)
            {
                var strings = Convert.ToUInt32(xElement.Attribute("ChannelCount").Value);

                return new[]
                           {
                               new DatComXmlListItemStringControl
                                   {
                                       DeviceFamily = deviceFamily,
                                       DeviceType = dt,
                                       ProductName = productName,
                                       Strings = strings
                                   }
                           };
            }

            // Other families also get a DatComXmlListItemStringControl, so the cast in
            // GetStringControlDeviceInfo holds for any entry that GetDatComDevice returns.
            return new[]
                       {
                           new DatComXmlListItemStringControl
                               {
                                   DeviceFamily = deviceFamily,
                                   DeviceType = dt,
                                   ProductName = productName,
                               }
                       };
        }

        public static bool IsInverter(DeviceInfo deviceInfo)
        {
            return deviceInfo.DeviceFamilyInfo.DeviceFamily == DeviceFamily.Inverter;
        }

        /// <summary>
        /// Tests the sets in this order and returns on the first hit, so a node type listed in two
        /// sets gets the earlier family, and one found in no set is Unknown.
        /// </summary>
        public static DeviceFamily GetDeviceFamily(byte nodeType)
        {
            if (LnSolarConstants.NtWechselrichter.Contains(nodeType) || LnSolarConstants.NtInselwechselrichter.Contains(nodeType))
                return DeviceFamily.Inverter;

            if (LnSolarConstants.NtStrangkontrolle.Contains(nodeType))
                return DeviceFamily.StringControl;

            if (LnSolarConstants.NtSensorkarten.Contains(nodeType))
                return DeviceFamily.Sensorcard;

            if (LnSolarConstants.NtBusmaster.Contains(nodeType))
                return DeviceFamily.BusMaster;

            if (LnSolarConstants.NtFernsteuerung.Contains(nodeType))
                return DeviceFamily.RemoteControl;

            if (LnSolarConstants.NtGroszanzeigen.Contains(nodeType))
                return DeviceFamily.PublicDisplay;

            // NtWindowsPc and NtWindowsPc2 map to PcProgram, while NtWinpcPrg below maps to
            // WindowsPc.
            if (LnSolarConstants.NtWindowsPc.Contains(nodeType) || LnSolarConstants.NtWindowsPc2.Contains(nodeType))
                return DeviceFamily.PcProgram;

            if (LnSolarConstants.NtInterface.Contains(nodeType))
                return DeviceFamily.Interface;

            if (LnSolarConstants.NtWinpcPrg.Contains(nodeType))
                return DeviceFamily.WindowsPc;

            return DeviceFamily.Unknown;
        }

        public static DeviceInfo GetDeviceInfo(byte nt, byte dt)
        {
            DeviceFamily deviceFamily = GetDeviceFamily(nt);

            switch (deviceFamily)
            {
                case DeviceFamily.Inverter:
                    {
                        // When no entry has this device type, the Empty items stand in, so an
                        // unlisted inverter device type still yields an InverterDeviceInfo rather
                        // than throwing.
                        InverterXmlListItem deviceInfoFromAssembly = InverterXmlListItems.FirstOrDefault(item => item.DeviceType == dt) ?? InverterXmlListItem.Empty;
                        InverterXmlListItemAdditional deviceInfoFromAssemblyAdditional = InverterXmlListItemsAdditional.FirstOrDefault(item => item.DeviceType == dt) ?? InverterXmlListItemAdditional.Empty;

                        return GetInverterDeviceInfo(deviceInfoFromAssembly, deviceInfoFromAssemblyAdditional);
                    }
                case DeviceFamily.Sensorcard:
                    return GetSensorcardDeviceInfo(dt);
                case DeviceFamily.Interface:
                    return GetInterfaceDeviceInfo(dt);
                case DeviceFamily.RemoteControl:
                    return GetRemoteControlDeviceInfo(dt);
                case DeviceFamily.Unknown:
                    return GetUnknownDeviceInfo(nt, dt);
                case DeviceFamily.BusMaster:
                    return GetBusmasterDeviceInfo(dt);
                case DeviceFamily.StringControl:
                    return GetStringControlDeviceInfo(dt);
                case DeviceFamily.WindowsPc:
                    return GetWindowsPcDeviceInfo(dt);
                case DeviceFamily.PcProgram:
                    return GetPcProgramDeviceInfo(dt);
                case DeviceFamily.PublicDisplay:
                    return GetPublicDisplayDeviceInfo(dt);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


        private static DeviceInfo GetPcProgramDeviceInfo(byte dt)
        {
            var deviceFamilyInfo = new DeviceFamilyInfo("PcProgram Fam", DeviceFamily.PcProgram);

            // The info lists both PC node type sets joined together, NtWindowsPc first.
            return new DeviceInfo(deviceFamilyInfo, "PcProgram", dt, LnSolarConstants.NtWindowsPc.Concat(LnSolarConstants.NtWindowsPc2).ToArray());
        }

        private static DeviceInfo GetWindowsPcDeviceInfo(byte dt)
        {
            var deviceFamilyInfo = new DeviceFamilyInfo("WindowsPc Fam", DeviceFamily.WindowsPc);

            return new DeviceInfo(deviceFamilyInfo, "WindowsPc", dt, LnSolarConstants.NtWinpcPrg);
        }

        private static DeviceInfo GetUnknownDeviceInfo(byte nt, byte dt)
        {
            var deviceFamilyInfo = new DeviceFamilyInfo("UnknownDeviceFamily", DeviceFamily.Unknown);

            // The only node type recorded is the one passed in, since it matched none of the sets.
            return new DeviceInfo(deviceFamilyInfo, "UnknownProduct", dt, new[] { nt });
        }

        private static DeviceInfo GetRemoteControlDeviceInfo(byte dt)
        {
            var deviceFamilyInfo = new DeviceFamilyInfo("RemoteControl", DeviceFamily.RemoteControl);

            return new DeviceInfo(deviceFamilyInfo, GetDatComDevice(dt, DeviceFamily.RemoteControl).ProductName, dt, LnSolarConstants.NtFernsteuerung);
        }

        private static DeviceInfo GetInterfaceDeviceInfo(byte dt)
        {
            var deviceFamilyInfo = new DeviceFamilyInfo("Interface", DeviceFamily.Interface);

            return new DeviceInfo(deviceFamilyInfo, GetDatComDevice(dt, DeviceFamily.Interface).ProductName, dt, LnSolarConstants.NtInterface);
        }


        private static DeviceInfo GetSensorcardDeviceInfo(byte dt)
        {
            var deviceFamilyInfo = new DeviceFamilyInfo("Sensorcard", DeviceFamily.Sensorcard);

            return new DeviceInfo(deviceFamilyInfo, GetDatComDevice(dt, DeviceFamily.Sensorcard).ProductName, dt, LnSolarConstants.NtSensorkarten);
        }

        private static DeviceInfo GetPublicDisplayDeviceInfo(byte dt)
        {
            var deviceFamilyInfo = new DeviceFamilyInfo("PublicDisplay", DeviceFamily.PublicDisplay);

            return new DeviceInfo(deviceFamilyInfo, GetDatComDevice(dt, DeviceFamily.PublicDisplay).ProductName, dt, LnSolarConstants.NtGroszanzeigen);
        }

        private static DeviceInfo GetStringControlDeviceInfo(byte dt)
        {
            var deviceFamilyInfo = new DeviceFamilyInfo("StringControl", DeviceFamily.StringControl);

            // Strings carries the ChannelCount when the DatCom entry had one.
            var datComDevice = (DatComXmlListItemStringControl)GetDatComDevice(dt, DeviceFamily.StringControl);

            return new StringControlDeviceInfo(deviceFamilyInfo, datComDevice.ProductName, dt, LnSolarConstants.NtStrangkontrolle, datComDevice.Strings);
        }

        private static DeviceInfo GetBusmasterDeviceInfo(byte dt)
        {
            var deviceFamilyInfo = new DeviceFamilyInfo("Busmaster", DeviceFamily.BusMaster);

            return new DeviceInfo(deviceFamilyInfo, GetDatComDevice(dt, DeviceFamily.BusMaster).ProductName, dt, LnSolarConstants.NtBusmaster);
        }

        /// <summary>
        /// First throws InvalidOperationException when no entry matches both family and device
        /// type; GetStandardDeviceName catches this, but GetDeviceInfo lets it through.
        /// </summary>
        private static DatComXmlListItem GetDatComDevice(byte deviceType, DeviceFamily deviceFamily)
        {
            return DatComXmlListItems.First(x => x.DeviceFamily == deviceFamily && x.DeviceType == deviceType);
        }

        private static InverterDeviceInfo GetInverterDeviceInfo(InverterXmlListItem inverterInfo, InverterXmlListItemAdditional additionalInfo)
        {
            var deviceFamilyInfo = new DeviceFamilyInfo("Inverter", DeviceFamily.Inverter);

            return new InverterDeviceInfo(deviceFamilyInfo, inverterInfo, additionalInfo);
        }

        /// <summary>
        /// Casting to byte keeps only the low 8 bits in the default unchecked context, so a node
        /// type of 300 is looked up as 44.
        /// </summary>
        public static string GetStandardDeviceName(int nodeType, int deviceType)
        {
            try
            {
                var info = GetDeviceInfo((byte)nodeType, (byte)deviceType);
                // Replace removes every occurrence of the prefix, not only a leading one.
                return info.ProductName.Replace("Torvavel ", "");
            }
            catch
            {
                // Any failure, such as a device type missing from the DatCom list, gives a name
                // built from the original int values, for example Unknown_300_5.
                return $"Unknown_{nodeType}_{deviceType}";
            }
        }

        /// <summary>
        /// Inverter and sensor card addresses are offsets from the smallest node type in their set:
        /// if that smallest value were 10, node type 13 would give address 3.
        /// </summary>
        public static int? GetDeviceAddress(int nodeType, int? subNodeType = null)
        {
            switch (GetDeviceFamily((byte)nodeType))
            {
                case DeviceFamily.Inverter:
                    // Node types from NtInselwechselrichter are also classed as Inverter and are
                    // counted from this same NtWechselrichter base.
                    return nodeType - FirstInverterNodeType;
                case DeviceFamily.StringControl:
                    // String controls take the caller's sub-node type as their address, so the
                    // result is null when none is passed.
                    return subNodeType;
                case DeviceFamily.Sensorcard:
                    return nodeType - FirstSensorCardNodeType;
            }
            return null;
        }

        /// <summary>
        /// Returns InverterSeries.Standard when no additional entry has this device type; if
        /// several do, the first one wins.
        /// </summary>
        public static InverterSeries GetInverterSeries(byte deviceType)
        {
            var inverter = InverterXmlListItemsAdditional.FirstOrDefault(x => x.DeviceType == deviceType);

            return inverter?.Series ?? InverterSeries.Standard;
        }
    }
}
