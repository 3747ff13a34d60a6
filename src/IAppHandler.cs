using UnityEngine;
using UnityEngine.Networking;


/// <summary>
/// Success is the first value and so the default of an uninitialised field.
/// </summary>
public enum AppCheck
{
    Success,    //success check
    ExpectedErr,//check count support undone error
    UnwantedErr,//check failed error
    NetworkError,//other.
}

/// <summary>
/// Unkown is the first value, so a fresh field starts out unknown.
/// </summary>
public enum AppStatus
{
    Unkown, Exist,UnExist
}

//安装
public interface IAppControl
{
    void AppendExpected(string package);
    void AppendUnwanted(string package);
    void ResetExpected();
    void ResetUnwanted();
    void AppendCompleted();
}


//插件安装
public interface IAppHandler
{
    //加载插件
    void AsyncLoad(IAppControl control);
    //处理插件事件
    void Handle(AppCheck state);
}
