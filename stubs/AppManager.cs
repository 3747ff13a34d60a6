// Stand-in for the native Android plugin that tells whether a package is installed. No package
// can be looked up here, so every answer is AppStatus.Unkown (the enum is declared in
// src/IAppHandler.cs), which passes both checks of AppControl.AppendCompleted.
public class AppManager
{
    private static AppManager _instance = null;

    public static AppManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AppManager();
            }
            return _instance;
        }
    }

    public AppStatus IsExist(string package)
    {
        return AppStatus.Unkown;
    }
}
