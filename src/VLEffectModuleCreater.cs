/*
 * Builds a fresh effect description for a GameObject and hands it to the importer. Create stamps
 * new module data with the source id, a new Guid and the current version. InitNodes then turns
 * each transform from GetPrimaryChilds into a node. Five Init*Operate helpers scan that node's
 * subtree for renderers, sprites, lights and particle systems, and append one operate record per
 * component found. Each record has its own Guid, the component's path, a tag for the component
 * kind and default field strings. The finished data goes to VLEffectModuleImporter, which attaches
 * components and reports through OnFinish.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CYBEVIO.EffectCore
{
    //用于新创建特效
    public class VLEffectModuleCreater
    {
        /// <summary>
        /// Loader passed unchanged to the importer that each Create builds; this class never calls
        /// it itself.
        /// </summary>
        private IEffectModuleResouceLoader loader;

        public VLEffectModuleCreater(IEffectModuleResouceLoader pLoader)
        {
            loader = pLoader;
        }

        /// <summary>
        /// guid is the id of the source object, kept as OriginalId so the importer can ask the
        /// loader for it. The module itself gets a new random Guid, so two Create calls with the
        /// same guid give two distinct modules. OnFinish fires only when the importer's load
        /// callback runs, so the result may arrive after Create returns.
        /// </summary>
        public void Create(GameObject target, string guid, System.Action<VLEffectModule> OnFinish)
        {
            VLEffectModuleData moduleData = new VLEffectModuleData();
            moduleData.OriginalId = guid;
            moduleData.Guid = System.Guid.NewGuid().ToString();
            // Stamping the current version means the importer's version check passes and no
            // upgrade runs on freshly built data.
            moduleData.Version = VersionDefine.Version;
            // Nodes must be filled before Import, since the importer reads NodeDatas when
            // attaching components.
            InitNodes(target, ref moduleData);
            VLEffectModuleImporter importer = new VLEffectModuleImporter(loader);
            importer.Import(moduleData, OnFinish);
        }

        /// <summary>
        /// Each primary child becomes one node. The node's operates cover its whole subtree,
        /// because the Init helpers use GetComponentsInChildren, which also includes the child
        /// itself. The order of the five calls fixes the order of OperateDatas, which the exporter
        /// and importer both keep.
        /// </summary>
        private void InitNodes(GameObject target, ref VLEffectModuleData moduleData)
        {
            List<Transform> childs = target.transform.GetPrimaryChilds();
            for (int i = 0; i < childs.Count; i++)
            {
                VLEffectNodeData nodeData = new VLEffectNodeData();
                nodeData.Guid = System.Guid.NewGuid().ToString();
                nodeData.Path = childs[i].GetPath();
                InitColorOperate(ref nodeData, childs[i]);
                InitScaleOperate(ref nodeData, childs[i]);
                InitApperaOperate(ref nodeData, childs[i]);
                InitDisapperaOperate(ref nodeData, childs[i]);
                InitCountOperate(ref nodeData,childs[i]);
                moduleData.NodeDatas.Add(nodeData);
            }
        }
        //颜色操作
        private void InitColorOperate(ref VLEffectNodeData data, Transform transform)
        {

            //renders
            Renderer[] renders = transform.GetComponentsInChildren<Renderer>();
            // GetComponentsInChildren by default returns components on active GameObjects only, so
            // renderers under an inactive object get no color record.
            for (int i = 0; i < renders.Length; i++)
            {
                // SpriteRenderer derives from Renderer, so sprites show up in this list too.
                // Skipping them here leaves sprites to the loop below, which tags them
                // OperateColor_Sprite, so each sprite gets one color record rather than two.
                if (renders[i].GetType() == typeof(SpriteRenderer))
                {
                    continue;
                }
                string path = renders[i].transform.GetPath();
                VLEffectOperateData operateData = new VLEffectOperateData();
                operateData.OperateType = OperateType.OperateColor;
                operateData.Guid = System.Guid.NewGuid().ToString();
                operateData.Path = path;
                operateData.Tag = OperateTag.OperateColor_Render;
                // R, G, B and A all default to "1", which Field2Color reads back as opaque white
                // (1,1,1,1).
                operateData.Fields.Add(SerializeDefine.R, 1.ToString());
                operateData.Fields.Add(SerializeDefine.G, 1.ToString());
                operateData.Fields.Add(SerializeDefine.B, 1.ToString());
                operateData.Fields.Add(SerializeDefine.A, 1.ToString());
                data.OperateDatas.Add(operateData);

            }
            //sprites
            SpriteRenderer[] sprites = transform.GetComponentsInChildren<SpriteRenderer>();
            // Sprites are scanned on their own so their records carry the sprite tag; the fields
            // match the renderer case.
            for (int i = 0; i < sprites.Length; i++)
            {
                string path = sprites[i].transform.GetPath();
                VLEffectOperateData operateData = new VLEffectOperateData();
                operateData.OperateType = OperateType.OperateColor;
                operateData.Guid = System.Guid.NewGuid().ToString();
                operateData.Path = path;
                operateData.Tag = OperateTag.OperateColor_Sprite;
                operateData.Fields.Add(SerializeDefine.R, 1.ToString());
                operateData.Fields.Add(SerializeDefine.G, 1.ToString());
                operateData.Fields.Add(SerializeDefine.B, 1.ToString());
                operateData.Fields.Add(SerializeDefine.A, 1.ToString());
                data.OperateDatas.Add(operateData);
            }

            //lights
            Light[] lights = transform.GetComponentsInChildren<Light>();
            // A Light gets a color record as well, with the same all-ones defaults, tagged
            // OperateColor_Light.
            for (int i = 0; i < lights.Length; i++)
            {
                string path = lights[i].transform.GetPath();
                VLEffectOperateData operateData = new VLEffectOperateData();
                operateData.OperateType = OperateType.OperateColor;
                operateData.Guid = System.Guid.NewGuid().ToString();
                operateData.Path = path;
                operateData.Tag = OperateTag.OperateColor_Light;
                operateData.Fields.Add(SerializeDefine.R, 1.ToString());
                operateData.Fields.Add(SerializeDefine.G, 1.ToString());
                operateData.Fields.Add(SerializeDefine.B, 1.ToString());
                operateData.Fields.Add(SerializeDefine.A, 1.ToString());
                data.OperateDatas.Add(operateData);
            }
        }

        //缩放操作
        private void InitScaleOperate(ref VLEffectNodeData data, Transform transform)
        {
            //transform
            if (transform.GetComponent<ParticleSystem>() == null)
            {
                // Only a node without its own ParticleSystem gets a transform scale record. A node
                // that has one is covered by the particle loop below instead, because
                // GetComponentsInChildren includes the node itself. For example, a node with a
                // ParticleSystem and one particle child yields two OperateScale_Particle records
                // and no OperateScale_Tranfrom.
                string path = transform.GetPath();
                VLEffectOperateData operateData = new VLEffectOperateData();
                operateData.OperateType = OperateType.OperateScale;
                operateData.Guid = System.Guid.NewGuid().ToString();
                operateData.Path = path;
                operateData.Tag = OperateTag.OperateScale_Tranfrom;
                // Scale is stored as the string "1"; Field2Scale parses it back to 1f and gives 0
                // if the key is absent.
                operateData.Fields.Add(SerializeDefine.Scale, 1.ToString());
                data.OperateDatas.Add(operateData);
            }

            // Every ParticleSystem in the subtree gets its own scale record, at the particle
            // system's path rather than the node's.
            ParticleSystem[] psArray = transform.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < psArray.Length; i++)
            {
                string path = psArray[i].transform.GetPath();
                VLEffectOperateData operateData = new VLEffectOperateData();
                operateData.OperateType = OperateType.OperateScale;
                operateData.Guid = System.Guid.NewGuid().ToString();
                operateData.Path = path;
                operateData.Tag = OperateTag.OperateScale_Particle;
                operateData.Fields.Add(SerializeDefine.Scale, 1.ToString());
                data.OperateDatas.Add(operateData);
            }


            //lights
            Light[] lights = transform.GetComponentsInChildren<Light>();
            // Lights get a scale record too, tagged OperateScale_Light.
            for (int i = 0; i < lights.Length; i++)
            {
                string path = lights[i].transform.GetPath();
                VLEffectOperateData operateData = new VLEffectOperateData();
                operateData.OperateType = OperateType.OperateScale;
                operateData.Guid = System.Guid.NewGuid().ToString();
                operateData.Path = path;
                operateData.Tag = OperateTag.OperateScale_Light;
                operateData.Fields.Add(SerializeDefine.Scale, 1.ToString());
                data.OperateDatas.Add(operateData);
            }
        }

        //出现操作
        private void InitApperaOperate(ref VLEffectNodeData data, Transform transform)
        {

            //renders
            Renderer[] renders = transform.GetComponentsInChildren<Renderer>();
            // Appear records use the same render/sprite/light split, and the same SpriteRenderer
            // skip, as the color pass.
            for (int i = 0; i < renders.Length; i++)
            {
                if (renders[i].GetType() == typeof(SpriteRenderer))
                {
                    continue;
                }
                string path = renders[i].transform.GetPath();
                VLEffectOperateData operateData = new VLEffectOperateData();
                operateData.OperateType = OperateType.OperateAppear;
                operateData.Guid = System.Guid.NewGuid().ToString();
                operateData.Path = path;
                operateData.Tag = OperateTag.OperateAppear_Render;
                // Defaults are AppearType Normal and a Time of "3". With Normal,
                // VLEffectOperateAppear_Render sets alpha to 1 at once, so the time only matters
                // once the type is changed to one that fades.
                operateData.Fields.Add(SerializeDefine.AppearType, AppearType.Normal.ToString());
                operateData.Fields.Add(SerializeDefine.Time, 3.ToString());
                data.OperateDatas.Add(operateData);

            }
            //sprites
            SpriteRenderer[] sprites = transform.GetComponentsInChildren<SpriteRenderer>();
            for (int i = 0; i < sprites.Length; i++)
            {
                string path = sprites[i].transform.GetPath();
                VLEffectOperateData operateData = new VLEffectOperateData();
                operateData.OperateType = OperateType.OperateAppear;
                operateData.Guid = System.Guid.NewGuid().ToString();
                operateData.Path = path;
                operateData.Tag = OperateTag.OperateAppear_Sprite;
                operateData.Fields.Add(SerializeDefine.AppearType, AppearType.Normal.ToString());
                operateData.Fields.Add(SerializeDefine.Time, 3.ToString());
                data.OperateDatas.Add(operateData);
            }

            //lights
            Light[] lights = transform.GetComponentsInChildren<Light>();
            for (int i = 0; i < lights.Length; i++)
            {
                string path = lights[i].transform.GetPath();
                VLEffectOperateData operateData = new VLEffectOperateData();
                operateData.OperateType = OperateType.OperateAppear;
                operateData.Guid = System.Guid.NewGuid().ToString();
                operateData.Path = path;
                operateData.Tag = OperateTag.OperateAppear_Light;
                operateData.Fields.Add(SerializeDefine.AppearType, AppearType.Normal.ToString());
                operateData.Fields.Add(SerializeDefine.Time, 3.ToString());
                data.OperateDatas.Add(operateData);
            }
        }

        //消失操作
        private void InitDisapperaOperate(ref VLEffectNodeData data, Transform transform)
        {
            //renders
            Renderer[] renders = transform.GetComponentsInChildren<Renderer>();
            // Disappear records default to DisappearType Normal.
            for (int i = 0; i < renders.Length; i++)
            {
                if (renders[i].GetType() == typeof(SpriteRenderer))
                {
                    continue;
                }
                string path = renders[i].transform.GetPath();
                VLEffectOperateData operateData = new VLEffectOperateData();
                operateData.OperateType = OperateType.OperateDisappear;
                operateData.Guid = System.Guid.NewGuid().ToString();
                operateData.Path = path;
                operateData.Tag = OperateTag.OperateDisappear_Render;
                // Render and sprite records here carry no Time field, so Field2DisappearData reads
                // their time as 0. Only the light records below add Time "3".
                operateData.Fields.Add(SerializeDefine.DisappearType, DisappearType.Normal.ToString());
                data.OperateDatas.Add(operateData);

            }
            //sprites
            SpriteRenderer[] sprites = transform.GetComponentsInChildren<SpriteRenderer>();
            for (int i = 0; i < sprites.Length; i++)
            {
                string path = sprites[i].transform.GetPath();
                VLEffectOperateData operateData = new VLEffectOperateData();
                operateData.OperateType = OperateType.OperateDisappear;
                operateData.Guid = System.Guid.NewGuid().ToString();
                operateData.Path = path;
                operateData.Tag = OperateTag.OperateDisappear_Sprite;
                operateData.Fields.Add(SerializeDefine.DisappearType, DisappearType.Normal.ToString());
                data.OperateDatas.Add(operateData);
            }

            //lights
            Light[] lights = transform.GetComponentsInChildren<Light>();
            for (int i = 0; i < lights.Length; i++)
            {
                string path = lights[i].transform.GetPath();
                VLEffectOperateData operateData = new VLEffectOperateData();
                operateData.OperateType = OperateType.OperateDisappear;
                operateData.Guid = System.Guid.NewGuid().ToString();
                operateData.Path = path;
                operateData.Tag = OperateTag.OperateDisappear_Light;
                operateData.Fields.Add(SerializeDefine.DisappearType, DisappearType.Normal.ToString());
                operateData.Fields.Add(SerializeDefine.Time, 3.ToString());
                data.OperateDatas.Add(operateData);
            }
        }

        //数量操作
        private void InitCountOperate(ref VLEffectNodeData data,Transform transform)
        {
            // Count records cover every ParticleSystem in the subtree, the same set as the
            // particle scale pass.
            ParticleSystem[] particles = transform.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < particles.Length; i++)
            {
                string path = particles[i].transform.GetPath();
                VLEffectOperateData operateData = new VLEffectOperateData();
                operateData.OperateType = OperateType.OperateCount;
                operateData.Guid = System.Guid.NewGuid().ToString();
                operateData.Path = path;
                operateData.Tag = OperateTag.OperateCount_Particle;
                // The default count is the particle system's current maxParticles, so an untouched
                // count operate matches the effect as authored. For example, a system with
                // maxParticles 500 stores "500", which Field2Count parses back to 500.
                operateData.Fields.Add(SerializeDefine.Count, particles[i].maxParticles.ToString());
                data.OperateDatas.Add(operateData);
            }
        }
    }
}
