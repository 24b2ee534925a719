/*
 * A serializable group of one renderer with its normal and invisible materials.
 */
using UnityEngine;

[System.Serializable]
public class DynamicMat
{
    public Renderer renderer;
    public Material matNormal;
    public Material matInvisible;
}
