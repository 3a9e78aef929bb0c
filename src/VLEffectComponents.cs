/*
 * Run-time MonoBehaviours that hold an effect module's structure: the module component lists node
 * components, and each node component lists operate components. SetDefaultField on an operate
 * component parses the string fields with VLEffectModuleFunc and makes the operation object that
 * matches its Tag. It aims that object at the component's own GameObject and runs it with the
 * parsed value. The count component differs: it writes the particle limit itself and keeps no
 * operation.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CYBEVIO.EffectCore
{
    public class VLEffectModuleComponent : MonoBehaviour
    {
        public List<VLEffectNodeComponent> NodeComponents = new List<VLEffectNodeComponent>();
    }

    public class VLEffectNodeComponent : MonoBehaviour
    {
        public List<VLEffectOperateComponent> OperateComponents = new List<VLEffectOperateComponent>();
    }

    /// <summary>
    /// An operation on its own GameObject. SetDefaultField applies the fields through the operation
    /// class for the Tag; tags with no operation class get none, and the calls below do nothing.
    /// </summary>
    public abstract class VLEffectOperateComponent : MonoBehaviour
    {
        public OperateType OperateType;
        public OperateTag Tag;
        protected IVLEffectOperate Operate;

        public abstract void SetDefaultField(Dictionary<string, string> fields);

        /// <summary>
        /// Operate is stored before SetTarget and Invoke so that the pause, resume and reset calls
        /// below reach this operation. Each call replaces the one before, so after a second
        /// SetDefaultField only the newest operation is paused or reset.
        /// </summary>
        protected void InvokeOperate(IVLEffectOperate operate, object value)
        {
            Operate = operate;
            Operate.SetTarget(gameObject);
            Operate.Invoke(value);
        }

        public void PauseInvoke()
        {
            if (Operate != null)
            {
                Operate.PauseInvoke();
            }
        }

        public void ReInvoke()
        {
            if (Operate != null)
            {
                Operate.ReInvoke();
            }
        }

        public void ResetEffect()
        {
            if (Operate != null)
            {
                Operate.Reset();
            }
        }
    }

    public class VLEffectOperateColorComponent : VLEffectOperateComponent
    {
        public override void SetDefaultField(Dictionary<string, string> fields)
        {
            if (Tag == OperateTag.OperateColor_Render)
            {
                InvokeOperate(new VLEffectOperateColor_Render(), VLEffectModuleFunc.Field2Color(fields));
            }
        }
    }

    public class VLEffectOperateScaleComponent : VLEffectOperateComponent
    {
        public override void SetDefaultField(Dictionary<string, string> fields)
        {
            if (Tag == OperateTag.OperateScale_Tranfrom)
            {
                InvokeOperate(new VLEffectOperateScale_Transform(), VLEffectModuleFunc.Field2Scale(fields));
            }
        }
    }

    public class VLEffectOperateAppearComponent : VLEffectOperateComponent
    {
        public override void SetDefaultField(Dictionary<string, string> fields)
        {
            if (Tag == OperateTag.OperateAppear_Render)
            {
                InvokeOperate(new VLEffectOperateAppear_Render(), VLEffectModuleFunc.Field2AppearData(fields));
            }
        }
    }

    public class VLEffectOperateDisappearComponent : VLEffectOperateComponent
    {
        public override void SetDefaultField(Dictionary<string, string> fields)
        {
            if (Tag == OperateTag.OperateDisappear_Render)
            {
                InvokeOperate(new VLEffectOperateDisappear_Render(), VLEffectModuleFunc.Field2DisappearData(fields));
            }
        }
    }

    public class VLEffectOperateCountComponent : VLEffectOperateComponent
    {
        public override void SetDefaultField(Dictionary<string, string> fields)
        {
            // Tag is not checked here, and a GameObject with no ParticleSystem makes this throw
            // NullReferenceException. With a Count field of "50" the limit becomes 50, as the
            // tests check; Operate stays null.
            GetComponent<ParticleSystem>().maxParticles = VLEffectModuleFunc.Field2Count(fields);
        }
    }
}
