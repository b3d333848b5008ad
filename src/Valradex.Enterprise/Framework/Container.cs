namespace Valradex.Enterprise.Framework
{
    /// <summary>
    /// Holds the one registered instance of T, so library code can reach the host's services
    /// without a reference to the host.
    /// </summary>
    public static class Container<T> where T : class
    {
        private static T _instance;

        public static void Register(T instance)
        {
            _instance = instance;
        }

        public static T Resolve()
        {
            return _instance;
        }
    }
}
