// Stand-in for the host platform's data model library, which is not to be had here.
namespace torneTec.Veos.Libraries.DataModel
{
    /// <summary>
    /// A reference to an element of the model, which may be unset.
    /// </summary>
    public class ElementReference<T> where T : class
    {
        public ElementReference(T value)
        {
            Value = value;
        }

        public T Value { get; }

        public bool HasValue => Value != null;
    }
}
