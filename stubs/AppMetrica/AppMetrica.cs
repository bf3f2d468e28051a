// Stand-in for the AppMetrica (Yandex) analytics plug-in: one instance that prints each error report it is sent.
using System;

public interface IYandexAppMetrica
{
    void ReportError(string condition, string stackTrace);
}

public class AppMetrica : IYandexAppMetrica
{
    private static readonly AppMetrica _instance = new AppMetrica();

    public static IYandexAppMetrica Instance => _instance;

    public void ReportError(string condition, string stackTrace)
    {
        Console.Error.WriteLine("[AppMetrica] ReportError " + condition + "\n" + stackTrace);
    }
}
