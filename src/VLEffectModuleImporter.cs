/*
 * Rebuilds a live effect from module data, either parsed from JSON by Deserialize or built in
 * memory. Import asks the loader for the source GameObject by OriginalId and continues only in the
 * loader's callback. There it upgrades old data, then ImportModule attaches a module component to
 * the root and a node component to each node path it finds. It also attaches one operate component
 * per record, at that record's own path. OnFinish receives the assembled VLEffectModule, carrying
 * the data, Guid and display object. Deserialize mirrors the exporter's layout, joining each
 * node's operate Guid list to the shared OperationDatas object.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace CYBEVIO.EffectCore
{
    public class VLEffectModuleImporter
    {
        /// <summary>
        /// Used only to fetch the source object in Import.
        /// </summary>
        private IEffectModuleResouceLoader loader;

        public VLEffectModuleImporter(IEffectModuleResouceLoader pLoader)
        {
            loader = pLoader;
        }

        public void Import(JObject jsonData, System.Action<VLEffectModule> OnFinish)
        {
            // Without the version key, Deserialize logs an error and returns empty data, which is
            // still passed on to Import.
            VLEffectModuleData data = Deserialize(jsonData);
            Import(data, OnFinish);
        }

        /// <summary>
        /// OnFinish runs inside the loader callback, so it may be called after this method returns.
        /// It is never called when the loader yields no object.
        /// </summary>
        public void Import(VLEffectModuleData data, System.Action<VLEffectModule> OnFinish)
        {
            //load object prefab
            loader.LoadObjectByData(data.OriginalId, delegate (GameObject display)
            {
                // Unity's implicit bool test treats a destroyed object like null.
                if (!display)
                {
                    Debug.LogError("VLEffectModuleData Import Failed !!! The  OriginalId Object Not Found !!!");
                    return;
                }
                //版本不一致 进行兼容更新
                if (data.Version != VersionDefine.Version)
                {
                    // The upgrade runs before any component is attached, so ImportModule only sees
                    // data in the current version's layout.
                    data = VLEffectModuleVersionUtils.UpdateVersion(data, display,VersionDefine.Version);
                }



                ImportModule(data, display, OnFinish);
            });
        }

        private void ImportModule(VLEffectModuleData data, GameObject display, System.Action<VLEffectModule> OnFinish)
        {
            VLEffectModule module = new VLEffectModule();
            // The module component goes on the display root; node and operate components are
            // attached below it and registered in its lists.
            module.ModuleComponent = display.AddComponent<VLEffectModuleComponent>();
            for (int i = 0; i < data.NodeDatas.Count; i++)
            {
                VLEffectNodeData nodeTemp = data.NodeDatas[i];
                // Node paths are looked up relative to the display root. A node whose path no
                // longer matches is skipped, along with all its operates, without any log.
                Transform node = display.transform.Find(nodeTemp.Path);
                if (node)
                {
                    VLEffectNodeComponent nodeComponent = node.gameObject.AddComponent<VLEffectNodeComponent>();
                    for (int j = 0; j < nodeTemp.OperateDatas.Count; j++)
                    {
                        VLEffectOperateData operateData = nodeTemp.OperateDatas[j];
                        // Operate paths are also resolved from the root, not from the node, since
                        // each record stores the path of the component it acts on, which can lie
                        // deep in the node's subtree. The component goes on that target, while the
                        // node component keeps the reference. For example, a Light under a node
                        // receives color, scale, appear and disappear components, four in all.
                        Transform operateTemp = display.transform.FindChild(operateData.Path);
                        if (operateTemp)
                        {
                            VLEffectOperateComponent operate = ImportOperate(operateData, operateTemp);
                            nodeComponent.OperateComponents.Add(operate);
                        }
                    }
                    module.ModuleComponent.NodeComponents.Add(nodeComponent);
                }
            }
            module.Data = data;
            module.Guid = data.Guid;
            module.Display = display;
            OnFinish(module);
        }

        /// <summary>
        /// Picks the component class from OperateType; if the value matches none of the five
        /// checks, nothing is added and null is returned.
        /// </summary>
        private VLEffectOperateComponent ImportOperate(VLEffectOperateData data, Transform node)
        {
            VLEffectOperateComponent operateComponent = null;
            if (data.OperateType == OperateType.OperateColor)
            {
                operateComponent = node.gameObject.AddComponent<VLEffectOperateColorComponent>();
            }           
            if (data.OperateType == OperateType.OperateScale)
            {
                operateComponent = node.gameObject.AddComponent<VLEffectOperateScaleComponent>();
            }
            if (data.OperateType == OperateType.OperateAppear)
            {
                operateComponent = node.gameObject.AddComponent<VLEffectOperateAppearComponent>();
            }
            if (data.OperateType == OperateType.OperateDisappear)
            {
                operateComponent = node.gameObject.AddComponent<VLEffectOperateDisappearComponent>();
            }
            if (data.OperateType == OperateType.OperateCount)
            {
                operateComponent = node.gameObject.AddComponent<VLEffectOperateCountComponent>();
            }
            if (operateComponent != null)
            {
                operateComponent.OperateType = data.OperateType;
                operateComponent.Tag = data.Tag;
                // Fields are handed to the component still as the stored strings.
                operateComponent.SetDefaultField(data.Fields);
            }
            return operateComponent;
        }

        public VLEffectModuleData Deserialize(JObject jsonData)
        {
            VLEffectModuleData data = new VLEffectModuleData();
            JToken temp = null;

            // The version key marks a module object; without it the data comes back empty rather
            // than partly filled.
            if (!jsonData.TryGetValue(SerializeDefine.VLEffectModule, out temp))
            {
                Debug.LogError("VLEffectModuleData Import Failed !!! ");
                return data;
            }

            data.Version = jsonData[SerializeDefine.VLEffectModule].ToString();

            if (jsonData.TryGetValue(SerializeDefine.OriginalId, out temp))
            {
                data.OriginalId = jsonData[SerializeDefine.OriginalId].ToString();
            }
            if (jsonData.TryGetValue(SerializeDefine.Guid, out temp))
            {
                data.Guid = jsonData[SerializeDefine.Guid].ToString();
            }
            JObject operateDatas = null;
            // If OperationDatas is absent, nodes are still built, but every operate Guid is
            // dropped and the nodes stay empty.
            if (jsonData.TryGetValue(SerializeDefine.OperationDatas, out temp))
            {
                operateDatas = (JObject)jsonData[SerializeDefine.OperationDatas];
            }
            if (jsonData.TryGetValue(SerializeDefine.NodeDatas, out temp))
            {
                JArray nodeArray = (JArray)jsonData[SerializeDefine.NodeDatas];
                for (int i = 0; i < nodeArray.Count; i++)
                {
                    // Each array entry must be an object with Guid, Path and Operations. For a
                    // missing key the indexer returns null, and the following ToString or Count
                    // fails.
                    JObject operateArray = (JObject)nodeArray[i];
                    VLEffectNodeData nodeData = new VLEffectNodeData();
                    nodeData.Guid = operateArray[SerializeDefine.Guid].ToString();
                    nodeData.Path = operateArray[SerializeDefine.Path].ToString();
                    JArray operateArgsDataArray = (JArray)operateArray[SerializeDefine.Operations];
                    for (int j = 0; j < operateArgsDataArray.Count; j++)
                    {
                        string operateGuid = operateArgsDataArray[j].ToString();
                        if (operateDatas != null)
                        {
                            // An operate Guid with no matching record is skipped, so the node
                            // keeps only the operates that resolve, in the order of its Operations
                            // list.
                            if (operateDatas.TryGetValue(operateGuid, out temp))
                            {
                                VLEffectOperateData argsData = new VLEffectOperateData();
                                JObject argsTemp = (JObject)operateDatas[operateGuid];
                                argsData.Guid = argsTemp[SerializeDefine.Guid].ToString();
                                // Type and Tag are stored by enum name; an unknown name makes
                                // Enum.Parse throw and stops the whole import.
                                argsData.OperateType = (OperateType)System.Enum.Parse(typeof(OperateType), argsTemp[SerializeDefine.Type].ToString());
                                argsData.Tag = (OperateTag)System.Enum.Parse(typeof(OperateTag), argsTemp[SerializeDefine.Tag].ToString());
                                argsData.Path = argsTemp[SerializeDefine.Path].ToString();
                                foreach (KeyValuePair<string, JToken> pair in (JObject)argsTemp[SerializeDefine.Fields])
                                {
                                    argsData.Fields.Add(pair.Key, pair.Value.ToString());
                                }
                                nodeData.OperateDatas.Add(argsData);
                            }
                        }
                    }
                    data.NodeDatas.Add(nodeData);
                }
            }
            return data;
        }
    }

}
