/*
 * A ScriptableObject that exposes its serialized UI shader through a static Instance, which stays
 * null until Init is called.
 */
using UnityEngine;

public class Shaders : ScriptableObject
{
    public static Shaders Instance { get; private set; }

    public Shader UIShaderLerpColor
    {
        get { return uiShaderLerpColor; }
    }

    public void Init()
    {
        Instance = this;
    }

    #region Members
    [SerializeField] Shader uiShaderLerpColor;
    #endregion
}
