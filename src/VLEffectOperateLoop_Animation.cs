/*
 * An operation that does nothing: every method is empty, and IsInvoking always returns false.
 */
using UnityEngine;
using CYBEVIO.ParticleEffect.Utility;

namespace CYBEVIO.EffectCore
{
    public class VLEffectOperateLoop_Animation : IVLEffectOperate
    {
        public void SetTarget(object target)
        {

        }

        public void Invoke(object value)
        {

        }

        public void ReInvoke()
        {

        }

        public void PauseInvoke()
        {

        }

        public bool IsInvoking()
        {
            return false;
        }

        public void CancelInvoke()
        {

        }

        public void Reset()
        {

        }
    }
}
