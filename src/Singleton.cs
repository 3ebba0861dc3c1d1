using System;

/// <summary>
/// One instance of T per process, made on first use through T's non-public constructor.
/// </summary>
public class Singleton<T> where T : class
{
    static readonly Lazy<T> instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));

    public static T Instance
    {
        get { return instance.Value; }
    }
}
