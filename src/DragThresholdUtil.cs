using UnityEngine;
using UnityEngine.EventSystems;

public class DragThresholdUtil
{

    // Correção para o Drag do botão não ocorrer em alguns dispositivos.
    public static void fixDragThreshold()
    {
        // Scales the threshold by dpi relative to 160 and never lowers it. For example, 10 at 480
        // dpi becomes 30. An unknown dpi of 0 keeps the default.
        int defaultDrag = EventSystem.current.pixelDragThreshold;
        EventSystem.current.pixelDragThreshold = Mathf.Max(defaultDrag, (int)(defaultDrag * (Screen.dpi / 160)));
    }

}
