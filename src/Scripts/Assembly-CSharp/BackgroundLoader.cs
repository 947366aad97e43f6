/*
 * Copies the texture and prefab caches assigned on this loader into the matching per-theme slots
 * of the GameWorld singleton, plus its single caches and the adventurer's parachute textures. It
 * then gathers stampede sources from the prefabs queued in the stampede caches and reports
 * completion. Completion is reported twice: the static IsLoadingComplete flag serves code that
 * checks later, and the loadingComplete event serves code already subscribed. A loader flagged
 * IsBeingBaked skips all of this on its first Start.
 */
using UnityEngine;

/// <summary>
/// This class is used to load background assets in a scene that loads while the player is waiting, such as the Login scene
/// </summary>
public class BackgroundLoader : MonoBehaviour {

    /// <summary>
    /// Parameterless handler type for the loadingComplete event.
    /// </summary>
    public delegate void LoadingEventHandler();

    /// <summary>
    /// Static, so the flag lasts across scene loads; within this class it is only ever set to true,
    /// at the end of Start.
    /// </summary>
    public static bool IsLoadingComplete = false;

    public Texture[] FloorTextures;
    public PrefabCache[] StraightCaches;
    public PrefabCache[] CornerRightCaches;
    public PrefabCache[] CornerLeftCaches;
    public PrefabCache[] IntersectionCaches;
    public PrefabCache[] JumpCaches;
    public PrefabCache[] SlideCaches;
    public PrefabCache[] ForcedSlideCaches;
    public PrefabCache[] GapCaches;
    public PrefabCache[] RunningLogCaches;
    public PrefabCache JungleWaterfallCache;
    public PrefabCache[] GullyStraightCaches;
    public PrefabCache[] GullyStraight2Caches;
    public PrefabCache[] GullyRightCaches;
    public PrefabCache[] GullyLeftCaches;
    public PrefabCache[] GullyIntersectionCaches;
    public PrefabCache[] GullyJumpAndSlideCaches;
    public PrefabCache[] EdgeLeftCaches;
    public PrefabCache[] EdgeRightCaches;
    public PrefabCache[] StageChangeCaches;
    public PrefabCache[] StampedeCaches;
    public PrefabCache[] InclineStartCaches;
    public PrefabCache[] InclineEndCaches;
    public PrefabCache[] InclineCaches;
    public PrefabCache[] InclineLeftCaches;
    public PrefabCache[] InclineRightCaches;
    public PrefabCache[] GullyExitCaches;
    public PrefabCache[] GiantRockCaches;
    public PrefabCache[] TripCaches;
    public PrefabCache[] DuneCaches;
    public PrefabCache[] TreesCaches;
    public PrefabCache[] BaseJumpStartCaches;
    public PrefabCache[] BaseJumpEndCaches;
    public PrefabCache[] BaseJumpStraightCaches;
    public PrefabCache[] BaseJumpWaterfallCaches;
    public PrefabCache[] BaseJumpDoubleCaches;
    public PrefabCache[] BaseJumpDouble2Caches;
    public PrefabCache[] RiverCaches;
    public PrefabCache[] River2Caches;
    public PrefabCache[] RiverStartCaches;
    public PrefabCache[] RiverEndCaches;
    public PrefabCache[] RiverCrocLeftCaches;
    public PrefabCache[] RiverCrocRightCaches;
    public PrefabCache[] RiverOverheadCaches;
    public PrefabCache PatagoniaPillarCache;
    public Texture[] ParachuteTextures;
    /// <summary>
    /// When true at Start, Start clears it and returns without copying anything, setting
    /// IsLoadingComplete or raising the event.
    /// </summary>
    public bool IsBeingBaked;
    /// <summary>
    /// Called to fire the LoadingComplete event
    /// </summary>
    public static void FireEventLoadingComplete()
    {
        // With no subscribers the event field is null, so invoking it unchecked would throw.
        if (loadingComplete != null)
        {
            loadingComplete();
        }
    }
    /// <summary>
    /// LoadingComplete event (use this to fire loading complete event)
    /// </summary>
    public static event LoadingEventHandler loadingComplete;
    /// <summary>
    /// Load background assets in background scene
    /// </summary>
    public void Start()
    {
        // Clearing the flag first means a later Start on this same component would do the full
        // load.
        if (IsBeingBaked)
        {
            IsBeingBaked = false;
            return;
        }

        // GameWorld.Instance must already exist when this Start runs; the copying below
        // dereferences it without a check.
        GameWorld gameWorld = GameWorld.Instance;

        // Every theme index below Theme.Etc is read from each array on both sides, so each array
        // needs at least that many entries or indexing throws.
        for (int i = 0; i < (int)ThemeManager.Theme.Etc; i++)
        {
            // At the Rainforest index this group (floor textures, straights, corners, jumps,
            // slides, gaps, logs, trips, dunes, trees, giant rocks) is neither read here nor
            // written into GameWorld, so whatever GameWorld already holds there is left untouched.
            if (i != (int)ThemeManager.Theme.Rainforest)
            {
                gameWorld.FloorTextures[i] = FloorTextures[i];
                gameWorld.StraightCaches[i] = StraightCaches[i];
                gameWorld.CornerRightCaches[i] = CornerRightCaches[i];
                gameWorld.CornerLeftCaches[i] = CornerLeftCaches[i];
                gameWorld.IntersectionCaches[i] = IntersectionCaches[i];
                gameWorld.JumpCaches[i] = JumpCaches[i];
                gameWorld.SlideCaches[i] = SlideCaches[i];
                gameWorld.ForcedSlideCaches[i] = ForcedSlideCaches[i];
                gameWorld.GapCaches[i] = GapCaches[i];
                gameWorld.RunningLogCaches[i] = RunningLogCaches[i];
                gameWorld.TripCaches[i] = TripCaches[i];
                gameWorld.DuneCaches[i] = DuneCaches[i];
                gameWorld.TreesCaches[i] = TreesCaches[i];
                gameWorld.GiantRockCaches[i] = GiantRockCaches[i];
            }

            // The gully, edge, stage-change, stampede and incline caches are copied for every
            // theme, Rainforest included.
            gameWorld.GullyStraightCaches[i] = GullyStraightCaches[i];
            gameWorld.GullyStraight2Caches[i] = GullyStraight2Caches[i];
            gameWorld.GullyRightCaches[i] = GullyRightCaches[i];
            gameWorld.GullyLeftCaches[i] = GullyLeftCaches[i];
            gameWorld.GullyIntersectionCaches[i] = GullyIntersectionCaches[i];
            gameWorld.GullyJumpAndSlideCaches[i] = GullyJumpAndSlideCaches[i];
            gameWorld.EdgeLeftCaches[i] = EdgeLeftCaches[i];
            gameWorld.EdgeRightCaches[i] = EdgeRightCaches[i];
            gameWorld.StageChangeCaches[i] = StageChangeCaches[i];
            gameWorld.StampedeCaches[i] = StampedeCaches[i];
            gameWorld.InclineStartCaches[i] = InclineStartCaches[i];
            gameWorld.InclineEndCaches[i] = InclineEndCaches[i];
            gameWorld.InclineCaches[i] = InclineCaches[i];
            gameWorld.InclineLeftCaches[i] = InclineLeftCaches[i];
            gameWorld.InclineRightCaches[i] = InclineRightCaches[i];
            gameWorld.GullyExitCaches[i] = GullyExitCaches[i];

            // Base-jump caches are likewise copied for every theme.
            gameWorld.BaseJumpStartCaches[i] = BaseJumpStartCaches[i];
            gameWorld.BaseJumpEndCaches[i] = BaseJumpEndCaches[i];
            gameWorld.BaseJumpStraightCaches[i] = BaseJumpStraightCaches[i];
            gameWorld.BaseJumpWaterfallCaches[i] = BaseJumpWaterfallCaches[i];
            gameWorld.BaseJumpDoubleCaches[i] = BaseJumpDoubleCaches[i];
            gameWorld.BaseJumpDouble2Caches[i] = BaseJumpDouble2Caches[i];

            // River caches are copied for every theme as well.
            gameWorld.RiverCaches[i] = RiverCaches[i];
            gameWorld.River2Caches[i] = River2Caches[i];
            gameWorld.RiverStartCaches[i] = RiverStartCaches[i];
            gameWorld.RiverEndCaches[i] = RiverEndCaches[i];
            gameWorld.RiverCrocLeftCaches[i] = RiverCrocLeftCaches[i];
            gameWorld.RiverCrocRightCaches[i] = RiverCrocRightCaches[i];
            gameWorld.RiverOverheadCaches[i] = RiverOverheadCaches[i];
        }

        // These single caches and the parachute textures are not per theme, so they are assigned
        // once after the loop.
        gameWorld.JungleWaterfallCache = JungleWaterfallCache;
        gameWorld.PatagoniaPillarCache = PatagoniaPillarCache;
        // Adventurer.Instance must also exist at this point.
        Adventurer.Instance.ParachuteTextures = ParachuteTextures;

        // Walks this loader's own stampede caches, not GameWorld's. Null cache slots are skipped,
        // and prefabs without a Stampede component add nothing. Each prefab that has one gets its
        // own Add call, so a queue of three such prefabs makes three calls.
        for(int i=0;i< this.StampedeCaches.Length;i++)
        {
            if (this.StampedeCaches[i] != null)
            {
                foreach (GameObject g in this.StampedeCaches[i].PrefabQueue)
                {
                    var s = g.GetComponent<Stampede>();
                    if (s != null)
                    {
                        gameWorld.StampedeSources.Add(s.SourceStampede);
                    }
                }
            }
        }

        // The flag is set before the event fires, so a handler that reads IsLoadingComplete
        // already sees true.
        IsLoadingComplete = true;
        FireEventLoadingComplete();
        Debug.Log("Background Loading Complete!");
    }
}
