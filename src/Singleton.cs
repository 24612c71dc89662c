/// <summary>
/// Creates one T lazily on the first GetInstance call and returns that same object on every later
/// call.
/// </summary>
public abstract class Singleton<T> where T : class, new()
{
    private static T _instance;

    protected Singleton()
    {
    }

    public static T GetInstance()
    {
        if (_instance == null)
            _instance = new T();

        return _instance;
    }
}
