/*
 * Drives one entry in a track list: it opens the linked leaderboard, shows the player's rank, and
 * plays a delayed unlock effect. PlayUnlockEffect shows the lock and arms a 0.5 s countdown. When
 * that countdown runs out, Update starts the effect and a coroutine that hides the lock and then
 * the effect. On Start it writes each child's name and index to the log.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MenuTrackItem : MonoBehaviour
{
    public Text             TrackNumber;
    public Text             TrackName;
    public Text             TrackBestTime;
    public Button           TrackButton;
    public RawImage         TrackImage;
    public GameObject       Star1;
    public GameObject       Star2;
    public GameObject       Star3;
    public GameObject       LockObject;
    public StarGateItem     StarGateItem;
    public GameObject       LeaderboardObject;
    public Text             RankintText;
    public GameObject       CollectableTrackObject;
    public GameObject       DevGhostObject;

    public Animator         LevelUnlockEffect;
    public AnimationClip    LevelUnlockAnimation;

    [HideInInspector]
    public int              LeaderboardId;

    /// <summary>
    /// Seconds left before the unlock effect starts. A value of zero or less means idle.
    /// </summary>
    private float           _playEffect;

    public void ButtonOpenGameCenter()
    {
        if (LeaderboardId > 0)
        {
            GameCenter.Instance.ShowLeaderboardsUI(LeaderboardId);
        }
    }

    public void SetScore(int rank)
    {
        // A rank of zero or less leaves the current text unchanged. A rank of 5 is shown as "#5".
        if (rank <= 0)
        {
            return;
        }

        RankintText.text = string.Format("#{0}", rank);
    }

    void Update()
    {
        if (_playEffect <= 0f)
        {
            return;
        }

        _playEffect -= Time.deltaTime;
        // This fires only on the frame the countdown crosses zero. The cleanup waits for the clip
        // length plus 0.1 s.
        if (_playEffect <= 0f)
        {
            LevelUnlockEffect.gameObject.SetActive(true);
            AudioController.Instance.Play(AudioTag.AudioTagEffect.LevelUnlock);
            LevelUnlockEffect.Play(LevelUnlockAnimation.name, -1, 0f);            
            StartCoroutine(DisableEffects(LevelUnlockAnimation.length + 0.1f));
        }
    }

    /// <summary>
    /// Passing false also cancels any pending effect, so a list refresh can drop an unlock that was
    /// armed earlier.
    /// </summary>
    public void PlayUnlockEffect(bool play)
    {
        if (play)
        {
            _playEffect = 0.5f;
            LockObject.SetActive(true);
        }
        else
        {
            _playEffect = 0f;
            LockObject.SetActive(false);
        }
    }

    IEnumerator DisableEffects(float waitTime)
    {
        float timer = 0f;
        // The lock hides after about a third of the wait. The effect hides after about two thirds
        // more, so the total is roughly the full wait. Both count each frame's delta.
        while (timer <= waitTime * .33f)
        {
            timer += Time.deltaTime;
            yield return null;
        }

        LockObject.SetActive(false);

        timer = 0f;
        while (timer <= waitTime * .66f)
        {
            timer += Time.deltaTime;
            yield return null;
        }

        LevelUnlockEffect.gameObject.SetActive(false);
    }

    public void Start() {
        // Children with the names "Title", "Text" or "text" must have a Text component, because
        // its text is logged without a null check.
        Transform[] transforms = gameObject.transform.GetComponentsInChildren<Transform>();
        for (int i = 0; i < transforms.Length; i++) {
            Debug.Log("单个地图=" + transforms[i].name + "=i=" +  i);
            if (transforms[i].name == "Title") {
                Debug.Log( transforms[i].GetComponent<Text>().text);
            }
             if (transforms[i].name == "Text") {
                Debug.Log( transforms[i].GetComponent<Text>().text);
            }
            if (transforms[i].name == "text") {
                Debug.Log( transforms[i].GetComponent<Text>().text);
            }
        }
    }
}
