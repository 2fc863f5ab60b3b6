using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Greys UI elements out and back.
/// </summary>
public static class Disabler
{
    private static Material grayscaleMaterial;

    /// <summary>
    /// Every graphic of the element and its children gets the grayscale material, or its default
    /// one back.
    /// </summary>
    public static void SetUIElementGrayscale(Transform element, bool grayscale)
    {
        if (grayscale && grayscaleMaterial == null)
        {
            grayscaleMaterial = new Material((Shader)Resources.Load("Shaders/Grayscale"));
        }
        foreach (Graphic graphic in element.GetComponentsInChildren<Graphic>(true))
        {
            graphic.material = grayscale ? grayscaleMaterial : null;
        }
    }

    /// <summary>
    /// The element takes taps only when enabled, and is greyed out otherwise.
    /// </summary>
    public static void SetUIElementInteractableOrGrayscale(Selectable element, bool interactable, Material material = null)
    {
        if (material != null)
        {
            grayscaleMaterial = material;
        }
        element.interactable = interactable;
        SetUIElementGrayscale(element.transform, !interactable);
    }
}
