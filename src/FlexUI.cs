using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs in edit mode so skin changes show in the editor without playing.
/// </summary>
[ExecuteInEditMode]
public class FlexUI : MonoBehaviour {

    public FlexUIData Skin;

    //virtual은 파생 클래스에서 재정의 할 수 있는 기반클래스의 멤버를 정의하는 중요한 ##다형성 ##은닉 정의함
    protected virtual void OnSkinUI()
    {

    }

    public virtual void Awake()
    {
        OnSkinUI();
    }

    public virtual void Update()
    {
        // Reapplies the skin each frame in the editor only, so asset edits show live.
        if(Application.isEditor)
            OnSkinUI();
    }
}
