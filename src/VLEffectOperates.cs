/*
 * Runtime behaviours for two operate kinds on renderers, plus the data object passed to an appear
 * operate. Each behaviour binds to a Renderer through SetTarget, accepting it only when its shared
 * material uses CommonDefine.ShaderType. Invoke then applies a value to that material's colour
 * property. The appear behaviour can fade alpha from 0 to 1 with a DOTween tween, which
 * PauseInvoke, ReInvoke and CancelInvoke control. The colour behaviour applies at once and treats
 * those calls as no-ops.
 */
using UnityEngine;
using System;
using DG.Tweening;
using CYBEVIO.ParticleEffect.Utility;
namespace CYBEVIO.EffectCore
{
    //出现操作 数据
    public class VLEffectOperateAppearData
    {
        public AppearType Type;
        public float Time;
        /// <summary>
        /// Optional callback; OnFinish does nothing without it. Only the fade path calls it, when
        /// the tween completes.
        /// </summary>
        private Action OnInvokeFinish;
        public VLEffectOperateAppearData(AppearType type,float time, Action onInvokeFinish = null)
        {
            Type = type;
            Time = time;
            OnInvokeFinish = onInvokeFinish;
        }
        public void OnFinish()
        {
            if (OnInvokeFinish != null)
            {
                OnInvokeFinish();
            }
        }
    }
    //出现操作 显示行为
    public class VLEffectOperateAppear_Render : IVLEffectOperate
    {
        private Renderer Target;
        private Tween tween;
        private bool isInvoking;
        /// <summary>
        /// target must be a GameObject. If it has no Renderer, no material, or a material with
        /// another shader, Target stays null and every later Invoke returns at once.
        /// </summary>
        public void SetTarget(object target)
        {
            Renderer targetRenderer = (target as GameObject).GetComponent<Renderer>();
            if (targetRenderer && (targetRenderer.sharedMaterial != null) && (targetRenderer.sharedMaterial.shader.name == CommonDefine.ShaderType))
            {
                Target = targetRenderer;
            }
        }

        public void Invoke(object value)
        {
            if (Target == null || value == null)
            {
                return;
            }
            // The exact type check means any other value, even a subclass of the data type, is
            // ignored without notice.
            if (value.GetType() != typeof(VLEffectOperateAppearData))
            {
                return;
            }
            VLEffectOperateAppearData data = value as VLEffectOperateAppearData;
            if (data.Type == AppearType.Normal)
            {
                InvokeNormal(data);
            }
            else
            {
                InvokeFade(data);
            }
        }

        /// <summary>
        /// Normal appearance sets alpha to 1 at once and keeps RGB; data.Time is unused and
        /// OnFinish is not called on this path. The change is made on sharedMaterial, so every
        /// renderer sharing the material shows it.
        /// </summary>
        private void InvokeNormal(VLEffectOperateAppearData data)
        {
            Color nowColor = Target.sharedMaterial.GetColor(CommonDefine.ShaderKeyColor);
            Color resColor = new Color(nowColor.r, nowColor.g, nowColor.b, 1f);
            Target.sharedMaterial.SetColor(CommonDefine.ShaderKeyColor, resColor);
        }

        private void InvokeFade(VLEffectOperateAppearData data)
        {
            // Killing without completing means the earlier fade's OnComplete, and so its finish
            // callback, never fires.
            if (tween != null)
            {
                tween.Kill(false);
            }
            isInvoking = true;
            // The tween drives a whole-number percentage from 0 to 100 over data.Time seconds at
            // linear speed. For example, with Time 3, about one second in, alpha is near 33 and
            // the material alpha near 0.33.
            ulong alpha = 0;
            ulong curAlpha = 0;
            tween = DOTween.To(()=>alpha,x=>alpha=x,100,data.Time).SetEase(Ease.Linear)
            .OnUpdate(delegate ()
            {
                // The colour is written only when the percentage changes, so there are at most
                // about a hundred writes. Since curAlpha starts at 0, the material keeps its old
                // alpha until the first step to 0.01.
                if (curAlpha != alpha)
                {
                    float temp = alpha / 100f;
                    // RGB is read fresh on every write, so colour changes made meanwhile by
                    // another operate are kept.
                    Color resColor = Target.sharedMaterial.GetColor(CommonDefine.ShaderKeyColor);
                    Color tempColor = new Color(resColor.r, resColor.g, resColor.b, temp);
                    Target.sharedMaterial.SetColor(CommonDefine.ShaderKeyColor, tempColor);
                    curAlpha = alpha;
                }

            })
            .OnComplete(delegate ()
            {
                isInvoking = false;
                data.OnFinish();

            });
        }
        public void ReInvoke()
        {
            // Resumes only a tween that exists and is not playing, such as one paused by
            // PauseInvoke.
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

        public void CancelInvoke()
        {
            // Acts only on a running tween; a paused one is left in place. Killing without
            // completion skips OnFinish.
            if (tween != null && tween.IsPlaying())
            {
                tween.Pause();
                tween.Kill(false);
                isInvoking = false;
            }
            
        }

        public void Reset()
        {
            // After stopping any running fade, the material is left at full alpha, the same state
            // Normal appearance gives.
            CancelInvoke();
            if (Target == null)
            {
                return;
            }
            Color nowColor = Target.sharedMaterial.GetColor(CommonDefine.ShaderKeyColor);
            Color resColor = new Color(nowColor.r, nowColor.g, nowColor.b, 1f);
            Target.sharedMaterial.SetColor(CommonDefine.ShaderKeyColor, resColor);
        }
    }
    //颜色操作 显示行为
    public class VLEffectOperateColor_Render : IVLEffectOperate
    {
        private Renderer Target;
        public void SetTarget(object target)
        {
            Renderer targetRenderer = (target as GameObject).GetComponent<Renderer>();
            if (targetRenderer && (targetRenderer.sharedMaterial != null) && (targetRenderer.sharedMaterial.shader.name == CommonDefine.ShaderType))
            {
                Target = targetRenderer;
            }
        }

        public void ReInvoke() {}

        public void Invoke(object value)
        {
            if (Target == null || value == null)
            {
                return;
            }
            // Only a boxed Color is accepted. The whole colour, alpha included, replaces the
            // colour property on the shared material.
            if (value.GetType() != typeof(Color))
            {
                return;
            }
            Color data = (Color)value;
            Target.sharedMaterial.SetColor(CommonDefine.ShaderKeyColor, data);
        }

        /// <summary>
        /// The colour is applied instantly, so there is nothing to pause, resume or cancel, and
        /// IsInvoking always reports false.
        /// </summary>
        public void PauseInvoke() { }
        public bool IsInvoking() { return false; }
        public void CancelInvoke() { }

        public void Reset() {}
    }

}
