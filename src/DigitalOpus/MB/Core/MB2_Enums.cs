/*
 * Option sets for mesh and texture baking, covering lightmap UV2 handling, log verbosity, output
 * target, packing algorithm, validation depth, source object kind and renderer type, plus two
 * progress-report callbacks.
 */
namespace DigitalOpus.MB.Core
{
    public enum MB2_LightmapOptions
    {
        preserve_current_lightmapping,
        ignore_UV2,
        copy_UV2_unchanged,
        generate_new_UV2_layout,
        copy_UV2_unchanged_to_separate_rects
    }

    /// <summary>
    /// Levels rise from none (0) to trace (5), so a verbosity threshold can be compared
    /// numerically.
    /// </summary>
    public enum MB2_LogLevel
    {
        none,
        error,
        warn,
        info,
        debug,
        trace
    }

    public enum MB2_OutputOptions
    {
        bakeIntoSceneObject,
        bakeMeshAssetsInPlace,
        bakeIntoPrefab
    }

    public enum MB2_PackingAlgorithmEnum
    {
        UnitysPackTextures,
        MeshBakerTexturePacker,
        MeshBakerTexturePacker_Fast
    }

    public enum MB2_ValidationLevel
    {
        none,
        quick,
        robust
    }

    public enum MB_ObjsToCombineTypes
    {
        prefabOnly,
        sceneObjOnly,
        dontCare
    }

    public enum MB_OutputOptions
    {
        /// <summary>
        /// bakeIntoPrefab is 0 here but 2 in MB2_OutputOptions, so values of the two enums cannot
        /// be converted into one another by number.
        /// </summary>
        bakeIntoPrefab,
        bakeMeshsInPlace,
        bakeTextureAtlasesOnly,
        bakeIntoSceneObject
    }

    public enum MB_RenderType
    {
        meshRenderer,
        skinnedMeshRenderer
    }

    /// <summary>
    /// Takes the same message and progress as ProgressUpdateDelegate but hands a bool back to the
    /// code reporting progress.
    /// </summary>
    public delegate bool ProgressUpdateCancelableDelegate(string msg, float progress);

    public delegate void ProgressUpdateDelegate(string msg, float progress);
}
