using System;
using Alpha.Bindings;

public static class AdHelper
{
    // Shows a Fyber video; the callback gets its result.
    public static void ShowVideo(Action<Fyber.AdAsyncResult> callback)
    {
        Fyber.Instance.ShowVideo((result, message) =>
        {
            if (callback != null)
                callback(result);
        });
    }
}
