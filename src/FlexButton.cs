/*
 * Applies the shared skin to a Button. FlexUI calls this on Awake and, in the editor, on every
 * Update. With no skin it does nothing. Otherwise it switches the button to color tinting, uses
 * the skin's colors, gives text and icon the skin text color, and swaps the sprite.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class FlexButton : FlexUI {
    //override flexUI's OnSkinUI method
    //"override"이라는 단어는 '기반메소드를 파생메소드에서 다시 정의한다'는 것을 정의
    // virtual($abstract) + override = 다형성 ( 기반메소드가 virtual이여야 한다)
    protected override void OnSkinUI()
    {
        base.OnSkinUI();
        if (Skin == null)
            return;

        _button = GetComponent<Button>();
        // Forcing ColorTint is what makes the ColorBlock assigned next actually take effect.
        _button.transition = Selectable.Transition.ColorTint;
        _button.colors = Skin.ButtonColors;

        if (ButtonText != null && ButtonText.Length > 0)
        {
            for (int i = 0; i < ButtonText.Length; i++)
            {
                var text = ButtonText[i];
                // Null entries are skipped, so array slots can be left empty.
                if (text != null)
                {
                    text.color = Skin.TextColor;
                }
            }
        }

        if (Icon != null)
        {
            Icon.color = Skin.TextColor;
        }

        if (ButtonImage != null)
        {
            ButtonImage.sprite = Skin.ButtonSprite;
        }
    }

    public Image ButtonImage;
    public Image Icon;
    public Text[] ButtonText;
    private Button _button;
}
