public static partial class AttributeValueReader
{
    /// <summary>
    /// The prototype list that CreateList keeps per item type; Clone gives a new, separate list.
    /// </summary>
    public interface IListWrapper
    {
        object Clone();
    }
}
