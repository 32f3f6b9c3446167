using System.Linq;
using ProBuilder2.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Level tools and the nearest-face demo, in the tracks loaded through the start.</summary>
public class LevelToolsTests
{
    [Fact]
    public void J26_LevelToolsMergeTilesDrawGizmosAndPlaceTheQuad()
    {
        using var p = RaceTests.Race(1);
        // Removed at play.
        Assert.Null(GameObject.Find("EmptyTile"));
        // Rows "###A##" and "##.###": an ARC tile and a gap end a run; the runs after them reach the row's end.
        Assert.EndsWith("Tile00: new box center (1.0, 0.0, 0.0) size (3.0, 1.0, 1.0)\nTile04: new box center (0.5, 0.0, 0.0) size (2.0, 1.0, 1.0)\n"
            + "Tile10: new box center (0.5, 0.0, 0.0) size (2.0, 1.0, 1.0)\nTile13: new box center (1.0, 0.0, 0.0) size (3.0, 1.0, 1.0)\n10 boxes removed\n",
            p.Do("editor Tiles GenerateColliders"));
        Assert.NotNull(GameObject.Find("Tile03").GetComponent<BoxCollider>());
        Assert.True(GameObject.Find("Tile04").GetComponent<Rigidbody>().isKinematic);

        Assert.Contains("LeftLimit=-20 RightLimit=16 CamLeftLimit=-6 CamRightLimit=2", p.Do("editor Track01 CalculateLimits"));
        // Only the level tools' steps: no other part of the game is reached from the editor command.
        Assert.Equal("no UnlockAllCars on CarModifier\n", p.Do("editor CarModifier UnlockAllCars"));
        Assert.Equal("Cube at (0.0, -0.5, 10.0) size (12.0, 1.0, 40.0) RGBA(0.000, 0.000, 1.000, 0.250)\n", p.Do("gizmos Ground"));
        Assert.Contains("WireCube at (30.0, 1.0, 6.0) size (1.0, 1.0, 1.0)", p.Do("gizmos Cube"));
        Assert.StartsWith("Sphere at (0.0, 0.2, 1.0) radius 0.25 RGBA(0.000, 0.000, 1.000", p.Do("gizmos Gate0"));

        // The post-effect quad sits just past the near plane of the track camera (started at z -5), filling its view.
        Assert.StartsWith("PostQuad: on at (0.0, 3.0, -4.6)", p.Do("show PostQuad"));
        var scale = GameObject.Find("PostQuad").transform.localScale;
        Assert.Equal(Camera.main.aspect, scale.x / scale.y, 3);

        // Skins on the menu's button and header.
        var menu = Host.Roots.Single(r => r.name == "Menu");
        Assert.Equal(new Color(1, 0.8f, 0, 1), menu.GetComponentsInChildren<FlexButton>(true)[0].ButtonText[0].color);
        var header = menu.GetComponentsInChildren<FlexText>(true)[0].GetComponent<Text>();
        Assert.Equal(48, header.fontSize);
        Assert.Equal(new Color(1, 1, 1, 1), header.color);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PostQuadSwitchesOffWithoutPostEffects()
    {
        using var p = new Play();
        Object.FindObjectOfType<IOSPostEffects>().UseIOSPostEffects = false;
        p.Do("press Play", "wait 0.3", "press Chapter1", "wait 0.3", "press Track");
        RaceTests.Until(p, () => UIController.Instance != null);
        Assert.StartsWith("PostQuad: off", p.Do("show PostQuad"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void J27_TheFaceUnderTheWanderingPointTurnsBlue()
    {
        using var p = RaceTests.Race(4);
        var plane = Object.FindObjectOfType<pb_Object>();
        var probe = GameObject.Find("FaceProbe").transform;
        pb_Face Blue() => plane.faces.Single(f => f.Color.Equals(Color.blue));
        var first = Blue();
        var corners = first.distinctIndices.Select(i => plane.transform.position + plane.vertices[i]).ToArray();
        Assert.InRange(probe.position.x, corners.Min(c => c.x), corners.Max(c => c.x));
        Assert.InRange(probe.position.z, corners.Min(c => c.z), corners.Max(c => c.z));
        RaceTests.Until(p, () => Blue() != first);
        Assert.Equal(Color.white, first.Color);
        Assert.Empty(Host.Errors);
    }
}
