/*
 * Sends a named audio event when the object starts, optionally after startDelay and repeating, and
 * can send a matching stop when the object is destroyed. 3D sends target the attached AudioSource
 * if there is one, else the GameObject; non-3D sends go out as plain PLAY or STOP events.
 */
using UnityEngine;
using System.Collections;

namespace ObnoNex.Audio
{
    public class AudioSourceEventSender : MonoBehaviour
    {
        [Header("3D Sound Event Name")]
        [Space(5f)]
        public string eventName;
        public float startDelay;
        public bool playOnStart = true;
        public bool loop;
        public bool stopOnDestry;
        public bool sendAs3DSound;
        private AudioSource audioSource;

        void Awake()
        {
            // Cached in Awake so SendEvent and OnDestroy can choose between the AudioSource and
            // GameObject overloads; it is null when no AudioSource is attached.
            this.audioSource = this.GetComponent<AudioSource>();
        }
        // Use this for initialization
        void Start()
        {
            if (this.playOnStart)
            {
                this.StartCoroutine(this.SendDelayed());
            }
        }

        void OnDestroy()
        {
            // Stops the send loop before any stop event is sent.
            this.StopAllCoroutines();

            if(this.stopOnDestry)
            {
                if (this.sendAs3DSound)
                {
                    if (this.audioSource != null)
                    {
                        // 3D stops are sent as a separate event named eventName + "_Stop", e.g.
                        // "Engine" → "Engine_Stop".
                        AudioEventsBroadcaster.Send3DAudioEvent(this.eventName+"_Stop", this.audioSource);
                    }
                    else
                    {
                        AudioEventsBroadcaster.Send3DAudioEvent(this.eventName + "_Stop", this.gameObject, MasterSoundManager.EventOption.PLAY);
                    }
                }
                else
                {
                    // Non-3D stops reuse eventName with the STOP option.
                    AudioEventsBroadcaster.SendAudioEvent(this.eventName, MasterSoundManager.EventOption.STOP);
                }
            }
        }

        private void SendEvent()
        {
            if (this.sendAs3DSound)
            {
                if (this.audioSource != null)
                {
                    AudioEventsBroadcaster.Send3DAudioEvent(this.eventName, this.audioSource);
                }
                else
                {
                    AudioEventsBroadcaster.Send3DAudioEvent(this.eventName, this.gameObject, MasterSoundManager.EventOption.PLAY);
                }
            }
            else
            {
                AudioEventsBroadcaster.SendAudioEvent(this.eventName, MasterSoundManager.EventOption.PLAY);
            }
        }

        /// <summary>
        /// Each pass waits startDelay, sends, and if loop is set starts a fresh coroutine. A
        /// looping sender therefore repeats every startDelay seconds until it is destroyed or loop
        /// is cleared.
        /// </summary>
        private IEnumerator SendDelayed()
        {
            yield return new WaitForSeconds(this.startDelay);
            this.SendEvent();

            if(this.loop)
            {
                this.StartCoroutine(this.SendDelayed());
            }
        }
    }
}
