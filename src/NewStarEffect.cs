/*
 * Shows a level-unlock animation after a short delay and hides it when the clip ends. PlayEffect
 * starts ShowEffect, which activates the Animator's object, plays a sound and the clip, and then
 * starts DisableEffects to deactivate it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class NewStarEffect : MonoBehaviour
{

    public Animator LevelUnlockEffect;
    public AnimationClip LevelUnlockAnimation;

    public void PlayEffect()
    {
        StartCoroutine(ShowEffect());
    }


    IEnumerator ShowEffect()
    {
        // The 0.7 s delay counts each frame's unscaled delta, so it also runs while time stands still.
        float t = 0f;

        while (t <= 0.7f)
        {
            t += Time.unscaledDeltaTime;
            yield return null;
        }
        
        LevelUnlockEffect.gameObject.SetActive(true);
        AudioController.Instance.Play(AudioTag.AudioTagEffect.LevelUnlock);
        LevelUnlockEffect.Play(LevelUnlockAnimation.name, -1, 0f);
        // Example: a 1.5 s clip keeps the object active for about 1.6 s of unscaled time.
        StartCoroutine(DisableEffects(LevelUnlockAnimation.length+0.1f));

    }

    IEnumerator DisableEffects(float waitTime)
    {
        float t = 0f;
        
        while (t <= waitTime)
        {
            t += Time.unscaledDeltaTime;
            yield return null;
        }
        LevelUnlockEffect.gameObject.SetActive(false);

    }


}
