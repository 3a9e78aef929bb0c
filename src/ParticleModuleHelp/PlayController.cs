/*
 * Plays a group of Unity particle systems a set number of times and forwards play, pause and stop
 * to every VLEffectOperateComponent under this object. The group is the system on this object plus
 * those returned for its children. Awake collects the systems and sets one pass's length from the
 * longest of them, then stops them and hides the object. While the state is Play, FixedUpdate adds
 * fixed time. When a pass's length is exceeded, the pass count rises and either another pass
 * starts or Stop resets everything and deactivates the object. Set Times before calling Play.
 */
using System.Collections.Generic;
using UnityEngine;
using CYBEVIO.EffectCore;

namespace CYBEVIO.EffectCore.ParticleModuleHelp
{
    public enum PlayState
    {
        Play,
        Pause,
        Stop
    }

    public class PlayController : MonoBehaviour
    {
        /// <summary>
        /// Fixed-time seconds elapsed in the current pass. StopParticle sets it back to 0, and it
        /// only grows while the state is Play.
        /// </summary>
        private float PlayTime;
        /// <summary>
        /// Length of one pass in seconds. It keeps 1000 when no collected system yields a positive
        /// length.
        /// </summary>
        private float mSingleTime = 1000f;
        /// <summary>
        /// Passes finished since the last Stop.
        /// </summary>
        private int playedTimes = 0;
        private PlayState mState = PlayState.Stop;
        private List<ParticleSystem> particleList;

        /// <summary>
        /// Number of passes to play before stopping. A value of 0 or 1 both give a single pass.
        /// </summary>
        private int mTimes;

        public PlayState State
        {
            get
            {
                return mState;
            }
        }

        public int Times
        {
            get
            {
                return mTimes;
            }
            set
            {
                mTimes = value;
            }
        }

        /// <summary>
        /// Called from Awake, so the list is built once. Systems added to the hierarchy later are
        /// not picked up.
        /// </summary>
        void Init()
        {
            var particle = this.gameObject.GetComponent<ParticleSystem>();

            particleList = new List<ParticleSystem>();

            if (particle != null)
            {
                particleList.Add(particle);
            }

            var particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
            if (particles != null)
            {
                particleList.AddRange(particles);
            }

            SetSingleTime();

            StopParticle();

            // The object starts hidden until Play activates it. FixedUpdate does not run while the
            // object is inactive.
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Takes the largest duration plus start delay plus start lifetime over the list. For
        /// example, systems of 2+0.5+1.5 = 4 and 3+0+0.5 = 3.5 give a pass length of 4.
        /// </summary>
        private void SetSingleTime()
        {
            float newMax = 0;
            if (particleList != null)
            {
                foreach (ParticleSystem ps in particleList)
                {
                    float length = ps.main.duration + ps.main.startDelayMultiplier + ps.main.startLifetimeMultiplier;
                    if (length > newMax)
                    {
                        newMax = length;
                    }
                }
            }

            if (newMax > 0)
            {
                mSingleTime = newMax;
            }
        }

        void Awake()
        {
            Init();
        }
        
        void FixedUpdate()
        {
            if (mState == PlayState.Play)
            {
                PlayTime += Time.fixedDeltaTime;
            }
            // Runs in every state. Stop and StopParticle zero PlayTime, so a finished pass is not
            // counted twice.
            CheckOneFinish();
        }

        private void CheckOneFinish()
        {
            if (PlayTime > mSingleTime)
            {
                playedTimes++;
                // With Times = 3, the first two finished passes replay and the third stops. That
                // makes three passes in all.
                if (playedTimes < mTimes)
                {
                    // StopParticle zeroes PlayTime and rewinds each system, so the next pass
                    // starts from time 0.
                    StopParticle();
                    Play();
                }
                else
                {
                    Stop();
                }
            }
        }

        /// <summary>
        /// The same length formula as SetSingleTime, applied to one system. It returns 0 for a null
        /// system.
        /// </summary>
        private float ParticleSystemLength(ParticleSystem particle)
        {
            float time = 0;
            if (particle != null)
            {
                time = particle.main.duration + particle.main.startDelayMultiplier + particle.main.startLifetimeMultiplier;
            }

            return time;
        }

        private void StopParticle()
        {
            mState = PlayState.Stop;
            PlayTime = 0;
            if (particleList != null)
            {
                foreach (ParticleSystem ps in particleList)
                {
                    // Simulate with its default restart rewinds the system to its start. Children
                    // are passed false because they are already in the list.
                    ps.Simulate(0, false);
                    ps.Stop(false);
                }
            }
        }

        private void EffectCorePause()
        {
            VLEffectOperateComponent[] components = this.gameObject.GetComponentsInChildren<VLEffectOperateComponent>();

            for (int i = 0; i < components.Length; i++)
            {
                components[i].PauseInvoke();
            }
        }

        private void EffectCoreRePlay()
        {
            VLEffectOperateComponent[] components = this.gameObject.GetComponentsInChildren<VLEffectOperateComponent>();

            for (int i = 0; i < components.Length; i++)
            {
                components[i].ReInvoke();
            }
        }

        private void EffectCoreStop()
        {
            VLEffectOperateComponent[] components = this.gameObject.GetComponentsInChildren<VLEffectOperateComponent>();

            for (int i = 0; i < components.Length; i++)
            {
                components[i].ResetEffect();
            }
        }

        /// <summary>
        /// Activates the object, then starts each system in the list and resumes the effect
        /// components. It is also used to resume after Pause.
        /// </summary>
        public void Play()
        {
            this.gameObject.SetActive(true);
            mState = PlayState.Play;
            if (particleList != null)
            {
                foreach (ParticleSystem ps in particleList)
                {
                    if (ps)
                    {
                        // On resume, a non-looping system whose own length has already passed in
                        // this pass is left stopped. For example, a 1 s system is skipped when
                        // PlayTime is 1.2.
                        if (!ps.main.loop && PlayTime >= ParticleSystemLength(ps))
                        {
                            continue;
                        }
                        ps.Play(false);
                    }
                }
            }

            EffectCoreRePlay();
        }

        /// <summary>
        /// PlayTime stops growing, because FixedUpdate only counts while the state is Play.
        /// </summary>
        public void Pause()
        {
            mState = PlayState.Pause;
            if (particleList != null)
            {
                foreach (ParticleSystem ps in particleList)
                {
                    ps.Pause(false);
                }
            }
            EffectCorePause();
        }

        /// <summary>
        /// Resets the pass count so the next Play starts a fresh run of Times passes.
        /// </summary>
        public void Stop()
        {
            playedTimes = 0;
            StopParticle();
            EffectCoreStop();
            this.gameObject.SetActive(false);
        }
    }
}
