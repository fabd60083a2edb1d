// Stands in for the debug overlay laid out in the persistent scene: InGameDebugTool with its UI document, the
// PlayModeTestTool asset, and the scene list that the editor's context menu would fill from the build.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

namespace Start
{
    public static class DebugTool
    {
        public static void Build()
        {
            GameObject go = Wiring.Make("InGameDebugTool");
            UIDocument document = go.AddComponent<UIDocument>();
            document.panelSettings = ScriptableObject.CreateInstance<PanelSettings>();
            InGameDebugTool tool = go.AddComponent<InGameDebugTool>();
            Wiring.Set(tool, "uiDocument", document);
            Wiring.Set(tool, "playModeTestTool", ScriptableObject.CreateInstance<PlayModeTestTool>());
            Wiring.Set(tool, "buildSceneNames", new List<string> { SceneList.FirstPlay, SceneList.SecondPlay, SceneList.SceneryPlay });
        }
    }
}
