/*
 * Converts an operate's string field dictionary into typed values. Each numeric reader falls back
 * to 0 when its key is absent, while the enum readers fall back to an empty string, which
 * Enum.Parse rejects. The two *Data builders combine an enum reader with an optional Time and wrap
 * both with a finish callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace CYBEVIO.EffectCore
{
    public class VLEffectModuleFunc
    {
        public static Color Field2Color(Dictionary<string, string> filed)
        {
            float r = 0;
            float g = 0;
            float b = 0;
            float a = 0;
            // A missing channel stays 0, so a dictionary with only R, G and B gives alpha 0, which
            // is fully transparent. float.Parse uses the current culture's number format, so
            // decimal values depend on the locale the program runs under.
            if (filed.ContainsKey(SerializeDefine.R))
            {
                r = float.Parse(filed[SerializeDefine.R]);
            }
            if (filed.ContainsKey(SerializeDefine.G))
            {
                g = float.Parse(filed[SerializeDefine.G]);
            }
            if (filed.ContainsKey(SerializeDefine.B))
            {
                b = float.Parse(filed[SerializeDefine.B]);
            }
            if (filed.ContainsKey(SerializeDefine.A))
            {
                a = float.Parse(filed[SerializeDefine.A]);
            }
            return new Color(r, g, b, a);
        }
        public static float Field2Scale(Dictionary<string, string> filed)
        {
            // A missing Scale gives 0, not 1.
            float scale = 0;
            if (filed.ContainsKey(SerializeDefine.Scale))
            {
                scale = float.Parse(filed[SerializeDefine.Scale]);
            }
            return scale;
        }
        public static int Field2Count(Dictionary<string, string> filed)
        {
            int count = 0;
            if (filed.ContainsKey(SerializeDefine.Count))
            {
                count = int.Parse(filed[SerializeDefine.Count]);
            }
            return count;
        }
        public static AppearType Field2AppearType(Dictionary<string, string> filed)
        {
            string appearTypeStr = "";
            if (filed.ContainsKey(SerializeDefine.AppearType))
            {
                appearTypeStr = filed[SerializeDefine.AppearType];
            }
            // Enum.Parse throws on the empty string used when AppearType is missing, and on any
            // name that isn't a member, so this reader has no fallback value.
            return (AppearType)Enum.Parse(typeof(AppearType), appearTypeStr);
        }
        public static DisappearType Fiekd2DisappearType(Dictionary<string, string> filed)
        {
            string disappearTypeStr = "";
            if (filed.ContainsKey(SerializeDefine.DisappearType))
            {
                disappearTypeStr = filed[SerializeDefine.DisappearType];
            }
            // Same as the appear reader: a missing or unknown DisappearType throws here.
            return (DisappearType)Enum.Parse(typeof(DisappearType), disappearTypeStr);
        }

        public static VLEffectOperateAppearData Field2AppearData(Dictionary<string, string> filed,Action OnFinish = null)
        {
            // Example: the Creater defaults {AppearType: "Normal", Time: "3"} give (Normal, 3f,
            // OnFinish); without a Time key the time is 0.
            AppearType type= Field2AppearType(filed);
            float time=0;
            if (filed.ContainsKey(SerializeDefine.Time))
            {
                time = float.Parse(filed[SerializeDefine.Time]);
            }
            return new VLEffectOperateAppearData(type, time,OnFinish);
        }

        public static VLEffectOperateDisappearData Field2DisappearData(Dictionary<string, string> filed,Action OnFinish = null)
        {
            DisappearType type = Fiekd2DisappearType(filed);
            float time = 0;
            if (filed.ContainsKey(SerializeDefine.Time))
            {
                time = float.Parse(filed[SerializeDefine.Time]);
            }
            return new VLEffectOperateDisappearData(type, time, OnFinish);
        }
    }

}
