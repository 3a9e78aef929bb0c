/*
 * Turns module data into a JSON object that VLEffectModuleImporter.Deserialize reads back. The top
 * level holds the version, the source id and the module Guid. It also holds a node array, in which
 * each node lists only the Guids of its operates, and a separate object mapping each operate Guid
 * to its full record. Both Export overloads end in Serialize.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
namespace CYBEVIO.EffectCore
{
    //VLEffect 导出器
    public class VLEffectModuleExporter
    {
        public JObject Serialize(VLEffectModuleData data)
        {
            JObject jsonData = new JObject();
            // The version written is always VersionDefine.Version, not data.Version. Deserialize
            // reads this key back as the data's Version, so re-importing an export is treated as
            // current and skips the upgrade step.
            jsonData.Add(SerializeDefine.VLEffectModule, VersionDefine.Version);
            jsonData.Add(SerializeDefine.OriginalId, data.OriginalId);
            jsonData.Add(SerializeDefine.Guid, data.Guid);
            JArray arrayData = new JArray();

            for (int i = 0; i < data.NodeDatas.Count; i++)
            {
                JObject node = new JObject();
                VLEffectNodeData temp = data.NodeDatas[i];
                node.Add(SerializeDefine.Guid, temp.Guid);
                node.Add(SerializeDefine.Path, temp.Path);

                // Nodes reference operates by Guid only, in list order; the matching records are
                // written once into the OperationDatas object below.
                JArray operations = new JArray();
                for (int j = 0; j < temp.OperateDatas.Count; j++)
                {
                    VLEffectOperateData operateData = temp.OperateDatas[j];
                    operations.Add(operateData.Guid);
                }
                node.Add(SerializeDefine.Operations, operations);
                arrayData.Add(node);
            }

            jsonData.Add(SerializeDefine.NodeDatas, arrayData);

            ///操作的传递数据列表
            JObject argsDatas = new JObject();

            for (int i = 0; i < data.NodeDatas.Count; i++)
            {
                VLEffectNodeData temp = data.NodeDatas[i];
                for (int j = 0; j < temp.OperateDatas.Count; j++)
                {
                    JObject operateData = new JObject();
                    VLEffectOperateData operateArgs = temp.OperateDatas[j];
                    operateData.Add(SerializeDefine.Guid, operateArgs.Guid);
                    operateData.Add(SerializeDefine.Type, operateArgs.OperateType.ToString());
                    operateData.Add(SerializeDefine.Tag, operateArgs.Tag.ToString());
                    operateData.Add(SerializeDefine.Path, operateArgs.Path);
                    JObject fields = new JObject();
                    // Field values stay strings in the JSON, e.g. Count "500" rather than a
                    // number, matching the string parsing in VLEffectModuleFunc.
                    foreach (KeyValuePair<string, string> pair in operateArgs.Fields)
                    {
                        fields.Add(pair.Key, pair.Value);
                    }
                    operateData.Add(SerializeDefine.Fields, fields);
                    // Operate Guids become property names here, and JObject.Add throws if two
                    // operates share a Guid. Creater avoids this by giving each record a new Guid.
                    argsDatas.Add(operateArgs.Guid, operateData);
                }
            }
            jsonData.Add(SerializeDefine.OperationDatas, argsDatas);
            return jsonData;
        }

        /// <summary>
        /// The module overload uses only module.Data.
        /// </summary>
        public JObject Export(VLEffectModule module)
        {
            return Export(module.Data);
        }

        public JObject Export(VLEffectModuleData data)
        {
           return Serialize(data);
        }
       
    }
}
