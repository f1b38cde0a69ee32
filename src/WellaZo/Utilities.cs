/*
 * Keeps one Utilities component reachable through Instance, searched for in the scene on first use
 * and cached. Unity's overloaded == makes a destroyed instance count as null, so it is searched
 * for again. Awake supplies a placeholder clip when none was set, and PlayButtonSound plays it at
 * the origin.
 */
using UnityEngine;

namespace WellaZo
{
    public class Utilities : MonoBehaviour
    {
        private static Utilities instance = null;

        /// <summary>
        /// Set in the inspector. Without one, a blank placeholder clip is played.
        /// </summary>
        public AudioClip buttonSound;

        public static Utilities Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<Utilities>();
                }

                return instance;
            }
        }

        void Awake()
        {
            if (buttonSound == null)
            {
                // One sample at 44100 Hz lasts about 23 microseconds.
                buttonSound = AudioClip.Create("ButtonClick", 1, 1, 44100, false);
            }
        }

        public void PlayButtonSound()
        {
            AudioSource.PlayClipAtPoint(buttonSound, Vector3.zero);
        }
    }
}
