/*
 * Asset made from the "Flex UI Data" create menu. FlexButton reads the button fields and FlexText
 * reads the text fields. PopUp text takes its font size from HeaderTextFontSize.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(menuName = "Flex UI Data")]
public class FlexUIData : ScriptableObject {

    [Header("Button Details")]
    public Sprite ButtonSprite;
    public ColorBlock ButtonColors;
    public Color TextColor;

    [Header("Header Text Details")]
    public Color HeaderTextColor;
    public int HeaderTextFontSize;

    [Header("Base Text Details")]
    public Color BaseTextColor;
    public int BaseTextFontSize;

    [Header("PopUp Text Details")]
    public Color PopUpTextColor;
}
