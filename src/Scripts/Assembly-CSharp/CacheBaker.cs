using UnityEngine;

/// <summary>
/// This class creates cache objects in a hidden place that will stay alive when
/// The game scene is loaded. You can then switch them at runtime, allowing you to
/// keep track of scripted prefab settings
/// </summary>
public class CacheBaker : MonoBehaviour {

    //You will need to open the unity editor and input your prefabs into these arrays
    //I made this script so you can see all of the changeable prefabs at once
    //all in one place
    public Texture[] FloorTextures;
    /// <summary>
    /// Each prefab array is indexed by theme value, so slot i holds the prefab for the theme whose
    /// value is i. It needs at least (int)ThemeManager.Theme.Etc entries, or
    /// CreateBakedPrefabCacheArray throws IndexOutOfRangeException. Entries past that count are
    /// ignored.
    /// </summary>
    public GameObject[] StraightPrefabs;
    public GameObject[] CornerRightPrefabs;
    public GameObject[] CornerLeftPrefabs;
    public GameObject[] IntersectionPrefabs;
    public GameObject[] JumpPrefabs;
    public GameObject[] SlidePrefabs;
    public GameObject[] ForcedSlidePrefabs;
    public GameObject[] GapPrefabs;
    public GameObject[] RunningLogPrefabs;
    /// <summary>
    /// This is a single prefab shared by every theme. It must be assigned, because BuildCaches
    /// reads its name without a null check.
    /// </summary>
    public GameObject JungleWaterfallPrefab;
    public GameObject[] GullyStraightPrefabs;
    public GameObject[] GullyStraight2Prefabs;
    public GameObject[] GullyRightPrefabs;
    public GameObject[] GullyLeftPrefabs;
    public GameObject[] GullyIntersectionPrefabs;
    public GameObject[] GullyJumpAndSlidePrefabs;
    public GameObject[] EdgeLeftPrefabs;
    public GameObject[] EdgeRightPrefabs;
    public GameObject[] StageChangePrefabs;
    public GameObject[] StampedePrefabs;
    public GameObject[] InclineStartPrefabs;
    public GameObject[] InclineEndPrefabs;
    public GameObject[] InclinePrefabs;
    public GameObject[] InclineLeftPrefabs;
    public GameObject[] InclineRightPrefabs;
    public GameObject[] GullyExitPrefabs;
    public GameObject[] GiantRockPrefabs;
    public GameObject[] TripPrefabs;
    public GameObject[] DunePrefabs;
    public GameObject[] TreesPrefabs;
    public GameObject[] BaseJumpStartPrefabs;
    public GameObject[] BaseJumpEndPrefabs;
    public GameObject[] BaseJumpStraightPrefabs;
    public GameObject[] BaseJumpWaterfallPrefabs;
    public GameObject[] BaseJumpDoublePrefabs;
    public GameObject[] BaseJumpDouble2Prefabs;
    public GameObject[] RiverPrefabs;
    public GameObject[] River2Prefabs;
    public GameObject[] RiverStartPrefabs;
    public GameObject[] RiverEndPrefabs;
    public GameObject[] RiverCrocLeftPrefabs;
    public GameObject[] RiverCrocRightPrefabs;
    public GameObject[] RiverOverheadPrefabs;
    /// <summary>
    /// Like JungleWaterfallPrefab, this single prefab must be assigned before Start runs.
    /// </summary>
    public GameObject PatagoniaPillarPrefab;
    public Texture[] ParachuteTextures;

    #region Private Fields

