using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;
using CYBEVIO.EffectEditor;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace CYBEVIO.EffectCore
{
    #region Operate

    public enum OperateType
    {
        OperateColor,
        OperateScale,
        OperateLoop,
        OperateAppear,
        OperateDisappear,
        OperateCount,
    }

    public enum OperateTag
    {
        /// <summary>
        /// 操作对象是RenderObj
        /// </summary>
        OperateColor_Render,

        /// <summary>
        /// 操作对象是SpriteRender
        /// </summary>
        OperateColor_Sprite,

        /// <summary>
        /// 操作对象是LightBean2d
        /// </summary>
        OperateColor_Light,

        /// <summary>
        /// 操作对象是Transform
        /// </summary>
        OperateScale_Tranfrom,

        OperateScale_Particle,

        /// <summary>
        /// 操作对象是Light2D
        /// </summary>
        OperateScale_Light,

        OperateAppear_Render,
        OperateAppear_Sprite,
        OperateAppear_Light,

        OperateDisappear_Render,
        OperateDisappear_Sprite,
        OperateDisappear_Light,

        OperateCount_Particle,

        
    }

    public enum AppearType
    {
        Normal,
        Fade
    }

    public enum DisappearType
    {
        Normal,
        Fade,
    }

    /// <summary>
    /// Settings for a disappear operation: Normal hides at once, Fade runs over Time seconds. The
    /// optional callback fires when a fade finishes.
    /// </summary>
    public class VLEffectOperateDisappearData
    {
        public DisappearType Type;
        public float Time;
        private Action OnInvokeFinish;

        public VLEffectOperateDisappearData(DisappearType type, float time, Action onInvokeFinish = null)
        {
            Type = type;
            Time = time;
            OnInvokeFinish = onInvokeFinish;
        }

        /// <summary>
        /// Safe to call with no callback; nothing happens then.
        /// </summary>
        public void OnFinish()
        {
            if (OnInvokeFinish != null)
            {
                OnInvokeFinish();
            }
        }
    }

    #endregion

    #region IOperate

    /// <summary>
    /// Common contract for effect operations: bind a target, run with a value, pause, resume,
    /// cancel, and restore the initial look.
    /// </summary>
    public interface IVLEffectOperate
    {
        void SetTarget(object target);
        void Invoke(object value);
        void PauseInvoke();
        void ReInvoke();
        bool IsInvoking();
        void CancelInvoke();
        void Reset();
    }


    #endregion

    #region Loader
    public interface IEffectModuleResouceLoader
    {
        void LoadObjectByData(object data, Action<GameObject> OnFinish);
    }
    #endregion

    #region Version

    public interface IVLEffectVersionConverterBase
    {
        VLEffectModuleData Convert(GameObject resObj, VLEffectModuleData resData);
    }

    public class VLEffectModuleVersionUtils
    {
        public static VLEffectModuleData UpdateVersion(VLEffectModuleData curData, GameObject resObj, string tarVersion)
        {
            string curVersion = curData.Version;
            List<IVLEffectVersionConverterBase> converterLst = null;

            // Each known old version picks a converter chain; later checks reassign the list, so
            // only the last matching version counts.
            if (curVersion == VersionDefine.Version_0_1_Beta)
            {
                converterLst = Version_0_1_Update();
            }

            if (curVersion == VersionDefine.Version_0_2_Beta)
            {
                converterLst = Version_0_2_Update();
            }

            // Unknown or already current versions have no chain, and null is returned instead of
            // the input data; tarVersion is never read.
            if (converterLst == null)
            {
                return null;
            }

            VLEffectModuleData result = curData;

            // Converters run in list order, each receiving the previous output, so 0.1 data passes
            // through 0.1 to 0.2 before 0.2 to 0.3.
            for (int i = 0; i < converterLst.Count; i++)
            {
                result = converterLst[i].Convert(resObj, result);
            }

            return result;
        }

        /// <summary>
        /// Chain for 0.1 data: two steps, oldest converter first.
        /// </summary>
        private static List<IVLEffectVersionConverterBase> Version_0_1_Update()
        {
            List<IVLEffectVersionConverterBase> resLst = new List<IVLEffectVersionConverterBase>();

            IVLEffectVersionConverterBase converter_01_02 = new VLEffectModuleVersion_0_1_Beta_To_0_2_Beta();
            IVLEffectVersionConverterBase converter_02_03 = new VLEffectModuleVersion_0_2_Beta_To_0_3_Beta();

            resLst.Add(converter_01_02);
            resLst.Add(converter_02_03);

            return resLst;
        }

        /// <summary>
        /// Chain for 0.2 data: the single 0.2 to 0.3 step.
        /// </summary>
        private static List<IVLEffectVersionConverterBase> Version_0_2_Update()
        {
            List<IVLEffectVersionConverterBase> resLst = new List<IVLEffectVersionConverterBase>();

            IVLEffectVersionConverterBase converter_02_03 = new VLEffectModuleVersion_0_2_Beta_To_0_3_Beta();

            resLst.Add(converter_02_03);

            return resLst;
        }
    }

    #endregion

}
