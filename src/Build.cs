using UnityEngine;

/// <summary>
/// 宗门建筑（BasePanel/build）：每月结算各建筑产出。
/// </summary>
public class Build : MonoBehaviour
{
    public void monthWork()
    {
        throw new System.NotImplementedException();
    }
}
