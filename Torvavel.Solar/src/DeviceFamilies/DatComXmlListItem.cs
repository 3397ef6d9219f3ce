namespace Torvavel.Solar.DeviceFamilies
{
    /// <summary>
    /// One device of DatComList.xml.
    /// </summary>
    public class DatComXmlListItem
    {
        public DeviceFamily DeviceFamily { get; set; }
        public byte DeviceType { get; set; }
        public string ProductName { get; set; }
    }
}
