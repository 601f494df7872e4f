using System;
using System.Collections;
using UnityEngine;

namespace ObnoNex.RewardsSystem.Rewards
{
    /// <summary>
    /// The chest model of the rewards popup: enters (then the popup may go on), glows until tapped,
    /// opens with particles and disappears, each step an animator trigger.
    /// </summary>
    public class RewardChestController : MonoBehaviour
    {
        [Header("References")]
        public Animator animator;
        public GameObject glow;
        public ParticleSystem openParticles;

        [Header("Settings")]
        /// <summary>
        /// Seconds of the enter animation before the enter callback.
        /// </summary>
        public float enterTime = 1f;

        private void Awake()
        {
            if (animator == null)
            {
                animator = GetComponentInChildren<Animator>();
            }
        }

        public void EnterChest(Action callback)
        {
            SetTrigger("Enter");
            if (glow != null)
            {
                glow.SetActive(true);
            }
            StartCoroutine(WaitAndCall(enterTime, callback));
        }

        public void OpenChest()
        {
            SetTrigger("Open");
        }

        public void StopGlow()
        {
            if (glow != null)
            {
                glow.SetActive(false);
            }
        }

        public void PlayOpenParticles()
        {
            if (openParticles != null)
            {
                openParticles.Play();
            }
        }

        public void Disappear()
        {
            StopGlow();
            SetTrigger("Disappear");
        }

        private void SetTrigger(string trigger)
        {
            if (animator != null)
            {
                animator.SetTrigger(trigger);
            }
        }

        private IEnumerator WaitAndCall(float seconds, Action callback)
        {
            if (seconds > 0f)
            {
                yield return new WaitForSeconds(seconds);
            }
            if (callback != null)
            {
                callback();
            }
        }
    }
}
