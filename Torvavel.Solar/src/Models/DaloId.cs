namespace Torvavel.Solar.Models
{
    /// <summary>
    /// The unique id of a data manager (data logger); ids with the same text are equal.
    /// </summary>
    public class DaloId
    {
        private readonly string _id;

        public DaloId(string id)
        {
            _id = id;
        }

        public override bool Equals(object obj)
        {
            var other = obj as DaloId;
            return other != null && string.Equals(_id, other._id);
        }

        public override int GetHashCode()
        {
            return _id != null ? _id.GetHashCode() : 0;
        }

        public static bool operator ==(DaloId left, DaloId right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(DaloId left, DaloId right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return _id;
        }
    }
}
