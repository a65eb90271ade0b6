/*
 * Holds a test definition and its run settings in the scene, and lazily builds a single
 * TestController from them to serve as the inputs controller.
 */
using UnityEngine;

public class TestLauncher : MonoBehaviour {
    public TestDefinition testDefinition;
    [Range(1, 10)] public float speedRate;
    public RecordMode recordMode;
    public bool displayRadar;
    public bool skipAsyncAssetLoaded;

    /// <summary>
    /// Builds the controller on the first call using that call's camera. Later calls return the
    /// same instance and ignore their camera argument.
    /// </summary>
    public InputsController GetInputController(Camera mainCamera) {
        if (controller == null) {
            controller = new TestController(testDefinition, speedRate, recordMode, displayRadar, mainCamera);
        }

        return controller;
    }

    #region Private members

    private TestController controller;

    #endregion

    public enum RecordMode {
        NONE = 0,
        CHECK = 1,
        RECORD = 2
    }
}
