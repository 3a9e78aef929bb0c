/*
 * Test host for the effect module code, built the way an example host would do it. Prefab builds
 * an effect prefab and registers it under Key so that Loader can resolve that key. Create and
 * Import run the creator and the importer through Loader and return whatever module their callback
 * delivered. Steps drives time forward so that fades and other tweens advance deterministically.
 */
using System;
using UnityEngine;
using CYBEVIO.ParticleEffect.Utility;
using Xunit;

// The stand-ins hold static state (scene, Resources, tweens).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CYBEVIO.EffectCore.Tests
{
    /// <summary>
    /// The host's part, as the example does it: a loader over VLEffectModuleResourceUtils that gives
    /// null for a key with no prefab, and a prefab with a renderer, a particle system and a sprite.
    /// </summary>
    public class Loader : IEffectModuleResouceLoader
    {
        public void LoadObjectByData(object data, Action<GameObject> OnFinish)
        {
            // The data passed in is always expected to be a string key, so any other type throws
            // here.
            string key = (string)data;
            // The key is only passed to LoadObjectByGuid when Resources has a prefab for it;
            // otherwise the callback receives null.
            OnFinish(Resources.Load<GameObject>(key) ? VLEffectModuleResourceUtils.Instance.LoadObjectByGuid(key) : null);
        }
    }

    public static class Host
    {
        public const string Key = "Effects/Spark";

        public static GameObject Prefab()
        {
            // Builds three children: Glow has a renderer on the effect shader, Sparks has a
            // particle system lasting 1 second with a 0.5 second lifetime, and Halo has a sprite
            // renderer.
            GameObject prefab = new GameObject("Spark");
            Child(prefab, "Glow").AddComponent<Renderer>().sharedMaterial = new Material(Shader.Find(CommonDefine.ShaderType));
            ParticleSystem particle = Child(prefab, "Sparks").AddComponent<ParticleSystem>();
            particle.main.duration = 1;
            particle.main.startLifetimeMultiplier = 0.5f;
            Child(prefab, "Halo").AddComponent<SpriteRenderer>();
            // Registering under Key is what lets Loader find this prefab afterwards.
            Resources.Add(Key, prefab);
            return prefab;
        }

        public static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.parent = parent.transform;
            return child;
        }

        public static VLEffectModule Create(GameObject prefab)
        {
            VLEffectModule result = null;
            // The result is only set if the callback runs before Create returns; otherwise this
            // method gives null.
            new VLEffectModuleCreater(new Loader()).Create(prefab, Key, delegate (VLEffectModule module) { result = module; });
            return result;
        }

        public static VLEffectModule Import(VLEffectModuleData data)
        {
            VLEffectModule result = null;
            // As in Create, a callback that is deferred or never runs leaves the result null.
            new VLEffectModuleImporter(new Loader()).Import(data, delegate (VLEffectModule module) { result = module; });
            return result;
        }

        public static Color ColorOf(GameObject display, string path)
        {
            // Throws if path names no child, or if that child has no renderer.
            return display.transform.Find(path).GetComponent<Renderer>().sharedMaterial.GetColor(CommonDefine.ShaderKeyColor);
        }

        public static void Steps(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Time.RunFixedStep();
            }
        }
    }
}
