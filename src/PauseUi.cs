/*
 * Fills the pause screen with the current race's name and its best and target times whenever the
 * screen is enabled. The name comes from SceneLoader's current race, and a known English
 * VisibleName is swapped for a Chinese label. The best time comes from the race's storage and the
 * three targets from the race itself. Any time of zero or less shows a dash instead of a formatted
 * time.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseUi : MonoBehaviour
{
    public Text RaceName;
    public Text BestTime;
    public Text Target1;
    public Text Target2;
    public Text Target3;

    void OnEnable()
    {
        // Without a loader or a current race the method returns before touching any text, so the
        // fields keep whatever they showed last.
        if (SceneLoader.Instance == null || SceneLoader.Instance. Current == null)
        {
            return;
        }
        
        // The name is written first and then compared with each English key in turn, and a match
        // overwrites it with the Chinese label. No label equals any key, so once a name is
        // replaced no later check matches it. A name missing from the list stays in English as
        // given.
        RaceName.text = SceneLoader.Instance.Current.VisibleName;
        if (RaceName.text == "Snow"){RaceName.text = "雪";}
        if (RaceName.text == "Ice"){RaceName.text = "冰";}
        if (RaceName.text == "Slope"){RaceName.text = "坡";}
        if (RaceName.text == "Underpass"){RaceName.text = "地下通道";}
        if (RaceName.text == "Hollow"){RaceName.text = "中空";}
        if (RaceName.text == "Cold"){RaceName.text = "冷";}
        if (RaceName.text == "Snowman"){RaceName.text = "雪人";}
        if (RaceName.text == "Downhill"){RaceName.text = "下坡";}
        if (RaceName.text == "Freeze"){RaceName.text = "冻结";}
        if (RaceName.text == "Trapdoor"){RaceName.text = "活板门";}
        if (RaceName.text == "Sharpener"){RaceName.text = "卷笔刀";}
        if (RaceName.text == "Undercup"){RaceName.text = "杯底";}
        if (RaceName.text == "Train"){RaceName.text = "培养";}
        if (RaceName.text == "Trainee"){RaceName.text = "实习生";}
        if (RaceName.text == "U-Turns"){RaceName.text = "掉头";}
        if (RaceName.text == "Angle"){RaceName.text = "角度";}
        if (RaceName.text == "AngleToo"){RaceName.text = "角度太";}
        if (RaceName.text == "DonutX"){RaceName.text = "甜甜圈";}
        if (RaceName.text == "Switchboard"){RaceName.text = "总机";}
        if (RaceName.text == "Dropnot"){RaceName.text = "上升";}
        if (RaceName.text == "Sharpener"){RaceName.text = "卷笔刀";}
        if (RaceName.text == "Undercup"){RaceName.text = "杯底";}
        if (RaceName.text == "Train"){RaceName.text = "培养";}
        if (RaceName.text == "Trainee"){RaceName.text = "实习生";}
        if (RaceName.text == "U-Turns"){RaceName.text = "掉头";}
        if (RaceName.text == "Angle"){RaceName.text = "角度";}
        if (RaceName.text == "AngleToo"){RaceName.text = "角度太";}
        if (RaceName.text == "DonutX"){RaceName.text = "甜甜圈";}
        if (RaceName.text == "Switchboard"){RaceName.text = "总机";}
        if (RaceName.text == "Dropnot"){RaceName.text = "上升";}
        if (RaceName.text == "Welcome!"){RaceName.text = "欢迎！";}
        if (RaceName.text == "Best Curve"){RaceName.text = "最佳曲线";}
        if (RaceName.text == "Twirls"){RaceName.text = "旋转";}
        if (RaceName.text == "Collect"){RaceName.text = "收藏";}
        if (RaceName.text == "Around"){RaceName.text = "周围";}
        if (RaceName.text == "Half Eight"){RaceName.text = "半八";}
        if (RaceName.text == "Slopes"){RaceName.text = "连续下坡";}
        if (RaceName.text == "Shorts"){RaceName.text = "短裤";}
        if (RaceName.text == "Plenty"){RaceName.text = "大量";}
        if (RaceName.text == "Drifty"){RaceName.text = "飘浮";}
        if (RaceName.text == "Eighties"){RaceName.text = "八十年代";}
        if (RaceName.text == "Passage"){RaceName.text = "通道";}
        if (RaceName.text == "Bridges"){RaceName.text = "桥梁";}
        if (RaceName.text == "Switchback"){RaceName.text = "回切";}
        if (RaceName.text == "Seesaw"){RaceName.text = "跷跷板";}
        if (RaceName.text == "Drop"){RaceName.text = "下降";}
        if (RaceName.text == "Gates"){RaceName.text = "盖茨";}
        if (RaceName.text == "De loop"){RaceName.text = "德循环";}
        if (RaceName.text == "BigWheel"){RaceName.text = "巨轮";}
        if (RaceName.text == "UpDown"){RaceName.text = "上下";}
        if (RaceName.text == "Xing"){RaceName.text = "兴";}
        if (RaceName.text == "ZigZag"){RaceName.text = "之字形";}
        if (RaceName.text == "ZigZag2"){RaceName.text = "之字形2";}
        if (RaceName.text == "ZigZag3"){RaceName.text = "之字形3";}
        if (RaceName.text == "Hole in 1"){RaceName.text = "1洞";}
        if (RaceName.text == "Champion"){RaceName.text = "冠军";}
        if (RaceName.text == "Beyond"){RaceName.text = "超越";}
        if (RaceName.text == "Woods"){RaceName.text = "树木";}
        if (RaceName.text == "Woods2"){RaceName.text = "树木2";}
        if (RaceName.text == "Rampy"){RaceName.text = "兰皮";}
        if (RaceName.text == "Longhaul"){RaceName.text = "长途";}
        
        // A result of zero or below counts as no time, so 0 displays as "-" and is never passed to
        // Utils.FormatTime.
        float time = SceneLoader.Instance.Current.Storage.GetBestTime();
        // The format string only inserts the chosen value, so the text is either the dash or
        // exactly what Utils.FormatTime returns.
        BestTime.text = string.Format("{0}", time <= 0f
            ? "-"
            : Utils.FormatTime(time));

        // The same rule is reused for each target through the one local variable. For example, a
        // Target1 of 45.2 is formatted, while 0 shows a dash.
        time = SceneLoader.Instance.Current.Target1;
        Target1.text = string.Format("{0}", time <= 0f
            ? "-"
            : Utils.FormatTime(time));

        time = SceneLoader.Instance.Current.Target2;
        Target2.text = string.Format("{0}", time <= 0f
            ? "-"
            : Utils.FormatTime(time));

        // Each label is set on its own, so a target of zero only turns its own text into a dash.
        time = SceneLoader.Instance.Current.Target3;
        Target3.text = string.Format("{0}", time <= 0f
            ? "-"
            : Utils.FormatTime(time));
    }

}
