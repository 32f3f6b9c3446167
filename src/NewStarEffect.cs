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
        // The step is sampled once, so the 0.7 s delay assumes the frame time stays roughly
        // constant; if the first frame is long or short, the delay scales with it.
        float deltaTime = Time.deltaTime;
        float t = 0f;

        while (t <= 0.7f)
        {
            t += deltaTime;
            yield return null;
        }
        
        LevelUnlockEffect.gameObject.SetActive(true);
        AudioController.Instance.Play(AudioTag.AudioTagEffect.LevelUnlock);
        LevelUnlockEffect.Play(LevelUnlockAnimation.name, -1, 0f);
        // The extra 0.1 s keeps the object active until the clip has finished its last frame.
        StartCoroutine(DisableEffects(LevelUnlockAnimation.length+0.1f));

    }

    IEnumerator DisableEffects(float waitTime)
    {
        // Unscaled time lets the hide still happen while the game is paused with timeScale at
        // zero.
        float deltaTime = Time.unscaledDeltaTime;
        float t = 0f;
        
        while (t <= waitTime)
        {
            t += deltaTime;
            yield return null;
        }
        LevelUnlockEffect.gameObject.SetActive(false);

    }


}
