/*
 * Styles a Text from the shared skin according to its type. It sets the color, the font size and
 * the best-fit maximum size. It reruns on Awake and, in the editor, on every Update, and does
 * nothing without a skin.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class FlexText : FlexUI {
    public enum TextType
    {
        Header,
        Normal,
        PopUp
    }
    //override flexUI's OnSkinUI method
    //"override"이라는 단어는 '기반메소드를 파생메소드에서 다시 정의한다'는 것을 정의
    // virtual($abstract) + override = 다형성 ( 기반메소드가 virtual이여야 한다)
    protected override void OnSkinUI()
    {
        base.OnSkinUI();
        if (Skin == null)
            return;

        Text text = GetComponent<Text>();
        Debug.Log("皮肤文字=="+ text);
        switch (TextObjectType)
        {
            case TextType.Header:
                text.color = Skin.HeaderTextColor;
                text.fontSize = Skin.HeaderTextFontSize;
                // Limits best-fit resizing to the same size, so auto-sized text never grows past
                // the skin value.
                text.resizeTextMaxSize = Skin.HeaderTextFontSize;
                break;
            case TextType.Normal:
                text.color = Skin.BaseTextColor;
                text.fontSize = Skin.BaseTextFontSize;
                text.resizeTextMaxSize = Skin.BaseTextFontSize;
                break;
            case TextType.PopUp:
                text.color = Skin.PopUpTextColor;
                // PopUp uses its own color but the header font size, because the skin has no PopUp
                // size.
                text.fontSize = Skin.HeaderTextFontSize;
                text.resizeTextMaxSize = Skin.HeaderTextFontSize;
                break;
            default:
                // Only reached by values outside the enum, and then the text is left unchanged.
                return;
        }
    }

    public TextType TextObjectType;
}
