// Stand-in for the UniWebView package (in-game web page component used by WebManager.cs).
// It renders nothing: it records the page it was asked to load and prints the page when shown; the
// host delivers the page's answer with Deliver("uniwebview://action?key=value&..."), which raises
// OnMessageReceived.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public string Url { get; private set; }

    public event Action<UniWebView, UniWebViewMessage> OnMessageReceived;

    public void Load(string url) => Url = url;

    public void Show()
    {
        Debug.Log("UniWebView shows " + Url);
    }

    public void Deliver(string rawMessage) => OnMessageReceived?.Invoke(this, new UniWebViewMessage(rawMessage));
}

public class UniWebViewMessage
{
    public Dictionary<string, string> Args { get; } = new Dictionary<string, string>();

    public UniWebViewMessage(string rawMessage)
    {
        string rest = rawMessage;
        int i = rest.IndexOf("://", StringComparison.Ordinal);
        if (i >= 0)
        {
            rest = rest.Substring(i + 3);
        }
        int q = rest.IndexOf('?');
        if (q < 0) return;
        foreach (var pair in rest.Substring(q + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int e = pair.IndexOf('=');
            string key = Uri.UnescapeDataString(e >= 0 ? pair.Substring(0, e) : pair);
            Args[key] = Uri.UnescapeDataString(e >= 0 ? pair.Substring(e + 1) : "");
        }
    }
}
