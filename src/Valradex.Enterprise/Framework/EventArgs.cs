namespace Valradex.Enterprise.Framework
{
    /// <summary>
    /// Event data that carries one value of type T.
    /// </summary>
    public class EventArgs<T> : System.EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
