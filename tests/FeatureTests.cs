using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json.Linq;
using CYBEVIO.EffectEditor;
using CYBEVIO.EffectCore.ParticleModuleHelp;
using Xunit;

namespace CYBEVIO.EffectCore.Tests
{
    public class FeatureTests
    {
        /// <summary>
        /// Create makes one node per primary child of the prefab, in child order, and picks default
        /// operations by what the child holds. The plain renderer gets colour, scale, appear and
        /// disappear, the particle system gets scale and count, and the sprite's list starts with a
        /// sprite colour.
        /// </summary>
        [Fact]
        public void CreateGivesOneNodePerPrimaryChildWithDefaultOperationsAndComponents()
        {
            GameObject prefab = Host.Prefab();
            VLEffectModule module = Host.Create(prefab);

            Assert.Equal(Host.Key, module.Data.OriginalId);
            Assert.Equal(new[] { "Glow", "Sparks", "Halo" }, module.Data.NodeDatas.Select(node => node.Path));
            Assert.Equal(new[] { OperateTag.OperateColor_Render, OperateTag.OperateScale_Tranfrom, OperateTag.OperateAppear_Render, OperateTag.OperateDisappear_Render },
                module.Data.NodeDatas[0].OperateDatas.Select(operate => operate.Tag));
            Assert.Equal(new[] { OperateTag.OperateScale_Particle, OperateTag.OperateCount_Particle },
                module.Data.NodeDatas[1].OperateDatas.Select(operate => operate.Tag));
            Assert.Equal(OperateTag.OperateColor_Sprite, module.Data.NodeDatas[2].OperateDatas[0].Tag);
            // The module's display is a separate object, not the prefab it was made from.
            Assert.NotSame(prefab, module.Display);
            Assert.Equal(new[] { 4, 2, 4 }, module.ModuleComponent.NodeComponents.Select(node => node.OperateComponents.Count));
            // Opaque white, then appear Normal (alpha 1), then disappear Normal (alpha 0).
            Assert.Equal(new Color(1, 1, 1, 0), Host.ColorOf(module.Display, "Glow"));
        }

        [Fact]
        public void ExportWritesNodesWithOperationGuidsAndOperationsByGuid()
        {
            VLEffectModule module = Host.Create(Host.Prefab());

            JObject json = new VLEffectModuleExporter().Export(module);

            Assert.Equal(VersionDefine.Version, json[SerializeDefine.VLEffectModule].ToString());
            Assert.Equal(module.Data.Guid, json[SerializeDefine.Guid].ToString());
            JObject node = (JObject)json[SerializeDefine.NodeDatas][1];
            Assert.Equal("Sparks", node[SerializeDefine.Path].ToString());
            JObject count = (JObject)json[SerializeDefine.OperationDatas][node[SerializeDefine.Operations][1].ToString()];
            Assert.Equal("OperateCount_Particle", count[SerializeDefine.Tag].ToString());
            Assert.Equal("1000", count[SerializeDefine.Fields][SerializeDefine.Count].ToString());
        }

        [Fact]
        public void ImportFromJsonGivesTheSameNodesOperationsAndFields()
        {
            VLEffectModule created = Host.Create(Host.Prefab());
            VLEffectModuleExporter exporter = new VLEffectModuleExporter();
            JObject json = exporter.Export(created);
            VLEffectModule imported = null;

            new VLEffectModuleImporter(new Loader()).Import(json, delegate (VLEffectModule module) { imported = module; });

            // Export after import gives the same JSON text, which pins node order, operation guids
            // and every field; the count operation comes back as a VLEffectOperateCountComponent.
            Assert.Equal(json.ToString(), exporter.Export(imported).ToString());
            Assert.Equal(created.Guid, imported.Guid);
            Assert.Equal(3, imported.ModuleComponent.NodeComponents.Count);
            Assert.IsType<VLEffectOperateCountComponent>(imported.ModuleComponent.NodeComponents[1].OperateComponents[1]);
        }

        [Fact]
        public void OldVersionsUpgradeThroughTheConvertersToTheCurrentOne()
        {
            GameObject prefab = Host.Prefab();
            VLEffectModuleData old = new VLEffectModuleData();
            old.Version = VersionDefine.Version_0_1_Beta;
            old.InfoList.Add(new ParticleOperateInfo { Name = "Glow" });
            old.InfoList.Add(new ParticleOperateInfo { Name = "Missing" });
            old.OperateList.Add(new ParticleOperateData { Name = "Glow", Type = OperateType.OperateAppear });
            old.OperateList.Add(new ParticleOperateData { Name = "Glow", Type = OperateType.OperateDisappear, Time = 2 });
            old.OperateList.Add(new ParticleOperateData { Name = "Glow", Type = OperateType.OperateColor });

            // The 0.1 data goes through each converter up to the current version. The appear and
            // disappear entries both come out as Fade disappears, the second keeping its Time of
            // 2, and the colour entry is kept. The input list still holds its three entries
            // afterwards.
            VLEffectModuleData result = VLEffectModuleVersionUtils.UpdateVersion(old, prefab, VersionDefine.Version);

            Assert.Equal(VersionDefine.Version, result.Version);
            Assert.Equal(new[] { OperateType.OperateDisappear, OperateType.OperateDisappear, OperateType.OperateColor }, result.OperateList.Select(data => data.Type));
            Assert.All(result.OperateList.Take(2), data => Assert.Equal((int)DisappearType.Fade, data.SubType));
            Assert.Equal(2, result.OperateList[1].Time);
            Assert.Equal(3, old.OperateList.Count);

            // 0.2 data met by Import takes the one step to the current version.
            VLEffectModuleData second = Host.Create(prefab).Data;
            second.Version = VersionDefine.Version_0_2_Beta;
            Assert.Equal(VersionDefine.Version, Host.Import(second).Data.Version);
        }

