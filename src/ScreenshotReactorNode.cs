/*
 * Captures the screen to a PNG under Application.persistentDataPath when react fires and exposes
 * the result through two pull outputs, a texture and a file path. Activate finds or adds a
 * BehaviorNodeObjectHelper on the handler's target, giving the node a component to run its capture
 * coroutine on. TakeScreenShot waits for the end of the frame, reads the screen, writes the file
 * and sets newFileSaved. GetScreenshot then reloads that file into one reused texture, and
 * GetScreenShotPath returns the path only once the file exists.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class ScreenshotReactorNode : BehaviorNode, iReactorNode
{
    [JsonIgnore]
    private const string SCREENSHOT_FILE_NAME = "Screenshot.png";
    [JsonIgnore]
    private const string ERROR_STRING_LOAD = "Cannot load screen shot";
    [JsonIgnore]
    private const string ERROR_STRING_SAVE = "Cannot save screen shot";
    [JsonIgnore]
    private const string WARNING_STRING_SAVE = "Screen shot not saved at ";
    [JsonIgnore]
    private const string ERROR_STRING_TEXTURE_NULL = "Both screenshot as well as screenshot path are null";

    /// <summary>
    /// Reused output texture. LoadTexture creates it once at zero size, and LoadImage resizes it to
    /// match each decoded PNG.
    /// </summary>
    [JsonIgnore]
    private Texture2D screenShot;
    /// <summary>
    /// Set by the coroutine after a write and never cleared, so after the first capture every
    /// texture pull reloads the file from disk.
    /// </summary>
    [JsonIgnore]
    private bool newFileSaved = false;
    [JsonIgnore]
    private string filePath = string.Empty;

    /// <summary>
    /// Cached by Activate; while it is null, React starts no capture.
    /// </summary>
    [JsonIgnore]
    private BehaviorNodeObjectHelper helper;

    public ScreenshotReactorNode() : base() { }

    protected override void SetupHooks() {
        base.SetupHooks();

        inputs.Add("react", new ReactorHook(this, new Reaction(React)));
        outputs.Add("tex", new TextureOutHook(this, new ValuePuller<Texture>(GetScreenshot)));
        outputs.Add("string", new StringOutHook(this, new ValuePuller<string>(GetScreenShotPath)));
    }

    public override void CheckRequirements() {
        inputs["react"].hookState = HookState.Required;
        outputs["tex"].hookState = HookState.Required;
        outputs["string"].hookState = HookState.Required;

        base.CheckRequirements();
    }

    protected override void Activate() {
        // Resolves the helper only when it is still unset and the tree, handler and target all
        // exist. An existing component is reused before a new one is added.
        if (tree != null && tree.handler != null && tree.handler.GetTarget() != null && helper == null) {
            helper = tree.handler.GetTarget().GetComponent<BehaviorNodeObjectHelper>();
            if (helper == null) {
                helper = tree.handler.GetTarget().AddComponent<BehaviorNodeObjectHelper>();
            }
        }
    }

    protected override void Deactivate() {
        if (helper != null) {
            helper.StopCoroutine(TakeScreenShot());
        }
    }

    public IEnumerator TakeScreenShot() {
        // ReadPixels must run after the frame has rendered, which is why the capture waits for the
        // end of the frame.
        yield return new WaitForEndOfFrame();

        // Full-screen RGB24 texture without mipmaps, so the capture has no alpha.
        var texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);

        yield return 0;

        if (string.IsNullOrEmpty(filePath)) {
            filePath = Path.Combine(Application.persistentDataPath, SCREENSHOT_FILE_NAME);
        }
        // Every capture overwrites the same file, so only the latest screenshot is kept.
        File.WriteAllBytes(filePath, texture.EncodeToPNG());
        // The temporary texture is freed after encoding; the output texture is loaded back from
        // the file instead.
        UnityEngine.Object.Destroy(texture);

        newFileSaved = true;
    }

    public void React(NodeHookBase trigger, NodeHookBase hook) {
        filePath = Path.Combine(Application.persistentDataPath, SCREENSHOT_FILE_NAME);

        // This only starts the coroutine; exceptions from reading or writing would be raised
        // inside the coroutine in a later frame, not here.
        try {
            if (helper != null) {
                helper.StartCoroutine(TakeScreenShot());
            }
        }
        catch (IOException e) {
            Debug.LogError(string.Format("{0}: {1}\n{2}", ERROR_STRING_SAVE, e.Message, e.StackTrace));
        }
        catch (Exception e) {
            Debug.LogError(string.Format("{0}: {1}\n{2}", ERROR_STRING_SAVE, e.Message, e.StackTrace));
        }
    }

    public Texture GetScreenshot(NodeHookBase hook) {
        // The path is recomputed on every pull, so it is never empty in the checks below.
        filePath = Path.Combine(Application.persistentDataPath, SCREENSHOT_FILE_NAME);
        // Case order: after a capture, reload from disk; before any capture, load a file left on
        // disk if one exists; otherwise return the texture already held.
        if (newFileSaved) {
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath)) {
                LoadTexture(filePath);
            }
            else {
                // {1} is filePath, so the path comes before the warning text in the logged
                // message.
                Debug.LogWarning(string.Format("{1}{0}", WARNING_STRING_SAVE, filePath));
                return null;
            }
        }
        else if (screenShot == null && !string.IsNullOrEmpty(filePath)) {
            if (File.Exists(filePath)) {
                LoadTexture(filePath);
            }
            else {
                Debug.LogWarning(string.Format("{1}{0}", WARNING_STRING_SAVE, filePath));
                return null;
            }
        }
        else if (screenShot == null) {
            Debug.LogError(ERROR_STRING_TEXTURE_NULL);
            return null;
        }

        return screenShot;
    }

    public void LoadTexture(string fileName) {
        try {
            Byte[] imgBuffer = File.ReadAllBytes(fileName);

            if (screenShot == null) {
                screenShot = new Texture2D(0, 0, TextureFormat.RGB24, false);
            }
            // LoadImage replaces the texture's size and pixels with the decoded image.
            screenShot.LoadImage(imgBuffer);
        }

        catch (IOException e) {
            Debug.LogError(string.Format("{0}: {1}\n{2}", ERROR_STRING_LOAD, e.Message, e.StackTrace));
        }
        catch (Exception e) {
            Debug.LogError(string.Format("{0}: {1}\n{2}", ERROR_STRING_LOAD, e.Message, e.StackTrace));
        }
    }

    public string GetScreenShotPath(NodeHookBase hook) {
        // Returns an empty string rather than null until the file exists.
        if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath)) {
            return filePath;
        }

        return string.Empty;
    }
}
