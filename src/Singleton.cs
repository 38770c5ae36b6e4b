/// <summary>
/// 全局单例：第一次读 Instance 时创建，之后一直是同一个对象，所以 GlobalDataMgr.Instance 与
/// Singleton&lt;GlobalDataMgr&gt;.Instance 指向同一个管理器。
/// </summary>
public class Singleton<T> where T : new()
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new T();
            }
            return instance;
        }
    }
}
