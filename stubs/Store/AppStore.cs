// Stand-in for the platform's in-app purchase store that UnityIAPManager buys through: it answers prices, and answers every purchase unpaid unless a test sets PaysForTests.
using System.Collections.Generic;

public static class AppStore
{
    private static readonly Dictionary<string, string> Prices = new Dictionary<string, string>
    {
        { "noads", "$1.99" },
        { "chapter3", "$2.99" },
        { "allcars", "$4.99" },
    };

    public static readonly List<string> Requests = new List<string>();

    /// <summary>
    /// Set only by tests; nothing in the game, the example or the settings sets it.
    /// </summary>
    public static bool PaysForTests { get; set; }

    public static string GetPrice(string productId)
    {
        string price;
        return Prices.TryGetValue(productId, out price) ? price : "$0.99";
    }

    public static bool Purchase(string productId)
    {
        Requests.Add(productId);
        return PaysForTests;
    }
}
