/*
 * Two converters that each move legacy module data one version forward. Each works on a Clone of
 * the input, rebuilds the clone's OperateList from the source's list and stamps the new version.
 * Only OperateList changes, because the clone shares its other lists with the input.
 * VLEffectModuleVersionUtils runs them in order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CYBEVIO.EffectEditor;

namespace CYBEVIO.EffectCore
{
    public class VLEffectModuleVersion_0_1_Beta_To_0_2_Beta : IVLEffectVersionConverterBase
    {
        /// <summary>
        /// Keeps only the operations of objects named in InfoList and found under resObj, in
        /// InfoList order. Appear operations are dropped.
        /// </summary>
        public VLEffectModuleData Convert(GameObject resObj, VLEffectModuleData resData)
        {
            VLEffectModuleData result = (VLEffectModuleData)resData.Clone();
            result.OperateList.Clear();

            List<ParticleOperateInfo> infoLst = resData.InfoList;

            for (int i = 0; i < infoLst.Count; i++)
            {
                // The predicate matches a transform whose GameObject name equals the info's Name.
                // An entry with no match contributes nothing.
                Transform tFind = VLObjectHelper.GetAssignTransform(resObj.transform, 
                    (Transform t) => {
                    return t.gameObject.name == infoLst[i].Name;
                });

                if (tFind == null)
                {
                    continue;
                }

                string tarName = tFind.name;
                List<ParticleOperateData> curData = resData.GetOperateDataByName(tarName);
                if (curData == null)
                {
                    continue;
                }

                for (int j = 0; j < curData.Count; j++)
                {
                    if (curData[j].Type == OperateType.OperateAppear)
                    {
                        continue;
                    }

                    // A Disappear with Time 2 becomes a new Fade Disappear of Time 2, followed by
                    // the original entry. Both are kept.
                    if (curData[j].Type == OperateType.OperateDisappear)
                    {
                        result.OperateList.Add(
                            CommonConfigHelper.CreateOperateData(
                            OperateType.OperateDisappear,
                            (int)DisappearType.Fade, curData[j].Time));
                    }

                    result.OperateList.Add(curData[j]);
                }
            }

            result.Version = VersionDefine.Version_0_2_Beta;
            return result;
        }
    }

    public class VLEffectModuleVersion_0_2_Beta_To_0_3_Beta : IVLEffectVersionConverterBase
    {
        /// <summary>
        /// Replaces each Disappear with a new Fade Disappear of the same Time, with no Name, and
        /// keeps the other operations in order. The version is set to the current one.
        /// </summary>
        public VLEffectModuleData Convert(GameObject resObj, VLEffectModuleData resData)
        {
            VLEffectModuleData result = (VLEffectModuleData)resData.Clone();
            result.OperateList.Clear();

            for (int i = 0; i < resData.OperateList.Count; i++)
            {
                if (resData.OperateList[i].Type == OperateType.OperateDisappear)
                {
                    result.OperateList.Add(
                        CommonConfigHelper.CreateOperateData(OperateType.OperateDisappear,
                        (int)DisappearType.Fade, resData.OperateList[i].Time));

                    continue;
                }

                result.OperateList.Add(resData.OperateList[i]);
            }

            result.Version = VersionDefine.Version;
            return result;
        }
    }

}
