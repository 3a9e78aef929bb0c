/*
 * Scales a GameObject's localScale relative to the last factor applied and hides the object when
 * the factor is near zero. Nothing runs over time, so pause, resume, cancel and reset are empty,
 * and IsInvoking always returns false.
 */
using UnityEngine;

namespace CYBEVIO.EffectCore
{
    public class VLEffectOperateScale_Transform : IVLEffectOperate
    {
        private GameObject Target;
        private float lastScaleValue = 1f;

        public void SetTarget(object target)
        {
            this.Target = target as GameObject;
        }

        public void Invoke(object value)
        {
            if (Target == null)
            {
                UnityEngine.Debug.LogError("VLEffectOperateScale_Transform Target Is Null");
                return;
            }

            // The value must be a boxed float. A boxed int or double makes this unboxing cast
            // throw.
            float scaleValue = (float)value;
            // Zero or negative factors only deactivate the object and return before lastScaleValue
            // changes, so the divisor below stays positive.
            if (scaleValue < float.Epsilon)
            {
                Target.SetActive(false);
                return;
            }
            else
            {
                if (!Target.activeInHierarchy)
                {
                    Target.SetActive(true);
                }
            }

            // Scales by the ratio to the previous factor. From 1 to 2 the scale doubles, and from
            // 2 to 0.5 it is multiplied by 0.25, which gives half the starting scale.
            Target.transform.localScale *= scaleValue / lastScaleValue;
            lastScaleValue = scaleValue;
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
