namespace Torvavel.Solar.DeviceFamilies
{
    /// <summary>
    /// A device of DatComList.xml with the number of strings it watches.
    /// </summary>
    public class DatComXmlListItemStringControl : DatComXmlListItem
    {
        public uint Strings { get; set; }
    }
}
