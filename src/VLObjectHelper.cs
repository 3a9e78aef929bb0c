using UnityEngine;
using System;
using System.Collections.Generic;

namespace CYBEVIO.EffectCore
{
    public static class VLObjectHelper
    {
        /// <summary>
        /// The first of root and its descendants, depth first, that matches; else null.
        /// </summary>
        public static Transform GetAssignTransform(Transform root, Func<Transform, bool> match)
        {
            if (match(root))
            {
                return root;
            }
            List<Transform> childs = root.GetPrimaryChilds();
            for (int i = 0; i < childs.Count; i++)
            {
                Transform result = GetAssignTransform(childs[i], match);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        public static List<Transform> GetPrimaryChilds(this Transform transform)
        {
            List<Transform> childs = new List<Transform>();
            for (int i = 0; i < transform.childCount; i++)
            {
                childs.Add(transform.GetChild(i));
            }
            return childs;
        }

        /// <summary>
        /// The path from the top of the hierarchy, the top's own name left out, as Transform.Find
        /// on the top takes it.
        /// </summary>
        public static string GetPath(this Transform transform)
        {
            string path = "";
            for (Transform t = transform; t.parent != null; t = t.parent)
            {
                path = path == "" ? t.name : t.name + "/" + path;
            }
            return path;
        }
    }
}
