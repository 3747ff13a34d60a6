using UnityEngine;

/// <summary>
/// 平台工具
/// </summary>
public static class PlatformTool
{
    /// <summary>
    /// 存档目录，以分隔符结尾（DataManager直接拼接文件名）
    /// </summary>
    public static string DataPath
    {
        get { return Application.persistentDataPath + "/"; }
    }
}
