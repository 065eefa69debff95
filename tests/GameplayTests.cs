/*
 * Plays rounds through the Commands script runner (set, call, stick, wait) and checks zones,
 * trails, kills, revives, victory and levels against the scene's objects and the text from
 * TestGame.Screen. It then tests the outline geometry in MeshUtils, MathUtils and Triangulator
 * directly. Round starts a game with a given IA count and settings. P picks a player, Place moves
 * a zone and its player right after Play, and Loop steers a rectangle out of the zone and back.
 * CrossTrail and Trail work with the TrailCollider pieces found through Host.All. Most tests end
 * by expecting Host.Errors to be empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The round's jobs (play, IA, cuts, kills, death and victory, levels) played through the scene,
/// then the rules they rest on. GetPlayers() lists the local player first, then the IA.
/// </summary>
public class GameplayTests
{
    /// <summary>
    /// Area of the radius-50 arena, about 7854; a radius-10 starting circle of about 314 is 4% of
    /// it, and every percent check divides a mesh area by this.
    /// </summary>
    private const float ArenaArea = Mathf.PI * 50 * 50;

    [Fact]
    public void PlayingALoopClaimsLandAndShowsIt()
    {
        // The best of 10 is set before Play; the test later expects the claim to raise
        // GameBestBar's fill by more than 0.1.
        Commands c = Round(1, "call GameManager.SetBestScore 10");
        Player me = P(0);
        Place(me, -20, 0);
        Place(P(1), 30, -25); // far from the loop
        // 1.5 s lets the round start and the zones build before any steering.
        c.Run("wait 1.5");
        UIManager.EditorReferences ui = UIManager.Instance.references;
        Assert.True(ui.Game.activeSelf && !ui.Home.activeSelf && GameManager.instance.IsStarted);
        // Both starting zones are radius-10 circles, which round to 4%.
        Assert.Equal(new[] { 4f, 4f }, ZoneManager.instance.GetPlayers().Select(p => Mathf.Round(p.ZonePercent)));
        float bar = ui.GameBestBar.fillAmount;

        // 1.4 s to the right lays more than 20 active trail pieces, mirrored in the line
        // renderer's points.
        c.Run("stick 1 0");
        c.Run("wait 1.4");
        Assert.True(Trail(me) > 20 && me.LineRenderer.positionCount > 20);
        // From step 1 the loop skips the first stick and wait, already done, and goes up, left and
        // down back into the zone; the closed loop adds 3 to 4 percent and empties the trail.
        Loop(c, 1);
        Assert.InRange(me.ZonePercent, 7, 8);
        Assert.Equal(0, Trail(me));
        string screen = TestGame.Screen(c);
        // Score texts use two decimals and a percent sign; the ranking lists the local player
        // first because it leads.
        Assert.Contains("GameScoreText: " + me.ZonePercent.ToString("F2") + "%", screen);
        Assert.Contains("Ranking1Name: PLAYER", screen);
        Assert.Contains("Ranking1Percent: " + me.ZonePercent.ToString("F2") + "%", screen);
        Assert.Matches("Feedback\\(Clone\\): \\+3\\.\\d\\d%", screen);
        Assert.True(ui.GameBestBar.fillAmount > bar + 0.1f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void IaLeaveTheirZonesAndClaimLandOnTheirOwn()
    {
        Commands c = Round(2, "set GameManager.PlayerSpeed 0");
        List<Player> ia = ZoneManager.instance.GetPlayers().Skip(1).ToList();
        int[] longestTrail = new int[2];
        // 40 waits of 0.25 s give 10 s of play; the longest trail is sampled each time because a
        // closed loop empties it.
        for (int i = 0; i < 40; i++)
        {
            c.Run("wait 0.25");
            for (int j = 0; j < 2; j++)
            {
                longestTrail[j] = Mathf.Max(longestTrail[j], ia[j].LineRenderer.positionCount);
            }
        }

        Assert.All(longestTrail, n => Assert.True(n > 10));
        // Above 4.5% means each IA has claimed land beyond its 4% start.
        Assert.All(ia, p => Assert.True(p.ZonePercent > 4.5f));
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(true, true)]
    public void ALoopOverRivalsCutsOneAndKillsTheOneItEncloses(bool newCutAlgo, bool antiSuicide)
    {
        // IASpeed 0 keeps both rivals where Place puts them.
        Commands c = Round(2, "set GameManager.IASpeed 0", "set GameManager.EnableNewCutAlgo " + newCutAlgo, "set GameManager.EnableAntiSuicide " + antiSuicide);
        Player me = P(0), rival = P(1), enclosed = P(2);
        // The loop (x -13..9, y 2..15) crosses the rival's bottom and goes round the small zone.
        Place(me, -20, 0);
        // Radius 10 at (0, 22) spans y 12 to 32, so the loop's top at y 15 cuts a band 3 deep off
        // the rival's bottom.
        Place(rival, 0, 22);
        // Radius 3 at (-2, 8.5) spans x -5 to 1 and y 5.5 to 11.5, wholly inside the loop.
        Place(enclosed, -2, 8.5f, 3);
        c.Run("wait 1.5");
        // The rival's area before the loop, to measure what the cut takes.
        float area = rival.PlayerZone.GetMeshArea();

        // With anti-suicide, a small loop across its own trail on the way back down: the trail is
        // cut back there, and the cut still takes the whole path before the crossing.
        Loop(c, 0, antiSuicide ? new[] { "wait 0.3", "stick 1 0", "wait 0.25", "stick 0 1", "wait 0.25", "stick -1 0", "wait 0.4", "stick 0 -1", "wait 1" } : new string[0]);
        // A circular segment 3 high on radius 10 is 100·acos(0.7) − 7·√51, about 29.5, inside the
        // 25 to 40 range.
        Assert.InRange(area - rival.PlayerZone.GetMeshArea(), 25, 40);
        Assert.Equal(rival.PlayerZone.GetMeshArea() / ArenaArea * 100, rival.ZonePercent, 3);
        Assert.True(me.ZonePercent > 7);
        // The player's implicit bool is expected false: the enclosed player is gone.
        Assert.False(enclosed);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void CrossingRivalTrailsKillsThemKingFirst()
    {
        // PlayerSpeed 0 keeps the local player still, so only CrossTrail's moves decide what it
        // touches.
        Commands c = Round(2, "set GameManager.PlayerSpeed 0");
        Player me = P(0), king = P(1), other = P(2);
        Place(me, -25, -25);
        // Radius 11 gives about 380 against the others' 314, so this zone should wear the crown.
        Place(king, -15, 25, 11); // the largest zone
        Place(other, 20, 20);
        c.Run("wait 1.5");
        Assert.True(king.Crown.activeSelf);
        Assert.False(me.Crown.activeSelf || other.Crown.activeSelf);

        // The count staying at three after the kill expects a new IA in the killed one's place.
        CrossTrail(c, me, king);
        Assert.False(king);
        Assert.Equal(3, ZoneManager.instance.GetPlayers().Count);
        Assert.Contains("Feedback(Clone): Kill!", TestGame.Screen(c));
        // A second kill soon after the first shows "Double kill!" and the kill counter x2.
        CrossTrail(c, me, other);
        Assert.False(other);
        string screen = TestGame.Screen(c);
        Assert.Contains("Feedback(Clone): Double kill!", screen);
        Assert.Contains("KillText: x2", screen);
        AchievementManager keys = AchievementManager.instance;
        // Only the first victim held the crown, so Kingslayer counts 1 while Kill and Multikill
        // count 2.
        Assert.Equal(new[] { 2, 2, 1 }, new[] { keys.GetData(AchievementKeys.Kill), keys.GetData(AchievementKeys.Multikill), keys.GetData(AchievementKeys.Kingslayer) });
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DeathOffersOneReviveThenGameOverThenHome()
    {
        // PlayerSpeed 0 keeps the local player inside its zone while dead and revived.
        Commands c = Round(1, "set GameManager.PlayerSpeed 0");
        Player me = P(0);
        Place(me, -25, -25);
        Place(P(1), 30, 25);
        c.Run("wait 1.5");
        // Die is called directly; 1.2 s lets the revive offer open.
        me.Die();
        c.Run("wait 1.2");
        UIManager.EditorReferences ui = UIManager.Instance.references;
        Assert.True(ui.RVPanel.activeSelf);
        // Hidden while the offer waits: out of play (rivals' claims cannot kill it again), still found by its ID.
        Assert.DoesNotContain(me, ZoneManager.instance.GetPlayers());
        Assert.Same(me, ZoneManager.instance.GetPlayerByID(1));
        c.Run("call RVPanel.Accept");
        c.Run("wait 0.5");
        // Accepting brings the player back, standing inside its own zone.
        Assert.True(me.gameObject.activeSelf && me.PlayerZone.IsPointInside(me.transform.position));
        Assert.False(ui.RVPanel.activeSelf);

        // A second death in the same round gets no offer and ends the round.
        me.Die();
        c.Run("wait 1.2");
        Assert.False(ui.RVPanel.activeSelf);
        Assert.False(GameManager.instance.IsStarted);
        string screen = TestGame.Screen(c);
        // The untouched starting zone scores 4.00%, which also becomes the best; no kills gives
        // x0.
        Assert.Contains("GameOverScoreText: 4.00%", screen);
        Assert.Contains("GameOverBestScoreText: 4.00%", screen);
        Assert.Contains("GameOverKillText: x0", screen);
        // Five seconds on the game-over screen return to Home.
        c.Run("wait 5");
        Assert.True(ui.Home.activeSelf && !ui.GameOver.activeSelf);

        // A new round: the last one's IA gone; the revive offer left to time out.
        c.Run("call GameManager.Play");
        c.Run("wait 1.5");
        Assert.Equal(2, ZoneManager.instance.GetPlayers().Count);
        P(0).Die();
        c.Run("wait 1.2");
        Assert.True(ui.RVPanel.activeSelf);
        // 5.5 s without an answer lets the revive offer time out into the game-over screen.
        c.Run("wait 5.5");
        Assert.True(ui.GameOver.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void OwningTheWholeArenaShowsTheVictoryScreen()
    {
        // The starting zone (radius 10) is larger than the arena.
        Commands c = Round(0, "set Playground.Radius 9.9");
        // Owning the arena shows VictoryFX within 0.5 s.
        c.Run("wait 0.5");
        UIManager.EditorReferences ui = UIManager.Instance.references;
        Assert.True(ui.VictoryFX.activeSelf);
        c.Run("wait 2");
        // The game-over screen after a win hides its score bar content.
        Assert.True(ui.GameOver.activeSelf && !ui.GameOverScoreBarContent.activeSelf);
        float percent = P(0).ZonePercent;
        // A radius-9.9 arena is about 308 against the zone's 314, so the percent exceeds 100.
        Assert.True(percent > 100);
        string score = percent.ToString("F2") + "%";
        string screen = TestGame.Screen(c);
        Assert.Contains("GameOverScoreText: " + score, screen);
        Assert.Contains("GameOverBestScoreText: " + score, screen);
        c.Run("wait 5");
        Assert.True(ui.Home.activeSelf && !ui.VictoryFX.activeSelf);
        Assert.True(GameManager.instance.BestScore > 100);
        // The win ended the round and kept Map 1's best, which unlocks Map 2.
        Assert.False(GameManager.instance.IsStarted);
        // The level list keeps the winning percent as map 0's best, to two decimals.
        Assert.Equal(percent, LevelManager.Instance.GetBestForLevel(0), 2);
        Assert.True(ui.MapUnlockPanel.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LandAndKillsGiveXpAndALevelUpGrowsThePlayer()
    {
        // Both XP sources on: land claimed and kills.
        Commands c = Round(1, "set GameManager.EnableLevelZone true", "set GameManager.EnableLevelKill true");
        Player me = P(0);
        Place(me, -20, 0);
        Place(P(1), 25, 20);
        c.Run("wait 1.5");
        Loop(c, 0); // about 3.5% more: 70 XP
        Assert.Equal(1, me.Level);
        UnityEngine.UI.Image bar = Host.All<ProgressCanvas>().First(p => p.GetComponent<FollowTarget>().Target == me.transform).references.LevelBar;
        // The test expects 20 XP per percent against a 100 XP first level: a 3.5% gain is 70 XP
        // and a fill of 0.7.
        Assert.Equal((me.ZonePercent - 4) * 0.2f, bar.fillAmount, 2);

        float fullest = 0;
        // The bar is sampled every frame because it passes 0.95 on the kill and then starts over
        // at level 2.
        CrossTrail(c, me, P(1), () => fullest = Mathf.Max(fullest, bar.fillAmount));
        Assert.Equal(2, me.Level);
        Assert.True(fullest > 0.95f);
        c.Run("wait 0.3");
        // Level 2 scales the player to 1.1 and the game camera's orthographic size to 22.
        Assert.Equal(1.1f, me.transform.localScale.x, 2);
        Assert.Equal(22f, GameManager.instance.references.GameCamera.orthographicSize, 2);
        Assert.Contains("Feedback(Clone): Size Up!", TestGame.Screen(c));
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CrossingOwnTrailKillsUnlessAntiSuicideCutsItBack(bool antiSuicide)
    {
        // No IA, so only the player's own trail can kill it.
        Commands c = Round(0, "set GameManager.EnableAntiSuicide " + antiSuicide);
        Player me = P(0);
        Place(me, 0, 0);
        c.Run("wait 1.5");
        // Down out of the zone, then a tight turn back across the trail.
        foreach (string step in new[] { "stick 0 -1", "wait 1.6", "stick -1 0", "wait 0.4", "stick 0 1", "wait 0.4", "stick 1 0" })
        {
            c.Run(step);
        }

        // The shortest trail over 30 frames of about 1/30 s catches the cut before the trail grows
        // back.
        int trail = Trail(me), shortest = trail;
        for (int i = 0; i < 30; i++)
        {
            c.Run("wait 0.0333");
            shortest = Mathf.Min(shortest, Trail(me));
        }

        // Without anti-suicide the crossing kills; with it the player stays active.
        Assert.Equal(antiSuicide, me.gameObject.activeSelf);
        if (antiSuicide)
        {
            // The cut leaves at least 5 pieces and removes at least 20.
            Assert.InRange(shortest, 5, trail - 20);
        }
        c.Run("wait 1");
        // The revive offer opens only after a death.
        Assert.Equal(!antiSuicide, UIManager.Instance.references.RVPanel.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PointInOutlineFollowsTheEvenOddRuleAndTheEdgeFlag()
    {
        // An L: the square 0..10 without its top-right quarter.
        List<Vector2> l = new List<Vector2> { V(0, 0), V(10, 0), V(10, 5), V(5, 5), V(5, 10), V(0, 10) };
        // (2, 8) lies in the left arm and (8, 2) in the bottom right; a Vector3's z of 3 plays no
        // part.
        Assert.True(MeshUtils.IsPointInside(V(2, 8), l));
        Assert.True(MeshUtils.IsPointInside(new Vector3(8, 2, 3), l));
        // (8, 8) lies in the missing top-right quarter.
        Assert.False(MeshUtils.IsPointInside(V(8, 8), l));
        Assert.False(MeshUtils.IsPointInside(V(-1, 2), l));

        // Points on the sides x 10, y 5 and x 5: with the flag true they count as inside, with
        // false they match IsPointInside.
        foreach (Vector2 edge in new[] { V(10, 2), V(7, 5), V(5, 8) })
        {
            Assert.True(MeshUtils.IsPointInsideSkipEdges(edge, l, true));
            Assert.Equal(MeshUtils.IsPointInside(edge, l), MeshUtils.IsPointInsideSkipEdges(edge, l, false));
        }
        Assert.False(MeshUtils.IsPointInsideSkipEdges(V(8, 8), l, true));
        // The list forms test several points at once; the test expects false for (2, 2) with the
        // edge point (10, 2) when edges do not count, and for any list holding (8, 8).
        Assert.True(MeshUtils.IsPointInsideSkipEdges(new List<Vector2> { V(2, 2), V(10, 2), V(5, 8) }, l, true));
        Assert.False(MeshUtils.IsPointInsideSkipEdges(new List<Vector2> { V(2, 2), V(10, 2) }, l, false));
        Assert.False(MeshUtils.IsPointInsideSkipEdges(new List<Vector2> { V(2, 2), V(8, 8) }, l, true));
    }

    [Fact]
    public void ConcaveOutlineHasItsAreaAndIsTriangulatedInEitherWinding()
    {
        // A U of area 76: the square 0..10 without the notch x 3..7, y 4..10, then its mirror.
        List<Vector2> u = new List<Vector2> { V(0, 0), V(10, 0), V(10, 10), V(7, 10), V(7, 4), V(3, 4), V(3, 10), V(0, 10) };
        // The same outline clockwise and counter-clockwise must give the same area and a valid
        // triangulation.
        foreach (List<Vector2> outline in new[] { u, Enumerable.Reverse(u).ToList() })
        {
            Assert.Equal(76f, MathUtils.GetPolygonSurface(outline), 3);
            int[] triangles = new Triangulator(outline.ToArray()).Triangulate();
            // A simple polygon of n corners splits into n − 2 triangles of 3 indices: 8 corners
            // give 18.
            Assert.Equal(3 * (outline.Count - 2), triangles.Length);
            Mesh mesh = new Mesh();
            mesh.vertices = outline.Select(p => (Vector3)p).ToArray();
            mesh.triangles = triangles;
            Assert.Equal(76f, MeshUtils.GetMeshArea(mesh), 3);
            // Each triangle's centroid inside the outline shows no triangle spans the notch.
            for (int i = 0; i < triangles.Length; i += 3)
            {
                Vector2 centre = (outline[triangles[i]] + outline[triangles[i + 1]] + outline[triangles[i + 2]]) / 3;
                Assert.True(MeshUtils.IsPointInside(centre, outline));
            }
        }
        // Two points enclose nothing: area 0.
        Assert.Equal(0f, MathUtils.GetPolygonSurface(new List<Vector2> { V(0, 0), V(10, 0) }));
    }

    [Fact]
    public void AClaimAddsItsAreaToTheZoneAndItsPercent()
    {
        // PlayerSpeed 0 keeps the player still, so only the hand-made trails change the zone.
        Commands c = Round(0, "set GameManager.PlayerSpeed 0");
        Player me = P(0);
        Place(me, 0, 0);
        // 0.1 s builds the zone without play moving anything.
        c.Run("wait 0.1");
        Zone zone = me.PlayerZone;
        float area = zone.GetMeshArea();
        // A 6 x 4 box out to the right, drawn upwards, then one out to the left, drawn downwards.
        foreach (List<Vector2> trail in new[] { Path(V(10, -2), V(16, -2), V(16, 2), V(10, 2)), Path(V(-10, 2), V(-16, 2), V(-16, -2), V(-10, -2)) })
        {
            // The exit position marks where the trail leaves the zone before DrawZone merges it
            // in; SetPercent recomputes ZonePercent from the new mesh.
            zone.SetPlayerExitPosition(trail[0]);
            zone.DrawZone(trail);
            me.SetPercent();
            // Each 6 × 4 box adds 24, give or take the sliver between its side at x ±10 and the
            // curved edge of the circle.
            Assert.InRange(zone.GetMeshArea() - area, 23.5f, 25.5f);
            area = zone.GetMeshArea();
            Assert.Equal(area / ArenaArea * 100, me.ZonePercent, 3);
        }
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void EachCutAlgorithmTakesTheClaimOutOfTheRival(bool newCutAlgo)
    {
        // Both players held still; the rows run the old and new cut algorithms.
        Commands c = Round(1, "set GameManager.PlayerSpeed 0", "set GameManager.IASpeed 0", "set GameManager.EnableNewCutAlgo " + newCutAlgo);
        Place(P(0), 0, 0);
        // Radius 10 at (22, 0) spans x 12 to 32.
        Place(P(1), 22, 0);
        c.Run("wait 0.1");
        Zone mine = P(0).PlayerZone, rival = P(1).PlayerZone;
        float area = rival.GetMeshArea();
        // The claim's box x 10..16, y -3..3 overlaps the rival (x from 12) by about 23.1.
        List<Vector2> trail = Path(V(10, -3), V(16, -3), V(16, 3), V(10, 3));
        mine.SetPlayerExitPosition(trail[0]);
        ZoneManager.instance.SpawnPlayer(true); // an IA coming in this frame: no zone yet
        mine.DrawZone(trail);
        // The rival loses the claim's overlap, taken from the claimer's grown zone and the trail.
        rival.CutZone(mine, trail);
        Assert.InRange(area - rival.GetMeshArea(), 21.5f, 24.5f);
        Assert.Equal(rival.GetMeshArea() / ArenaArea * 100, P(1).ZonePercent, 3);

        // A claim right across the rival, round its player: the rival's outline stays that of its mesh.
        trail = Path(V(15, -2), V(34, -2), V(34, 2), V(15, 2));
        mine.SetPlayerExitPosition(trail[0]);
        mine.DrawZone(trail);
        rival.CutZone(mine, trail);
        // The outline's shoelace area matching the mesh area to one decimal shows the outline and
        // mesh agree after the cut.
        Assert.Equal(MathUtils.GetPolygonSurface(rival.GetPoints()), rival.GetMeshArea(), 1);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AZoneWhollyInsideAnotherLosesItsPlayer()
    {
        // No one moves: only CheckEncompass changes the zones.
        Commands c = Round(2, "set GameManager.PlayerSpeed 0", "set GameManager.IASpeed 0");
        Player inside = P(1), across = P(2);
        Place(P(0), 0, 0);
        // Radius 4 at (3, 0) spans x -1 to 7, wholly inside the local zone of radius 10 at the
        // origin.
        Place(inside, 3, 0, 4);
        // Radius 5 at (-12, 0) spans x -17 to -7, crossing the local zone's edge at x -10, so it
        // must survive.
        Place(across, -12, 0, 5);
        c.Run("wait 0.1");
        ZoneManager.instance.CheckEncompass(P(0).PlayerZone);
        c.Run("wait 0.1");
        Assert.False(inside);
        Assert.True(across && across.gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Settings run after IANumber and before Play, so they hold from the round's first frame.
    /// </summary>
    private static Commands Round(int ia, params string[] settings)
    {
        Commands c = TestGame.Start();
        c.Run("set ZoneManager.IANumber " + ia);
        foreach (string setting in settings)
        {
            c.Run(setting);
        }
        c.Run("call GameManager.Play");
        return c;
    }

    private static Player P(int index)
    {
        // Index 0 is the local player, the rest are IA.
        return ZoneManager.instance.GetPlayers()[index];
    }

    /// <summary>
    /// Right after the spawn, before the zone's Start: its centre and radius, and the player on it.
    /// </summary>
    private static void Place(Player player, float x, float y, float radius = 10)
    {
        // player.Zone is an object carrying the Zone component; its Offset and Radius set the
        // circle, and the player stands on the centre.
        Zone zone = player.Zone.GetComponent<Zone>();
        zone.Offset = V(x, y);
        zone.Radius = radius;
        player.transform.position = new Vector3(x, y, 0);
    }

    /// <summary>
    /// Out of the zone to the right (from the given step on), up, left and back down into it, or by
    /// the given way back down.
    /// </summary>
    private static void Loop(Commands c, int from, params string[] wayBack)
    {
        // The default way back is 0.8 s downwards, matching the 0.8 s spent going up.
        string[] back = wayBack.Length > 0 ? wayBack : new[] { "wait 0.8" };
        // Skip(2 * from) drops whole stick-and-wait pairs: from 1 starts at going up.
        foreach (string step in new[] { "stick 1 0", "wait 1.4", "stick 0 1", "wait 0.8", "stick -1 0", "wait 1.4", "stick 0 -1" }.Concat(back).Skip(2 * from))
        {
            c.Run(step);
        }
    }

    /// <summary>
    /// Puts the IA 9 units out of its zone, lets it lay a trail, then puts the killer on it.
    /// </summary>
    private static void CrossTrail(Commands c, Player killer, Player ia, System.Action eachFrame = null)
    {
        Zone zone = ia.PlayerZone;
        // Directly below the IA's zone: centre y minus radius minus 9.
        ia.transform.position = new Vector3(zone.Offset.x, zone.Offset.y - zone.Radius - 9, 0);
        c.Run("wait 0.3");
        // The IA's first active trail piece is where the killer lands.
        Vector3 piece = Host.All<TrailCollider>().First(t => t.OwnerID == ia.OwnerID && t.gameObject.activeInHierarchy).transform.position;
        killer.transform.position = new Vector3(piece.x, piece.y, 0);
        // 20 frames of about 1/30 s, the callback after each.
        for (int i = 0; i < 20; i++)
        {
            c.Run("wait 0.0333");
            eachFrame?.Invoke();
        }
    }

    private static int Trail(Player player)
    {
        // The trail length in pieces: the owner's active TrailColliders.
        return Host.All<TrailCollider>().Count(t => t.OwnerID == player.OwnerID && t.gameObject.activeInHierarchy);
    }

    /// <summary>
    /// The polyline through the corners, a point every 0.5.
    /// </summary>
    private static List<Vector2> Path(params Vector2[] corners)
    {
        List<Vector2> points = new List<Vector2> { corners[0] };
        for (int i = 1; i < corners.Length; i++)
        {
            // ceil(length / 0.5) steps, the last landing on the corner: a 6-long side gives 12
            // points, so the 6 × 4 box path has 1 + 12 + 8 + 12 = 33.
            int steps = Mathf.CeilToInt(Vector2.Distance(corners[i - 1], corners[i]) / 0.5f);
            for (int s = 1; s <= steps; s++)
            {
                points.Add(corners[i - 1] + (corners[i] - corners[i - 1]) * (s / (float)steps));
            }
        }
        return points;
    }

    private static Vector2 V(float x, float y)
    {
        return new Vector2(x, y);
    }
}