        [Fact]
        public void OperationsApplyTheirFieldsThroughTheirComponents()
        {
            VLEffectModuleData data = Host.Create(Host.Prefab()).Data;
            List<VLEffectOperateData> glow = data.NodeDatas[0].OperateDatas;
            // glow holds colour, scale, appear and disappear in that order, so these edits change
            // G, the scale, and the disappear type and time.
            glow[0].Fields[SerializeDefine.G] = "0.5";
            glow[1].Fields[SerializeDefine.Scale] = "2";
            glow[3].Fields[SerializeDefine.DisappearType] = "Fade";
            glow[3].Fields[SerializeDefine.Time] = "0.1";
            data.NodeDatas[1].OperateDatas[1].Fields[SerializeDefine.Count] = "50";

            GameObject display = Host.Import(data).Display;

            Assert.Equal(new Color(1, 0.5f, 1, 1), Host.ColorOf(display, "Glow"));
            Assert.Equal(new Vector3(2, 2, 2), display.transform.Find("Glow").localScale);
            Assert.Equal(50, display.transform.Find("Sparks").GetComponent<ParticleSystem>().maxParticles);
            // Six steps of 0.02 seconds make 0.12 seconds, past the 0.1-second fade, so alpha must
            // have reached 0 while R, G and B stay as set.
            Host.Steps(6);
            Assert.Equal(new Color(1, 0.5f, 1, 0), Host.ColorOf(display, "Glow"));
        }

        [Fact]
        public void PlayControllerPlaysTimesRunsThenStopsHidesAndResets()
        {
            VLEffectModuleData data = Host.Create(Host.Prefab()).Data;
            data.NodeDatas[0].OperateDatas[3].Fields[SerializeDefine.DisappearType] = "Fade";
            data.NodeDatas[0].OperateDatas[3].Fields[SerializeDefine.Time] = "1";
            GameObject display = Host.Import(data).Display;
            ParticleSystem particle = display.transform.Find("Sparks").GetComponent<ParticleSystem>();
            PlayController controller = display.AddComponent<PlayController>();
            controller.Times = 2;
            // Import leaves the display inactive, before any play.
            Assert.False(display.activeSelf);

            controller.Play();
            Host.Steps(10);
            controller.Pause();
            float paused = Host.ColorOf(display, "Glow").a;
            Host.Steps(10);
            // Ten steps are 0.2 seconds into the one-second fade, so a linear fall from 1 gives
            // about 0.8; the range leaves room for a step either way. The second read shows that
            // the pause froze the fade.
            Assert.InRange(paused, 0.7f, 0.9f);
            Assert.Equal(paused, Host.ColorOf(display, "Glow").a);
            Assert.False(particle.isPlaying);

            controller.Play();
            Assert.True(particle.isPlaying);
            // Counting starts at 10 to include the steps before the pause; the ten paused steps
            // are left out.
            int steps = 10;
            while (controller.State != PlayState.Stop)
            {
                Host.Steps(1);
                steps++;
            }
            // Two runs of 1 + 0.5 seconds at 0.02 seconds a step.
            Assert.InRange(steps, 150, 154);
            Assert.False(display.activeSelf);
            Assert.False(particle.isPlaying);
            Assert.Equal(1, Host.ColorOf(display, "Glow").a);
        }

        [Fact]
        public void LoadObjectByGuidGivesAPositionedCopy()
        {
            GameObject prefab = Host.Prefab();
            prefab.transform.position = new Vector3(1, 2, 3);

            GameObject copy = VLEffectModuleResourceUtils.Instance.LoadObjectByGuid(Host.Key);

            Assert.NotSame(prefab, copy);
            Assert.Equal(Vector3.zero, copy.transform.position);
            Assert.NotNull(copy.transform.Find("Sparks").GetComponent<ParticleSystem>());
        }

        [Fact]
        public void FieldsAreReadFromTheirStrings()
        {
            Dictionary<string, string> fields = new Dictionary<string, string>
            {
                { SerializeDefine.R, "0.5" }, { SerializeDefine.G, "0.25" }, { SerializeDefine.B, "1" }, { SerializeDefine.A, "0.75" },
                { SerializeDefine.Scale, "2" }, { SerializeDefine.Count, "7" }, { SerializeDefine.Time, "0.5" },
                { SerializeDefine.AppearType, "Fade" }, { SerializeDefine.DisappearType, "Normal" },
            };

            // Each value is parsed from its string; the appear and disappear types are read by
            // enum name, "Fade" and "Normal".
            Assert.Equal(new Color(0.5f, 0.25f, 1, 0.75f), VLEffectModuleFunc.Field2Color(fields));
            Assert.Equal(2, VLEffectModuleFunc.Field2Scale(fields));
            Assert.Equal(7, VLEffectModuleFunc.Field2Count(fields));
            VLEffectOperateAppearData appear = VLEffectModuleFunc.Field2AppearData(fields);
            Assert.Equal(AppearType.Fade, appear.Type);
            Assert.Equal(0.5f, appear.Time);
            Assert.Equal(DisappearType.Normal, VLEffectModuleFunc.Field2DisappearData(fields).Type);
        }
    }
}
