/*
 * Checks the edge-case rules of the effect code: an import whose original is missing, data with an
 * absent or unknown version, fade operations being paused, restarted and reset, colour on a
 * renderer with a foreign shader, scale at zero, and field dictionaries with missing keys. Each
 * test builds its own objects through Host and drives time with Host.Steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Newtonsoft.Json.Linq;
using CYBEVIO.ParticleEffect.Utility;
using Xunit;

namespace CYBEVIO.EffectCore.Tests
{
    public class RuleTests
    {
        [Fact]
        public void ImportOfAnUnknownOriginalLogsAnErrorAndGivesNoCallback()
        {
            VLEffectModuleData data = new VLEffectModuleData();
            data.OriginalId = "Effects/Missing";
            data.Version = VersionDefine.Version;
            // The importer reports a missing original on standard error, so the stream is captured
            // here and restored before the asserts run.
            StringWriter error = new StringWriter();
            TextWriter standardError = Console.Error;
            Console.SetError(error);
            bool called = false;

            new VLEffectModuleImporter(new Loader()).Import(data, delegate (VLEffectModule module) { called = true; });

            Console.SetError(standardError);
            Assert.False(called);
            Assert.Contains("OriginalId Object Not Found", error.ToString());
        }

        [Fact]
        public void DataWithoutAKnownVersionGivesEmptyDataOrNoUpgrade()
        {
            // The JSON has no Version key, so deserializing it yields no OriginalId and no nodes,
            // even though an OriginalId was supplied.
            JObject json = new JObject { { SerializeDefine.OriginalId, Host.Key }, { SerializeDefine.NodeDatas, new JArray() } };
            VLEffectModuleData data = new VLEffectModuleImporter(new Loader()).Deserialize(json);
            Assert.Null(data.OriginalId);
            Assert.Empty(data.NodeDatas);

            data.Version = "0.9_Beta";
            // A version string the upgrader does not know produces null rather than upgraded data.
            Assert.Null(VLEffectModuleVersionUtils.UpdateVersion(data, Host.Prefab(), VersionDefine.Version));
        }

        [Fact]
        public void AppearFadePausesResumesAndFinishes()
        {
            GameObject prefab = Host.Prefab();
            VLEffectOperateAppear_Render appear = new VLEffectOperateAppear_Render();
            appear.SetTarget(prefab.transform.Find("Glow").gameObject);
            bool finished = false;

            appear.Invoke(new VLEffectOperateAppearData(AppearType.Fade, 0.2f, delegate () { finished = true; }));
            // The 0.4 to 0.6 range assumes five steps cover about half of the 0.2 second fade.
            Host.Steps(5);
            appear.PauseInvoke();
            float paused = Host.ColorOf(prefab, "Glow").a;
            // While paused, further steps must leave the alpha exactly where it stopped.
            Host.Steps(5);
            Assert.False(appear.IsInvoking());
            Assert.InRange(paused, 0.4f, 0.6f);
            Assert.Equal(paused, Host.ColorOf(prefab, "Glow").a);

            appear.ReInvoke();
            // Six steps cover the remaining half of the fade plus one step of slack, so the fade
            // ends with full alpha and the callback fires.
            Host.Steps(6);
            Assert.True(finished);
            Assert.False(appear.IsInvoking());
            Assert.Equal(1, Host.ColorOf(prefab, "Glow").a);

            // A second fade replaces the first, and Reset cancels it.
            appear.Invoke(new VLEffectOperateAppearData(AppearType.Fade, 0.2f));
            Host.Steps(2);
            appear.Invoke(new VLEffectOperateAppearData(AppearType.Fade, 0.2f));
            Host.Steps(2);
            // Reset during the second fade stops it and puts alpha back to 1.
            appear.Reset();
            Host.Steps(2);
            Assert.False(appear.IsInvoking());
            Assert.Equal(1, Host.ColorOf(prefab, "Glow").a);
        }

        [Fact]
        public void DisappearFadeResetCancelsItAndRestoresAlpha()
        {
            GameObject prefab = Host.Prefab();
            VLEffectOperateDisappear_Render disappear = new VLEffectOperateDisappear_Render();
            disappear.SetTarget(prefab.transform.Find("Glow").gameObject);
            bool finished = false;

            disappear.Invoke(new VLEffectOperateDisappearData(DisappearType.Fade, 0.2f, delegate () { finished = true; }));
            Host.Steps(2);
            // The second Invoke restarts the fade, so five steps later it is still running at
            // about half alpha instead of being 7 steps in.
            disappear.Invoke(new VLEffectOperateDisappearData(DisappearType.Fade, 0.2f, delegate () { finished = true; }));
            Host.Steps(5);
            Assert.True(disappear.IsInvoking());
            Assert.InRange(Host.ColorOf(prefab, "Glow").a, 0.4f, 0.6f);
            disappear.Reset();
            // Ten steps would be more than enough to finish the fade, so finished staying false
            // shows Reset dropped the callback.
            Host.Steps(10);

            Assert.False(finished);
            Assert.False(disappear.IsInvoking());
            Assert.Equal(1, Host.ColorOf(prefab, "Glow").a);
        }

        [Fact]
        public void ARendererOffTheEffectShaderIsLeftAlone()
        {
            GameObject target = new GameObject("Plain");
            target.AddComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            VLEffectOperateColor_Render color = new VLEffectOperateColor_Render();

            color.SetTarget(target);
            color.Invoke(new Color(1, 0, 0, 1));

            // The colour key still reads all zeros, meaning the red colour was never written to
            // this material.
            Assert.Equal(new Color(0, 0, 0, 0), target.GetComponent<Renderer>().sharedMaterial.GetColor(CommonDefine.ShaderKeyColor));
        }

        [Fact]
        public void ScaleAtZeroHidesAndTheNextScaleIsRelativeToTheLastVisibleOne()
        {
            GameObject target = new GameObject("Scaled");
            VLEffectOperateScale_Transform scale = new VLEffectOperateScale_Transform();
            scale.SetTarget(target);

            scale.Invoke(2f);
            // Scale 0 deactivates the object but keeps the last non-zero scale of 2.
            scale.Invoke(0f);
            Assert.False(target.activeSelf);
            Assert.Equal(new Vector3(2, 2, 2), target.transform.localScale);

            // A later non-zero scale reactivates the object, and its scale becomes 4.
            scale.Invoke(4f);
            Assert.True(target.activeSelf);
            Assert.Equal(new Vector3(4, 4, 4), target.transform.localScale);
        }

        [Fact]
        public void MissingFieldKeysGiveDefaultsAndAMissingTypeThrows()
        {
            // Only R is present: G, B and A fall back to 0, scale and count read as 0, and appear
            // and disappear data throw because they have no type key.
            Dictionary<string, string> fields = new Dictionary<string, string> { { SerializeDefine.R, "1" } };

            Assert.Equal(new Color(1, 0, 0, 0), VLEffectModuleFunc.Field2Color(fields));
            Assert.Equal(0, VLEffectModuleFunc.Field2Scale(fields));
            Assert.Equal(0, VLEffectModuleFunc.Field2Count(fields));
            Assert.Throws<ArgumentException>(() => VLEffectModuleFunc.Field2AppearData(fields));
            Assert.Throws<ArgumentException>(() => VLEffectModuleFunc.Field2DisappearData(fields));
        }
    }
}
