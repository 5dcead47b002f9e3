namespace Rentetor.Tools.Extensions
{
    /// <summary>
    /// Reads and writes one field of an object; a subclass names the field.
    /// </summary>
    public abstract class AbstractField<TObject, TValue>
    {
        public abstract void Get(ref TObject obj, ref TValue value);

        public abstract void Set(ref TObject obj, ref TValue value);

        public TValue Get(TObject obj)
        {
            TValue value = default;
            Get(ref obj, ref value);
            return value;
        }

        public void Set(TObject obj, TValue value)
        {
            Set(ref obj, ref value);
        }
    }
}
