// An example host: does the host's part, on the Unity stand-in in stubs/, and no more. It builds a prefab,
// creates an effect module for it, exports and imports it, and plays the imported display twice.
using System;
using UnityEngine;
using Newtonsoft.Json.Linq;
using CYBEVIO.EffectCore;
using CYBEVIO.EffectCore.ParticleModuleHelp;
using CYBEVIO.ParticleEffect.Utility;

namespace CYBEVIO.EffectCore.Example
{
    /// <summary>
    /// The data must be a string, or the cast throws InvalidCastException. LoadObjectByGuid gets
    /// that string as it is, which here is the Resources key registered below. OnFinish is called
    /// before this method returns, with whatever object comes back.
    /// </summary>
    public class ResourceLoader : IEffectModuleResouceLoader
    {
        public void LoadObjectByData(object data, Action<GameObject> OnFinish)
        {
            OnFinish(VLEffectModuleResourceUtils.Instance.LoadObjectByGuid((string)data));
        }
    }

    public static class Program
    {
        public static void Main()
        {
            const string key = "Effects/Spark";
            GameObject prefab = new GameObject("Spark");
            GameObject glow = new GameObject("Glow");
            glow.transform.parent = prefab.transform;
            glow.AddComponent<Renderer>().sharedMaterial = new Material(Shader.Find(CommonDefine.ShaderType));
            GameObject sparks = new GameObject("Sparks");
            sparks.transform.parent = prefab.transform;
            ParticleSystem particle = sparks.AddComponent<ParticleSystem>();
            particle.main.duration = 1;
            particle.main.startLifetimeMultiplier = 0.5f;
            GameObject halo = new GameObject("Halo");
            halo.transform.parent = prefab.transform;
            halo.AddComponent<SpriteRenderer>();
            // Registers the prefab so that lookups by this key find it. The same key goes to
            // Create, and the tests show it ending up as the module's OriginalId.
            Resources.Add(key, prefab);

            IEffectModuleResouceLoader loader = new ResourceLoader();
            string json = null;
            // The print of json below runs right after Create, so it relies on the callback having
            // run by then; otherwise json is still null and an empty line prints.
            new VLEffectModuleCreater(loader).Create(prefab, key, delegate (VLEffectModule module)
            {
                json = new VLEffectModuleExporter().Export(module).ToString();
            });
            Console.WriteLine("Created and exported:");
            Console.WriteLine(json);

            new VLEffectModuleImporter(loader).Import(JObject.Parse(json), delegate (VLEffectModule module)
            {
                Console.WriteLine("Imported module " + module.Guid + " (version " + module.Data.Version + "):");
                foreach (VLEffectNodeComponent node in module.ModuleComponent.NodeComponents)
                {
                    Console.Write("  node " + node.name + ":");
                    foreach (VLEffectOperateComponent operate in node.OperateComponents)
                    {
                        Console.Write(" " + operate.Tag);
                    }
                    Console.WriteLine();
                }
                Material material = module.Display.transform.Find("Glow").GetComponent<Renderer>().sharedMaterial;
                Console.WriteLine("Glow colour after import: " + material.GetColor(CommonDefine.ShaderKeyColor));

                PlayController controller = module.Display.AddComponent<PlayController>();
                controller.Times = 2;
                controller.Play();
                int steps = 0;
                while (controller.State != PlayState.Stop)
                {
                    Time.RunFixedStep();
                    steps++;
                }
                Console.WriteLine("PlayController: " + controller.State + " after " + steps + " fixed steps, display active: " + module.Display.activeSelf);
                Console.WriteLine("Glow colour after the stop: " + material.GetColor(CommonDefine.ShaderKeyColor));
            });
        }
    }
}
