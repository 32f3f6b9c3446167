using System;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// Saved progress of one track. Merges keep the better value: the lower best time, flags OR-ed.
/// </summary>
public class SceneStorage
{
    private float _bestTime;
    public bool NoHit;
    public bool DevBeaten;

    /// <summary>
    /// Records a finished time; the best is kept, so a slower time never replaces a faster one.
    /// </summary>
    public float BestTime
    {
        set
        {
            if (_bestTime <= 0f || (value > 0f && value < _bestTime))
            {
                _bestTime = value;
            }
        }
    }

    /// <summary>
    /// 0 or less means never finished.
    /// </summary>
    public float GetBestTime()
    {
        return _bestTime;
    }

    public string ToJson(bool full)
    {
        return Json.Serialize(new Dictionary<string, object>
        {
            { "BestTime", _bestTime }, { "NoHit", NoHit }, { "DevBeaten", DevBeaten }
        });
    }

    public void FromJson(Dictionary<string, object> data, bool full)
    {
        object value;
        if (data.TryGetValue("BestTime", out value))
        {
            BestTime = Convert.ToSingle(value);
        }
        NoHit |= data.TryGetValue("NoHit", out value) && Convert.ToBoolean(value);
        DevBeaten |= data.TryGetValue("DevBeaten", out value) && Convert.ToBoolean(value);
    }

    public string ToCloudString()
    {
        return ToJson(true);
    }

    public void FromCloudString(string data)
    {
        FromJson(Json.Deserialize(data) as Dictionary<string, object>, true);
    }
}