    /// <summary>
    /// Each cache array has exactly one slot per theme. A slot stays null when its theme had no
    /// prefab, so readers of these arrays have to check for null.
    /// </summary>
    private PrefabCache[] StraightCaches;
    private PrefabCache[] CornerRightCaches;
    private PrefabCache[] CornerLeftCaches;
    private PrefabCache[] IntersectionCaches;
    private PrefabCache[] JumpCaches;
    private PrefabCache[] SlideCaches;
    private PrefabCache[] ForcedSlideCaches;
    private PrefabCache[] GapCaches;
    private PrefabCache[] RunningLogCaches;
    private PrefabCache JungleWaterfallCache;
    private PrefabCache[] GullyStraightCaches;
    private PrefabCache[] GullyStraight2Caches;
    private PrefabCache[] GullyRightCaches;
    private PrefabCache[] GullyLeftCaches;
    private PrefabCache[] GullyIntersectionCaches;
    private PrefabCache[] GullyJumpAndSlideCaches;
    private PrefabCache[] EdgeLeftCaches;
    private PrefabCache[] EdgeRightCaches;
    private PrefabCache[] StageChangeCaches;
    private PrefabCache[] StampedeCaches;
    private PrefabCache[] InclineStartCaches;
    private PrefabCache[] InclineEndCaches;
    private PrefabCache[] InclineCaches;
    private PrefabCache[] InclineLeftCaches;
    private PrefabCache[] InclineRightCaches;
    private PrefabCache[] GullyExitCaches;
    private PrefabCache[] GiantRockCaches;
    private PrefabCache[] TripCaches;
    private PrefabCache[] DuneCaches;
    private PrefabCache[] TreesCaches;
    private PrefabCache[] BaseJumpStartCaches;
    private PrefabCache[] BaseJumpEndCaches;
    private PrefabCache[] BaseJumpStraightCaches;
    private PrefabCache[] BaseJumpWaterfallCaches;
    private PrefabCache[] BaseJumpDoubleCaches;
    private PrefabCache[] BaseJumpDouble2Caches;
    private PrefabCache[] RiverCaches;
    private PrefabCache[] River2Caches;
    private PrefabCache[] RiverStartCaches;
    private PrefabCache[] RiverEndCaches;
    private PrefabCache[] RiverCrocLeftCaches;
    private PrefabCache[] RiverCrocRightCaches;
    private PrefabCache[] RiverOverheadCaches;
    private PrefabCache PatagoniaPillarCache;

    //this is a class that helps us store references and load a lot of
    //stuff in the loading screen
    private BackgroundLoader loader;
    
    #endregion

    #region Setup

    //You can't resize arrays like ActionScript, so we need to initialize all of the caches at the same time
    //This function handles that process
    PrefabCache[] CreateBakedPrefabCacheArray(GameObject[] prefabArray, int cacheInitialSize)
    {
        // The value of the Etc member is taken as the theme count. Themes valued at or above Etc
        // get no slot.
        int maxThemes = (int)ThemeManager.Theme.Etc;//The total number of themes we have
        // The result always has maxThemes slots, even if the prefab array is longer.
        PrefabCache[] cacheArray = new PrefabCache[maxThemes];//Make our new array that can hold them all
        //loop through PrefabCaches
        for (int i = 0; i < maxThemes; i++)
        {
            // An empty Inspector slot skips that theme and leaves cacheArray[i] null instead of
            // failing.
            if (prefabArray[i] != null)//make sure this theme has been given an assigned prefab
            {
                //create a new gameobject that will hold our cache object
                GameObject cacheObj = new GameObject();
                //Give it the loader as a parent so we can keep track of it
                //and make sure it is higher up in the scene then the others
                cacheObj.transform.parent = loader.transform;
                //The name really doesn't matter, but Cache is a nice to have
                cacheObj.name = "Cache-" + prefabArray[i].name;

                //build the cache object that will hold the prefexes
                //We basically have a pool of prefabs that are all ready to go
                cacheArray[i] = cacheObj.AddComponent<PrefabCache>();
                //We need to initialize this pool of references
                cacheArray[i].Initialize(prefabArray[i], cacheInitialSize, true);
            }
        }

        //return our new array full of pre-built caches
        return cacheArray;
    }

    #endregion 

    #region Build Caches

