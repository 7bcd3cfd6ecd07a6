/*
 * Wraps a plate's two TextMeshPro labels, number and region, and its renderer, so callers set the
 * text, a shared text colour and the materials together.
 */
using TMPro;
using UnityEngine;

public class NumberplateObject : MonoBehaviour
{
	public void SetNumber(string text, string region)
	{
		_text.text = text;
		_region.text = region;
	}

	public Renderer GetRenderer()
	{
		return _renderer;
	}

	private void Awake()
	{
        _text.gameObject.name += "(TMP)";
		_region.gameObject.name += "(TMP)";
	}

	public void SetTextColor(Color color)
	{
		// Alpha is forced to 1, so the text stays opaque and GetTextColor then returns alpha 1.
		color.a = 1f;
		_text.color = color;
		_region.color = color;
	}

	public void SetMaterials(Material[] materials)
	{
		_renderer.materials = materials;
	}

	public Color GetTextColor()
	{
		return _text.color;
	}

	[SerializeField]
	private TextMeshPro _text;

	[SerializeField]
	private TextMeshPro _region;

	[SerializeField]
	private MeshRenderer _renderer;
}
