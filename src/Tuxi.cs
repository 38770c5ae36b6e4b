/*
 * Fills a scrolling list of result rows, one per dictionary in the given list. show activates the
 * panel, hides every row under scroll/Viewport/Content, reuses rows by position and clones the
 * first row when more are needed, so Content must already hold one template child. Each row gets
 * its parsed logId on RelateItem, two side panels filled by showInfo with the "p" and "e" key
 * prefixes, and a win label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Tuxi : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void show(List<Dictionary<string,string>> list) {
        gameObject.SetActive(true);

        Transform content = transform.Find("scroll").Find("Viewport").Find("Content");

        // Hiding every row first keeps rows from a longer earlier list hidden; with 5 old rows and
        // 3 items, rows 3 and 4 stay inactive.
        for (int i = 0; i < content.childCount; i++)
        {
            content.GetChild(i).gameObject.SetActive(false);
        }

        int index = 0;
        foreach (var item in list)
        {
            GameObject go;
            if (index < content.childCount)
            {
                go = content.GetChild(index).gameObject;
            } else
            {
                // The clone copies child 0 even when that row is currently hidden, and it is
                // activated below.
                go = GameObject.Instantiate(content.GetChild(0).gameObject);
                go.transform.SetParent(content);
                // SetParent keeps the world scale by default, so the local scale is reset to 1 to
                // match the sibling rows.
                go.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            }

            go.SetActive(true);
            // int.Parse throws if logId is missing or not a whole number.
            go.GetComponent<RelateItem>().logId = int.Parse(item["logId"]);
            Transform trans = go.transform;

            showInfo(trans,"p", item);
            showInfo(trans,"e", item);

            // Only the exact string "1" counts as a win; any other value shows the loss label.
            if (item["win"] == "1")
            {
                trans.Find("win").GetComponent<Text>().text = "胜";
                trans.Find("win").GetComponent<Text>().color = Color.yellow;
            } else
            {
                trans.Find("win").GetComponent<Text>().text = "败";
                trans.Find("win").GetComponent<Text>().color = Color.red;
            }

            index++;
        }
    }

    /// <summary>
    /// Reads keys built from the prefix, such as "pname" or "echp"; a missing key throws
    /// KeyNotFoundException.
    /// </summary>
    private void showInfo(Transform trans, string top, Dictionary<string,string> dic) {
        Transform content = trans.Find(top + "info");
        content.Find("name").GetComponent<Text>().text = dic[top + "name"];
        content.Find("grade").GetComponent<Text>().text = dic[top + "grade"];
        var chp = float.Parse(dic[top + "chp"]);
        var mhp = float.Parse(dic[top + "mhp"]);
        content.Find("xueInfo").GetComponent<Text>().text = chp + "/" + mhp;
        // The slider gets the health fraction, e.g. 30 of 120 gives 0.25; mhp of 0 gives infinity
        // or NaN.
        content.Find("tizhiSlider").GetComponent<Slider>().value = chp / mhp;

        // Values "1", "2" and "3" pick labels in yellow, red and magenta; anything else falls to
        // the white default.
        if (dic[top+"status"] == "1")
        {
            content.Find("status").GetComponent<Text>().text = "轻伤";
            content.Find("status").GetComponent<Text>().color = Color.yellow;
        }
        else if (dic[top + "status"] == "2")
        {
            content.Find("status").GetComponent<Text>().text = "重伤";
            content.Find("status").GetComponent<Text>().color = Color.red;
        }
        else if (dic[top + "status"] == "3")
        {
            content.Find("status").GetComponent<Text>().text = "濒危";
            content.Find("status").GetComponent<Text>().color = Color.magenta;
        }
        else
        {
            content.Find("status").GetComponent<Text>().text = "未受伤";
            content.Find("status").GetComponent<Text>().color = Color.white;
        }

    }
}
