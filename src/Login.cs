/*
 * Handles account login and cloud-save transfer over BestHTTP. login signs the form fields with an
 * MD5 digest and posts them. OnRequestFinished stores the returned token in PlayerPrefs and calls
 * getUserInfo, which sends that token, saves profile fields and opens the menu, offering a retry
 * through an alert on failure. guestLogin skips the server and stores a fixed token. downloadFile
 * and uploadFile share the isLoad flag, so neither starts while the other is in flight, and
 * uploads must also be at least an hour apart.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using BestHTTP;
using Newtonsoft.Json;//引用命名空间
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Net;
using System.IO.Compression;
using System.Security.Cryptography;

public class Login : MonoBehaviour
{
    /// <summary>
    /// guestLogin stores this as the token, so later requests send it in the Authorization header.
    /// </summary>
    public static string GUEST_TOKEN = "guest_token";
    /// <summary>
    /// True from the moment a download or upload is sent until its callback runs. A call in between
    /// returns without doing anything.
    /// </summary>
    bool isLoad;
    // Start is called before the first frame update
    void Start()
    {

    }
    /// <summary>
    /// Only getUserInfo uses this. The download and upload requests add the Authorization header
    /// themselves and send no version header.
    /// </summary>
    void commontHeader(HTTPRequest request)
    {
        request.AddHeader("Authorization", PlayerPrefs.GetString("token"));
        request.AddHeader("X-VERSION-ID", "1");
    }
    public void downloadFile()
    {
        if (isLoad)
        {
            return;
        }
        isLoad = true;
        HTTPRequest request = new HTTPRequest(new Uri("https://api.game.example/xgqxapi/v1/archive/load"), OnDownFinished);
        request.AddHeader("Authorization", PlayerPrefs.GetString("token"));
        request.Send();
    }
    /// <summary>
    /// Every state other than Finished, errors and timeouts included, ends in one generic alert
    /// with no retry.
    /// </summary>
    void OnDownFinished(HTTPRequest request, HTTPResponse response)
    {
        isLoad = false;
        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (response.IsSuccess)
                {
                    // A code of 0 hands the data string to GlobalSaveMgr.downString. Any other
                    // code shows the server's msg.
                    var data = (DownDic)JsonConvert.DeserializeObject(response.DataAsText, typeof(DownDic));
                    if (data.code == 0)
                    {
                        Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NOTICE, "下载完成", false);
                        Singleton<GlobalSaveMgr>.Instance.downString(data.data);
                    }
                    else
                    {
                        Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(data.msg);
                    }
                }
                else
                {
                    Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(string.Format("Status Code: {0}-{1} Message: {2}",
                                                                response.StatusCode,
                                                                response.Message,
                                                                response.DataAsText));
                }
                break;
            default:
                Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("请求失败");
                break;
        }
    }

    public void uploadFile()
    {
        if (isLoad)
        {
            return;
        }
        // The last upload time is kept in PlayerPrefs as seconds. A missing key reads as 0, so the
        // first upload passes. For example, with a last time of 1000 and now 4000, the gap of 3000
        // is under 3600 and the upload is refused.
        if (GetTimeStamp() - PlayerPrefs.GetInt("lastTongbu") < 3600)
        {
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("每次上传需间隔1小时");

            return;
        }
        isLoad = true;

        // The stamp is saved before sending, so the hour wait starts even if the upload then
        // fails.
        PlayerPrefs.SetInt("lastTongbu", (int)GetTimeStamp());

        // Pairs with changeTimeStatus(1) in OnUploadFinished, which runs for every outcome of the
        // request.
        Singleton<GlobalUiMgr>.Instance.changeTimeStatus(0);

        HTTPRequest request = new HTTPRequest(new Uri("https://api.game.example/xgqxapi/v1/archive/save"), HTTPMethods.Post, OnUploadFinished);
        var data = Singleton<GlobalSaveMgr>.Instance.getUpString();
        var buffBytes = Encoding.ASCII.GetBytes(data);
        var ms = new MemoryStream(buffBytes);
        request.UploadStream = ms;
        request.AddHeader("Authorization", PlayerPrefs.GetString("token"));
        request.AddHeader("Content-Type", "text/plain");
        // The same bytes are set as the upload stream and added as a binary field named data.
        request.AddBinaryData("data", buffBytes);
        request.Send();
    }
    void OnUploadFinished(HTTPRequest request, HTTPResponse response)
    {
        isLoad = false;
        Singleton<GlobalUiMgr>.Instance.changeTimeStatus(1);
        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (response.IsSuccess)
                {
                    var data = (ResponseDic)JsonConvert.DeserializeObject(response.DataAsText, typeof(ResponseDic));
                    if (data.code == 0)
                    {
                        Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("上传成功");
                    }
                    else
                    {
                        Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(data.msg);
                    }
                }
                else
                {
                    Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(string.Format("Status Code: {0}-{1} Message: {2}",
                                                                response.StatusCode,
                                                                response.Message,
                                                                response.DataAsText));
                }
                break;
            default:
                Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("请求失败");
                break;
        }
    }
    /// <summary>
    /// The alert's callback calls getUserInfo again, so each failure offers another attempt.
    /// </summary>
    void errorReload(string err)
    {
        Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("请求失败，解决问题后重试，错误：" + err, () =>
        {
            getUserInfo();
        });
    }

    public void getUserInfo()
    {

        var request = new HTTPRequest(new Uri("https://api.game.example/xgqxapi/v1/user/info?version=1"), (req, response) =>
        {
            // States not listed in this switch are ignored.
            switch (req.State)
            {
                // The request finished without any problem.
                case HTTPRequestStates.Finished:
                    if (response.IsSuccess)
                    {
                        var data = (ResponseDic)JsonConvert.DeserializeObject(response.DataAsText, typeof(ResponseDic));
                        // A code of 0 means the token was accepted. vipcode goes to ES3 storage
                        // and nickname to PlayerPrefs, then the menu opens and this panel hides. A
                        // 403 reopens the login panel instead of retrying, and other codes only
                        // show msg.
                        if (data.code == 0)
                        {
                            Singleton<GlobalUiMgr>.Instance.mainJs.gameObject.GetComponent<Example>().LoadRewardAd();
                            ES3.Save("vipcode", data.data["vipcode"]);
                            PlayerPrefs.SetString("nickname", data.data["nickname"]);
                            Singleton<GlobalUiMgr>.Instance.welcomeJs.showMenu(true);
                            this.gameObject.SetActive(false);
                        }
                        else if (data.code == 403)
                        {
                            Singleton<GlobalUiMgr>.Instance.loginJs.gameObject.SetActive(true);
                        }
                        else
                        {
                            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(data.msg);
                        }
                    }
                    else
                    {
                        errorReload(string.Format("Status Code: {0}-{1} Message: {2}",
                                                                    response.StatusCode,
                                                                    response.Message,
                                                                    response.DataAsText));

                    }
                    break;

                // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                case HTTPRequestStates.Error:
                    print(req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception");
                    errorReload(req.Exception != null ? (req.Exception.Message) : "No Exception");
                    break;

                // The request aborted, initiated by the user.
                case HTTPRequestStates.Aborted:
                    errorReload("请求终止!");
                    break;

                // Connecting to the server is timed out.
                case HTTPRequestStates.ConnectionTimedOut:
                    errorReload("连接超时!");
                    break;

                // The request didn't finished in the given time.
                case HTTPRequestStates.TimedOut:
                    errorReload("请求超时!");
                    break;
            }
        });
        // The token read here is whatever OnRequestFinished or guestLogin last stored.
        commontHeader(request);
        request.Send();
    }
    public void login()
    {
        var input = transform.Find("input");
        InputField user = input.Find("user").GetComponent<InputField>();
        InputField password = input.Find("password").GetComponent<InputField>();
        // Empty fields stop the login before any request is built.
        if (user.text == "")
        {
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("请输入账号");
            return;
        }
        if (password.text == "")
        {
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("请输入密码");
            return;
        }
        HTTPRequest request = new HTTPRequest(new Uri("https://auth.game.example/access/token"), HTTPMethods.Post, OnRequestFinished);
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("grant_type", "password");
        dic.Add("access_key", "YOUR_ACCESS_KEY");
        dic.Add("username", user.text);
        dic.Add("password", password.text);

        // GetTimeStamp returns a whole number as a double, so ToString gives plain digits such as
        // "1000", which int.Parse reads back in the loop below.
        var stamp = GetTimeStamp().ToString();
        dic.Add("timestamp", stamp);
        var sign = "";
        // Pairs are sorted by key so the signature string is built in a fixed order, for example
        // "access_key=...&grant_type=password&password=...&timestamp=...&username=...&", and then
        // the sign key is appended.
        var sorted = dic.OrderBy(o => o.Key).ToDictionary(p => p.Key, o => o.Value);
        foreach (KeyValuePair<string, string> item in sorted)
        {
            // Parsing to int and writing back gives the same digits. Every other value goes into
            // the string as typed.
            if (item.Key == "timestamp")
            {
                sign += item.Key + "=" + int.Parse(item.Value) + "&";
            }
            else
            {
                sign += item.Key + "=" + item.Value + "&";
            }
        }
        // The JSON body keeps dic's insertion order, not the sorted order used for signing.
        string jsonStr = JsonConvert.SerializeObject(dic);
        // Removing the quotes makes the timestamp a JSON number: "timestamp":"1000" becomes
        // "timestamp":1000.
        jsonStr = jsonStr.Replace("\"" + stamp + "\"", stamp);
        request.RawData = Encoding.UTF8.GetBytes(jsonStr);
        // The sign key goes last with no trailing &. The whole string is then hashed and sent in
        // the X-AC-S header.
        sign += "key=" + "YOUR_SIGN_KEY";
        sign = md5String(sign);
        request.AddHeader("X-AC-S", sign);
        request.Send();
    }
    public void guestLogin()
    {
        // No request is made. The reward ad loads, the menu opens and the fixed guest token
        // replaces any stored token.
        Singleton<GlobalUiMgr>.Instance.mainJs.gameObject.GetComponent<Example>().LoadRewardAd();
        Singleton<GlobalUiMgr>.Instance.welcomeJs.showMenu(true);
        PlayerPrefs.SetString("token", GUEST_TOKEN);
        this.gameObject.SetActive(false);
    }
    //时间戳
    public static double GetTimeStamp()
    {
        // Gives seconds since the Unix epoch in UTC. Convert.ToInt64 rounds the fractional seconds
        // to the nearest whole number rather than truncating.
        TimeSpan ts = DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0);
        var a = Convert.ToInt64(ts.TotalSeconds);
        Debug.Log("ttttt:" + a);
        return a;
    }
    /// <summary>
    /// Returns the MD5 of the UTF-8 bytes as 32 uppercase hex characters, two per byte from "X2".
    /// </summary>
    public static string md5String(string str)
    {
        MD5 md5 = MD5.Create();
        byte[] hashByte = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
        StringBuilder stringBuilder = new StringBuilder();
        foreach (byte b in hashByte)
        {
            stringBuilder.Append(b.ToString("X2"));
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Shape of the JSON replies for login, user info and upload. data is read by key, so indexing
    /// a missing key such as access_token throws.
    /// </summary>
    private class ResponseDic
    {
        public Dictionary<string, string> data;
        public String msg;
        public int code;
    }
    /// <summary>
    /// Shape of the download reply, whose data is one string passed on to downString.
    /// </summary>
    private class DownDic
    {
        public string data;
        public String msg;
        public int code;
    }

    /// <summary>
    /// The token must be stored before getUserInfo runs, because that request reads it from
    /// PlayerPrefs for its Authorization header.
    /// </summary>
    void OnRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (response.IsSuccess)
                {
                    var data = (ResponseDic)JsonConvert.DeserializeObject(response.DataAsText, typeof(ResponseDic));
                    if (data.code == 0)
                    {
                        PlayerPrefs.SetString("token", data.data["access_token"]);
                        getUserInfo();
                    }
                    else
                    {
                        Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(data.msg);
                    }
                }
                else
                {
                    Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(string.Format("Status Code: {0}-{1} Message: {2}",
                                                                response.StatusCode,
                                                                response.Message,
                                                                response.DataAsText));
                }
                break;

            default:
                Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("请求失败");
                break;
        }
    }

    /// <summary>
    /// Only opens the registration view. No request is sent from here.
    /// </summary>
    public void register()
    {
        Singleton<GlobalUiMgr>.Instance.webJs.showRegister();
    }
}
