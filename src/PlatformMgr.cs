/// <summary>
/// 平台相关：iOS 上存档目录由原生层取得后回调 main.setSavePath。
/// </summary>
public static class PlatformMgr
{
    public static void getRealPath()
    {
        UnityEngine.Object.FindObjectOfType<main>().setSavePath(UnityEngine.Application.persistentDataPath);
    }
}
