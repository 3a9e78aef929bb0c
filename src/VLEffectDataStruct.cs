/*
 * Defines the effect-module data model: version strings, serialization key names, per-node
 * operation records, and module data that also carries the 0.1/0.2 legacy lists. It also defines
 * the operation enums, the disappear parameters, and the operation, loader and converter
 * interfaces. VLEffectModuleVersionUtils upgrades old module data by passing it through a chain of
 * converters, each taking the previous one's result. Shader constants for render operations and
 * the legacy operation record with its factory live here too.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;
using CYBEVIO.EffectEditor;

namespace CYBEVIO.EffectCore
{
    #region Define

    /// <summary>
    /// UpdateVersion compares the data's Version against these exact strings. Any other spelling is
    /// not upgraded.
    /// </summary>
    public class VersionDefine
    {
        public const string Version_0_1_Beta = "0.1_Beta";
        public const string Version_0_2_Beta = "0.2_Beta";

        /// <summary>
        /// The current version, written by Create and Serialize.
        /// </summary>
        public const string Version = "0.3_Beta";
    }

    /// <summary>
    /// String keys for serialized module data. Each constant's value equals its own name.
    /// </summary>
    public class SerializeDefine
    {
        public const string R = "R";
        public const string G = "G";
        public const string B = "B";
        public const string A = "A";
        public const string Scale = "Scale";
        public const string Count = "Count";
        public const string AppearType = "AppearType";
        public const string DisappearType = "DisappearType";
        public const string Time = "Time";

        /// <summary>
        /// The key whose value is the data's version.
        /// </summary>
        public const string VLEffectModule = "VLEffectModule";
        public const string OriginalId = "OriginalId";
        public const string Guid = "Guid";
        public const string Path = "Path";
        public const string Operations = "Operations";
        public const string NodeDatas = "NodeDatas";
        public const string Type = "Type";
        public const string Tag = "Tag";
        public const string Fields = "Fields";
        public const string OperationDatas = "OperationDatas";
    }

    #endregion

    #region Data

    /// <summary>
    /// One operation on one object, found by Guid and Path. Fields holds its parameters as strings
    /// keyed by name and starts empty rather than null.
    /// </summary>
    public class VLEffectOperateData
    {
        public string Guid;
        public string Path;
        public OperateType OperateType;
        public OperateTag Tag;
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
    }

    /// <summary>
    /// One object in the effect, with the list of operations applied to it.
    /// </summary>
    public class VLEffectNodeData
    {
        public string Guid;
        public string Path;
        public List<VLEffectOperateData> OperateDatas = new List<VLEffectOperateData>();
    }

    /// <summary>
    /// Holds both layouts. Current data lives in NodeDatas, while legacy data lives in InfoList and
    /// OperateList.
    /// </summary>
    public class VLEffectModuleData : ICloneable
    {
        public string OriginalId;
        public string Guid;
        public string Version;
        public List<VLEffectNodeData> NodeDatas = new List<VLEffectNodeData>();

        /// <summary>
        /// The 0.1 and 0.2 layout, read by the version converters.
        /// </summary>
        public List<ParticleOperateInfo> InfoList = new List<ParticleOperateInfo>();
        /// <summary>
        /// Legacy operations, matched to objects by Name. The converters rebuild this list.
        /// </summary>
        public List<ParticleOperateData> OperateList = new List<ParticleOperateData>();

        /// <summary>
        /// The operations of the object with that name, or null when it has none.
        /// </summary>
        public List<ParticleOperateData> GetOperateDataByName(string name)
        {
            // FindAll returns a new list, so the caller can change it without touching
            // OperateList.
            List<ParticleOperateData> result = OperateList.FindAll(data => data.Name == name);
            if (result.Count == 0)
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// A shallow copy whose OperateList is its own list.
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone shares NodeDatas, InfoList and every element object with the source.
            // Replacing only OperateList lets a converter clear the copy's list without emptying
            // the source's.
            VLEffectModuleData result = (VLEffectModuleData)MemberwiseClone();
            result.OperateList = new List<ParticleOperateData>(OperateList);
            return result;
        }
    }

    /// <summary>
    /// Ties a module's data to its displayed object and component.
    /// </summary>
    public class VLEffectModule
    {
        public string Guid;
        public VLEffectModuleData Data;
        public GameObject Display;
        public VLEffectModuleComponent ModuleComponent;
    }

    #endregion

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

    /// <summary>
    /// Each tag's prefix names the OperateType it belongs to, and the suffix names the kind of
    /// target it acts on.
    /// </summary>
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

    /// <summary>
    /// In VLEffectOperateDisappear_Render, Normal drops alpha to 0 at once, while Fade lowers it
    /// over Time seconds.
    /// </summary>
    public enum DisappearType
    {
        Normal,
        Fade,
    }

    /// <summary>
    /// Parameters for one disappear run. Time is the fade length in seconds, and the callback may
    /// be null.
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
        /// Does nothing when no callback was given.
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
    /// A target is set first, then Invoke runs the operation. PauseInvoke and ReInvoke suspend and
    /// resume it, CancelInvoke stops it, and Reset restores the target.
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
        /// <summary>
        /// The object is delivered through OnFinish rather than returned.
        /// </summary>
        void LoadObjectByData(object data, Action<GameObject> OnFinish);
    }
    #endregion

    #region Version

    public interface IVLEffectVersionConverterBase
    {
        /// <summary>
        /// Takes the found resource object and data of one version, and returns data one version
        /// later.
        /// </summary>
        VLEffectModuleData Convert(GameObject resObj, VLEffectModuleData resData);
    }

    public class VLEffectModuleVersionUtils
    {
        /// <summary>
        /// Only 0.1 and 0.2 data are converted. For any other version, including the current one,
        /// it returns null, so callers must treat null as "no upgrade done". For example, 0.1 data
        /// passes through the 0.1→0.2 and then the 0.2→0.3 converter.
        /// </summary>
        public static VLEffectModuleData UpdateVersion(VLEffectModuleData curData, GameObject resObj, string tarVersion)
        {
            string curVersion = curData.Version;
            List<IVLEffectVersionConverterBase> converterLst = null;

            if (curVersion == VersionDefine.Version_0_1_Beta)
            {
                converterLst = Version_0_1_Update();
            }

            if (curVersion == VersionDefine.Version_0_2_Beta)
            {
                converterLst = Version_0_2_Update();
            }

            if (converterLst == null)
            {
                return null;
            }

            // Each converter clones its input, so the list in curData is not cleared by the chain.
            VLEffectModuleData result = curData;

            for (int i = 0; i < converterLst.Count; i++)
            {
                result = converterLst[i].Convert(resObj, result);
            }

            return result;
        }

        private static List<IVLEffectVersionConverterBase> Version_0_1_Update()
        {
            List<IVLEffectVersionConverterBase> resLst = new List<IVLEffectVersionConverterBase>();

            IVLEffectVersionConverterBase converter_01_02 = new VLEffectModuleVersion_0_1_Beta_To_0_2_Beta();
            IVLEffectVersionConverterBase converter_02_03 = new VLEffectModuleVersion_0_2_Beta_To_0_3_Beta();

            resLst.Add(converter_01_02);
            resLst.Add(converter_02_03);

            return resLst;
        }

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

namespace CYBEVIO.ParticleEffect.Utility
{
    public class CommonDefine
    {
        /// <summary>
        /// The effect shader's name: render operations act only on materials that use it.
        /// </summary>
        public const string ShaderType = "VLEffect/Particle";
        /// <summary>
        /// Material color property whose alpha the disappear operation changes.
        /// </summary>
        public const string ShaderKeyColor = "_TintColor";
    }
}

namespace CYBEVIO.EffectEditor
{
    using CYBEVIO.EffectCore;

    public class ParticleOperateInfo
    {
        public string Name;
    }

    /// <summary>
    /// SubType stores an enum value as an int, for example (int)DisappearType.Fade.
    /// </summary>
    public class ParticleOperateData
    {
        public string Name;
        public OperateType Type;
        public int SubType;
        public float Time;
    }

    public class CommonConfigHelper
    {
        /// <summary>
        /// Name is left null.
        /// </summary>
        public static ParticleOperateData CreateOperateData(OperateType type, int subType, float time)
        {
            ParticleOperateData data = new ParticleOperateData();
            data.Type = type;
            data.SubType = subType;
            data.Time = time;
            return data;
        }
    }
}
