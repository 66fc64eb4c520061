// Stand-in for Prime31.EtceteraAndroidManager: raises the album picker's events, from a hidden
// "EtceteraAndroidManager" object's coroutine on the next frame.
using System;
using System.Collections;
using UnityEngine;

namespace Prime31
{
    public class EtceteraAndroidManager : MonoBehaviour
    {
        private static EtceteraAndroidManager runner;

        public static event Action albumChooserCancelledEvent;

        public static event Action<string> albumChooserSucceededEvent;

        // imagePath null or empty: the user cancelled.
        internal static void AnswerAlbumChooser(string imagePath)
        {
            if (runner == null)
            {
                runner = new GameObject("EtceteraAndroidManager").AddComponent<EtceteraAndroidManager>();
            }
            runner.StartCoroutine(Answer(imagePath));
        }

        private static IEnumerator Answer(string imagePath)
        {
            // The answer always comes one frame after the prompt, not when a user picks or cancels
            // in Android's album dialog.
            yield return null;
            if (string.IsNullOrEmpty(imagePath))
            {
                Action cancelled = albumChooserCancelledEvent;
                if (cancelled != null)
                {
                    cancelled();
                }
            }
            else
            {
                Action<string> succeeded = albumChooserSucceededEvent;
                if (succeeded != null)
                {
                    succeeded(imagePath);
                }
            }
        }
    }
}
