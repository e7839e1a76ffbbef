//<summary>
//A thread-safe singleton
//</summary>
public class Singleton<T> where T : new()
{
    private Singleton() { }

    private class SingletonCreator
    {
        static SingletonCreator() { }
        /// <summary>
        /// The explicit static constructor defers creating instance until Instance is first read;
        /// the runtime initializes it once.
        /// </summary>
        internal static readonly T instance = new T();
    }

    public static T Instance
    {
        get { return SingletonCreator.instance; }
    }
}