    /// <summary>
    /// Every cache object is parented under the loader, so the loader field must be set first. One
    /// call builds (initial size × themes with a prefab) pooled instances per kind.
    /// </summary>
    void BuildCaches()
    {

        //Note: All themes will have the same initial cache size
        //This is for simplicity. and the fact that I did not want to
        //hard code 5 different cache sizes for each prefab. YES I know it
        //is a waste of space to build prefabs that we will never use, since we 
        //only need one prefab for one theme for these caches.


        //This function takes the array of prefabs we need to assign
        //and the intitial cache size. I went with 40. This will build
        //40 cache objects that will never leave the scene.
        StraightCaches = CreateBakedPrefabCacheArray(StraightPrefabs, 40);
        // Sizes are per kind and apply to every theme that has a prefab. For example, 4 corner
        // pieces across 3 assigned themes gives 12 baked objects, and 40 straights across 3 themes
        // gives 120.
        CornerRightCaches = CreateBakedPrefabCacheArray(CornerRightPrefabs, 4);
        CornerLeftCaches = CreateBakedPrefabCacheArray(CornerLeftPrefabs, 4);
        IntersectionCaches = CreateBakedPrefabCacheArray(IntersectionPrefabs, 4);
        JumpCaches = CreateBakedPrefabCacheArray(JumpPrefabs, 4);
        SlideCaches = CreateBakedPrefabCacheArray(SlidePrefabs, 2);
        ForcedSlideCaches = CreateBakedPrefabCacheArray(ForcedSlidePrefabs, 2);
        GapCaches = CreateBakedPrefabCacheArray(GapPrefabs, 2);
        RunningLogCaches = CreateBakedPrefabCacheArray(RunningLogPrefabs, 4);
        TripCaches = CreateBakedPrefabCacheArray(TripPrefabs, 2);
        // Dunes and trees get 24 each, and these counts multiply by the number of themes just like
        // the track pieces.
        DuneCaches = CreateBakedPrefabCacheArray(DunePrefabs, 24);
        TreesCaches = CreateBakedPrefabCacheArray(TreesPrefabs, 24);
        GiantRockCaches = CreateBakedPrefabCacheArray(GiantRockPrefabs, 12);
        GullyStraightCaches = CreateBakedPrefabCacheArray(GullyStraightPrefabs, 25);
        GullyStraight2Caches = CreateBakedPrefabCacheArray(GullyStraight2Prefabs, 25);
        GullyRightCaches = CreateBakedPrefabCacheArray(GullyRightPrefabs, 4);
        GullyLeftCaches = CreateBakedPrefabCacheArray(GullyLeftPrefabs, 4);
        GullyIntersectionCaches = CreateBakedPrefabCacheArray(GullyIntersectionPrefabs, 4);
        GullyJumpAndSlideCaches = CreateBakedPrefabCacheArray(GullyJumpAndSlidePrefabs, 2);
        EdgeLeftCaches = CreateBakedPrefabCacheArray(EdgeLeftPrefabs, 12);
        EdgeRightCaches = CreateBakedPrefabCacheArray(EdgeRightPrefabs, 12);
        StageChangeCaches = CreateBakedPrefabCacheArray(StageChangePrefabs, 1);
        StampedeCaches = CreateBakedPrefabCacheArray(StampedePrefabs, 2);
        InclineStartCaches = CreateBakedPrefabCacheArray(InclineStartPrefabs, 4);
        InclineEndCaches = CreateBakedPrefabCacheArray(InclineEndPrefabs, 4);
        // Incline is the second-largest pool after straights. Raising any of these numbers grows
        // the baked scene by that amount for every assigned theme.
        InclineCaches = CreateBakedPrefabCacheArray(InclinePrefabs, 32);
        InclineLeftCaches = CreateBakedPrefabCacheArray(InclineLeftPrefabs, 4);
        InclineRightCaches = CreateBakedPrefabCacheArray(InclineRightPrefabs, 4);
        GullyExitCaches = CreateBakedPrefabCacheArray(GullyExitPrefabs, 1);
        BaseJumpStartCaches = CreateBakedPrefabCacheArray(BaseJumpStartPrefabs, 1);
        BaseJumpEndCaches = CreateBakedPrefabCacheArray(BaseJumpEndPrefabs, 1);
        BaseJumpStraightCaches = CreateBakedPrefabCacheArray(BaseJumpStraightPrefabs, 4);
        BaseJumpWaterfallCaches = CreateBakedPrefabCacheArray(BaseJumpWaterfallPrefabs, 4);
        BaseJumpDoubleCaches = CreateBakedPrefabCacheArray(BaseJumpDoublePrefabs, 4);
        BaseJumpDouble2Caches = CreateBakedPrefabCacheArray(BaseJumpDouble2Prefabs, 4);
        RiverCaches = CreateBakedPrefabCacheArray(RiverPrefabs, 12);
        River2Caches = CreateBakedPrefabCacheArray(River2Prefabs, 12);
        RiverStartCaches = CreateBakedPrefabCacheArray(RiverStartPrefabs, 1);
        RiverEndCaches = CreateBakedPrefabCacheArray(RiverEndPrefabs, 1);
        RiverCrocLeftCaches = CreateBakedPrefabCacheArray(RiverCrocLeftPrefabs, 4);
        RiverCrocRightCaches = CreateBakedPrefabCacheArray(RiverCrocRightPrefabs, 4);
        RiverOverheadCaches = CreateBakedPrefabCacheArray(RiverOverheadPrefabs, 4);

        //Since theme does not matter for jungle waterfall, we just initialize it in one spot
        //instead of an array
        GameObject jungleWaterfallCacheObj = new GameObject();
        // This mirrors one iteration of CreateBakedPrefabCacheArray but stores a single cache
        // rather than a per-theme array.
        jungleWaterfallCacheObj.transform.parent = loader.transform;
        jungleWaterfallCacheObj.name = "Cache-" + JungleWaterfallPrefab.name;
        JungleWaterfallCache = jungleWaterfallCacheObj.AddComponent<PrefabCache>();
        // Only two instances are pooled here, whatever the number of themes.
        JungleWaterfallCache.Initialize(JungleWaterfallPrefab, 2, true);

        // This follows the same steps as the waterfall cache, with a pool of 4 and no per-theme
        // array.
        GameObject patagoniaPillarCacheObj = new GameObject();
        patagoniaPillarCacheObj.transform.parent = loader.transform;
        patagoniaPillarCacheObj.name = "Cache-" + PatagoniaPillarPrefab.name;
        PatagoniaPillarCache = patagoniaPillarCacheObj.AddComponent<PrefabCache>();
        PatagoniaPillarCache.Initialize(PatagoniaPillarPrefab, 4, true);
    }
    void AssignCaches()
    {
        //assign all caches to the loader we created in Start.
        //Loader will hold them all in this persistant scene
        loader.FloorTextures = this.FloorTextures;
        // Only array references are handed over. The loader and this component share the same
        // arrays and PrefabCache objects, so later edits to one are seen through the other.
        loader.StraightCaches = this.StraightCaches;
        loader.CornerRightCaches = this.CornerRightCaches;
        loader.CornerLeftCaches = this.CornerLeftCaches;
        loader.IntersectionCaches = this.IntersectionCaches;
        loader.JumpCaches = this.JumpCaches;
        loader.SlideCaches = this.SlideCaches;
        loader.ForcedSlideCaches = this.ForcedSlideCaches;
        loader.GapCaches = this.GapCaches;
        loader.RunningLogCaches = this.RunningLogCaches;
        loader.JungleWaterfallCache = JungleWaterfallCache;
        loader.GullyStraightCaches = this.GullyStraightCaches;
        loader.GullyStraight2Caches = this.GullyStraight2Caches;
        loader.GullyRightCaches = this.GullyRightCaches;
        loader.GullyLeftCaches = this.GullyLeftCaches;
        loader.GullyIntersectionCaches = this.GullyIntersectionCaches;
        loader.GullyJumpAndSlideCaches = this.GullyJumpAndSlideCaches;
        loader.EdgeLeftCaches = this.EdgeLeftCaches;
        loader.EdgeRightCaches = this.EdgeRightCaches;
        loader.StageChangeCaches = this.StageChangeCaches;
        loader.StampedeCaches = this.StampedeCaches;
        loader.InclineStartCaches = this.InclineStartCaches;
        loader.InclineEndCaches = this.InclineEndCaches;
        loader.InclineCaches = this.InclineCaches;
        loader.InclineLeftCaches = this.InclineLeftCaches;
        loader.InclineRightCaches = this.InclineRightCaches;
        loader.GullyExitCaches = this.GullyExitCaches;
        loader.GiantRockCaches = this.GiantRockCaches;
        loader.TripCaches = this.TripCaches;
        loader.DuneCaches = this.DuneCaches;
        loader.TreesCaches = this.TreesCaches;
        loader.BaseJumpStartCaches = this.BaseJumpStartCaches;
        loader.BaseJumpEndCaches = this.BaseJumpEndCaches;
        loader.BaseJumpStraightCaches = this.BaseJumpStraightCaches;
        loader.BaseJumpWaterfallCaches = this.BaseJumpWaterfallCaches;
        loader.BaseJumpDoubleCaches = this.BaseJumpDoubleCaches;
        loader.BaseJumpDouble2Caches = this.BaseJumpDouble2Caches;
        loader.RiverCaches = this.RiverCaches;
        loader.River2Caches = this.River2Caches;
        loader.RiverStartCaches = this.RiverStartCaches;
        loader.RiverEndCaches = this.RiverEndCaches;
        loader.RiverCrocLeftCaches = this.RiverCrocLeftCaches;
        loader.RiverCrocRightCaches = this.RiverCrocRightCaches;
        loader.RiverOverheadCaches = this.RiverOverheadCaches;
        loader.PatagoniaPillarCache = this.PatagoniaPillarCache;
        loader.ParachuteTextures = ParachuteTextures;
    }

    #endregion

    #region Unity Methods

    //Start al of our caches
    void Start()
    {
        // The loader is created at the scene root, not under this object, so it and every cache
        // beneath it sit in their own hierarchy.
        GameObject loaderObj = new GameObject();
        loaderObj.name = "BackgroundLoader";
        loader = loaderObj.AddComponent<BackgroundLoader>();
        // This flag is set right after the component is added and before any cache is parented
        // under it.
        loader.IsBeingBaked = true;

        // The order matters. BuildCaches needs the loader created above, and AssignCaches copies
        // the cache fields, which would still be null if it ran first.
        BuildCaches();
        AssignCaches();
        // The bake is finished by hand. Nothing here saves the built hierarchy, so it exists only
        // while play mode runs.
        Debug.Log("While the game is playing, copy BackgroundLoader. Stop and paste it into BackgroundLoadingScene");
    }

    #endregion
}
