// Stand-in for the Ricimi GUI pack (Ricimi.Popup): Open() shows the pop-up and plays "Open"; Close() plays "Close" and hides it when that ends.
using System.Collections;
using UnityEngine;

namespace Ricimi
{
    public class Popup : MonoBehaviour
    {
        // Length of the "Close" animation in unscaled seconds; the pop-up stays up (and updating) until it ends.
        private const float CloseTime = 0.3f;

        public void Open()
        {
            StopAllCoroutines();
            gameObject.SetActive(true);
            Play("Open");
        }

        public void Close()
        {
            StopAllCoroutines();
            Play("Close");
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(Hide());
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        private IEnumerator Hide()
        {
            for (float t = 0f; t < CloseTime; t += Time.unscaledDeltaTime)
            {
                yield return null;
            }
            gameObject.SetActive(false);
        }

        private void Play(string state)
        {
            var animator = GetComponent<Animator>();
            if (animator != null)
            {
                animator.Play(state);
            }
        }
    }
}
