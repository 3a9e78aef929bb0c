/*
 * Hands out one lazily created shared instance whose method clones a prefab loaded by Resources
 * path and places the copy at the world origin, unrotated.
 */
using UnityEngine;

namespace CYBEVIO.EffectCore
{
    public class VLEffectModuleResourceUtils
    {
        private static VLEffectModuleResourceUtils instance;

        protected VLEffectModuleResourceUtils()
        {
        }

        public static VLEffectModuleResourceUtils Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new VLEffectModuleResourceUtils();
                }

                return instance;
            }
        }

        public GameObject LoadObjectByGuid(string guid)
        {
            // The guid string is passed as the Resources path.
            var gameObject = Object.Instantiate(Resources.Load<GameObject>(guid));
            // The clone keeps the prefab's saved pose, so it is reset here.
            gameObject.transform.position = Vector3.zero;
            gameObject.transform.rotation = Quaternion.identity;
            return gameObject;
        }
    }
}
