// Stand-ins for the editor and effect plug-ins the game's scripts name: Odin Inspector's
// ValueDropdownList (an inspector dropdown source), the HUD-text asset (HUDTextInfo, bl_Guidance,
// bl_UHTUtils) and the ad SDK's Example component. They draw and show nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class ValueDropdownItem<T>
    {
        public string Text;
        public T Value;
        public ValueDropdownItem(string text, T value) { Text = text; Value = value; }
    }

    public class ValueDropdownList<T> : List<ValueDropdownItem<T>>
    {
        public void Add(string text, T value) { Add(new ValueDropdownItem<T>(text, value)); }
    }
}

public enum bl_Guidance { Up, Left }

public class HUDTextInfo
{
    public bl_Guidance Side = bl_Guidance.Up;
    public Color Color = Color.white;
    public int Size = 20;
    public float Speed = 1;
    public float VerticalAceleration;
    public float VerticalFactorScale = 1;
    public float VerticalPositionOffset;
    public float ExtraDelayTime;
    public float ExtraFloatSpeed;
    public float FadeSpeed = 1;
    public float AnimationSpeed = 1;
    public HUDTextInfo(Transform transform, string text) { }
}

public class bl_HUDText
{
    public void NewText(HUDTextInfo info) { }
}

public static class bl_UHTUtils
{
    public static readonly bl_HUDText GetHUDText = new bl_HUDText();
}

/// <summary>The ad SDK's rewarded-ad component: it loads no ad here.</summary>
public class Example : MonoBehaviour
{
    public void LoadRewardAd() { }
}
