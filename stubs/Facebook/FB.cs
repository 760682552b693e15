// Stand-in for the Facebook SDK (Facebook.Unity), an analytics and sign-in service: each call prints what it would send.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity {
  public delegate void InitDelegate();

  public static class FB {
    public static bool IsInitialized { get; private set; }

    public static void Init(InitDelegate onInitComplete = null) {
      IsInitialized = true;
      Console.WriteLine("analytics: init");
      onInitComplete?.Invoke();
    }

    public static void ActivateApp() => Console.WriteLine("analytics: activate app");

    public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
      Console.WriteLine("analytics: " + logEvent + (valueToSum == null ? "" : " " + valueToSum)
        + (parameters == null ? "" : " " + string.Join(" ", parameters.Select(p => p.Key + "=" + p.Value))));
  }
}
