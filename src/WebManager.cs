/*
 * Opens a registration page in a web view and, on a page message, stores its token and hands off
 * to user info loading. init must run before showRegister, since it fetches the UniWebView and
 * subscribes the handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class WebManager : MonoBehaviour
{
    private UniWebView webView;
    /// <summary>
    /// Set by showRegister so the shared message handler knows which page sent the message.
    /// </summary>
    private int type;

    public void init() {
        webView = gameObject.GetComponent<UniWebView>();

        webView.OnMessageReceived += delegate (UniWebView view, UniWebViewMessage message) {
            // Only type 1 is handled; messages arriving under any other type are ignored.
            switch (type)
            {
                // 登录
                case 1:
                    PlayerPrefs.SetString("token", message.Args["token"]);

                    Singleton<GlobalUiMgr>.Instance.loginJs.getUserInfo();
                    gameObject.SetActive(false);
                    break;
            }
        };
    }

    public void showRegister() {
        gameObject.SetActive(true);
        type = 1;
        transform.Find("input").Find("title").GetComponent<Text>().text = "注册";
        webView.Load("https://m.portal.example/passport/register?from=YOUR_REFERRAL_ID");
        webView.Show();
    }
}
