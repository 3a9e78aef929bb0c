/*
 * Hides a renderer's effect material by lowering the alpha of its tint color, either at once or
 * through a linear DOTween tween. It writes sharedMaterial, so every renderer using that material
 * changes too. A target is kept only when the object's Renderer uses the effect shader; without
 * one, Invoke does nothing. Reset puts alpha back to 1.
 */
using DG.Tweening;
using UnityEngine;
using CYBEVIO.ParticleEffect.Utility;

namespace CYBEVIO.EffectCore
{
    public class VLEffectOperateDisappear_Render : IVLEffectOperate
    {
        private Renderer Target;

        public void SetTarget(object target)
        {
            GameObject go = target as GameObject;
            Renderer renderer = go.GetComponent<Renderer>();
            // When the check fails, Target is not cleared, so a previously set renderer stays in
            // use.
            if (renderer && renderer.sharedMaterial != null && renderer.sharedMaterial.shader.name == CommonDefine.ShaderType)
            {
                Target = renderer;
            }
        }

        private Tween tween;
        private bool isInvoking;

        public void Invoke(object value)
        {
            if (Target == null || value == null)
            {
                return;
            }

            // The exact type is required, so a subclass of the data type is ignored.
            if (value.GetType() != typeof(VLEffectOperateDisappearData))
            {
                return;
            }

            var data = value as VLEffectOperateDisappearData;

            if (data.Type == DisappearType.Normal)
            {
                InvokeNormal(data);
            }
            else
            {
                InvokeFade(data);
            }
        }

        /// <summary>
        /// Sets alpha to 0 immediately. It starts no tween, calls no OnFinish and leaves isInvoking
        /// unchanged.
        /// </summary>
        private void InvokeNormal(VLEffectOperateDisappearData data)
        {
            Color rgb = Target.sharedMaterial.GetColor(CommonDefine.ShaderKeyColor);
            var resColor = new Color(rgb.r, rgb.g, rgb.b, 0);
            Target.sharedMaterial.SetColor(CommonDefine.ShaderKeyColor, resColor);
        }

        private void InvokeFade(VLEffectOperateDisappearData data)
        {
            // The earlier fade is killed so two tweens don't write the same color.
            if (tween != null)
            {
                tween.Kill();
            }
            isInvoking = true;
            // The tween counts an integer from 0 to 100 over data.Time seconds. curAlpha skips
            // updates where the integer hasn't changed, so the color is written at most about 101
            // times.
            ulong alpha = 0;
            ulong curAlpha = 0;
            tween = DOTween.To(() => alpha, x => alpha = x, 100, data.Time)
                .SetEase(Ease.Linear)
                .OnUpdate(() =>
                {
                    if (curAlpha != alpha)
                    {
                        // Maps the count to alpha, so a count of 25 gives 0.75 and 100 gives 0.
                        float resA = (100.0f - alpha) / 100.0f;
                        Color resColor = Target.sharedMaterial.GetColor(CommonDefine.ShaderKeyColor);
                        var color = new Color(resColor.r, resColor.g, resColor.b, resA);

                        Target.sharedMaterial.SetColor(CommonDefine.ShaderKeyColor, color);
                        curAlpha = alpha;
                    }
                })
                .OnComplete(() =>
                {
                    // OnFinish runs only when the fade completes, not when it is killed.
                    isInvoking = false;
                    data.OnFinish();
                });
        }

        public void ReInvoke()
        {
            if (tween != null && !tween.IsPlaying())
            {
                tween.Play();
                isInvoking = true;
            }
        }

        public void PauseInvoke()
        {
            if (tween != null && tween.IsPlaying())
            {
                tween.Pause();
                isInvoking = false;
            }
        }

        public bool IsInvoking()
        {
            return isInvoking;
        }

        /// <summary>
        /// Acts only on a playing tween. A paused tween is left alive and can still be resumed.
        /// </summary>
        public void CancelInvoke()
        {
            if (tween != null && tween.IsPlaying())
            {
                tween.Pause();
                tween.Kill();
                isInvoking = false;
            }
        }

        /// <summary>
        /// Sets alpha to 1 whatever it was before, keeping the RGB values.
        /// </summary>
        public void Reset()
        {
            CancelInvoke();
            if (Target == null)
            {
                return;
            }

            var curColor = Target.sharedMaterial.GetColor(CommonDefine.ShaderKeyColor);
            Color resColor = new Color(curColor.r, curColor.g, curColor.b, 1);
            Target.sharedMaterial.SetColor(CommonDefine.ShaderKeyColor, resColor);
        }
    }
}
