/*
 * Controls an options menu with two sub-panels, audio and extra, and shows at most one of them.
 * Both start hidden on enable. EnableItem picks one by id, with a sound and optional haptic
 * feedback. CloseAll hides both and pops the panel from CustomInputController.
 */
using UnityEngine;


public class OptionsMenu : MonoBehaviour
{
    public GameObject AudioObject;
    public GameObject ExtraObject;
    
    private void OnEnable()
    {
        AudioObject.SetActive(false);
        ExtraObject.SetActive(false);

    }

    public void CloseAll()
    {
        AudioObject.SetActive(false);
        ExtraObject.SetActive(false);
        CustomInputController.Instance.PopPanel();
    }

    public void EnableItem(int id)
    {
        AudioObject.SetActive(false);
        ExtraObject.SetActive(false);
        AudioController.Instance.Play(AudioTag.AudioTagEffect.Button);

        if (SettingsController.Instance.Haptics)
        {
            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Medium);
        }

        // Id 2 shows the audio panel and id 3 the extra panel, each after first deactivating the
        // other panel's MenuPanel. Any other id leaves both hidden.
        switch (id)
        {
                case 2:
                    {
                        ExtraObject.GetComponent<MenuPanel>().Activate(false);
                        AudioObject.SetActive(true);
                        AudioObject.GetComponent<MenuPanel>().Activate(true);
                    }
                    break;
                case 3:
                {
                    AudioObject.GetComponent<MenuPanel>().Activate(false);
                    ExtraObject.SetActive(true);
                    ExtraObject.GetComponent<MenuPanel>().Activate(true);
                }
                break;

            }
    }
}
