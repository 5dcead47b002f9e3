/*
 * Tints every material on the renderers found under this object when it is enabled, and restores
 * their original shared materials when it is disabled. Originals are saved per renderer before any
 * tinting, and UpdateColor collects the renderers again and reapplies the stored colour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ColorRenderer : MonoBehaviour
{
    [NonSerialized]
    private List<Renderer> _renderers;
    [NonSerialized]
    private readonly Dictionary<Renderer, Material[]> _sharedMaterials = new();
	public Color Color { get => _color; set => _color = value;}
	public List<Renderer> Renderers => _renderers ??= new();
	[SerializeField]
    Color _color = Color.white;

	private void OnEnable()
    {
        GetComponentsInChildren(Renderers);
        ApplyColor(_color);
    }

    private void OnDisable()
	{
		RevertMaterial();
    }

    /// <summary>
    /// Setting Color alone does not repaint; this call does, but only in play mode while the
    /// component is enabled. Renderers already tracked are set to white first, so any that are no
    /// longer found under this object stay white.
    /// </summary>
    public void UpdateColor()
    {
        if (Application.isPlaying && isActiveAndEnabled)
        {
            ApplyColor(Color.white);
            GetComponentsInChildren(Renderers);
            ApplyColor(_color);
        }
    }

    private void ApplyColor(Color color)
    {
        foreach (var renderer in Renderers)
        {
            // TryAdd keeps only the first snapshot, so later passes cannot replace the originals
            // with the per-renderer copies that renderer.materials creates.
            _sharedMaterials.TryAdd(renderer, renderer.sharedMaterials);
            foreach (var material in renderer.materials)
            {
                material.color = color;
            }
        }
    }

	private void RevertMaterial()
	{
		foreach (var renderer in Renderers)
		{
			if (_sharedMaterials.Remove(renderer, out var shared)) renderer.materials = shared;
		}
	}
}
