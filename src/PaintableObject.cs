/*
 * Recolors a mesh by setting its vertex colors one randomly chosen vertex per frame. It then
 * clears them to white and writes the target color to the material. Init must run before Paint,
 * because it caches the mesh filter and the vertex color array that the coroutine fills.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(Renderer))]
public class PaintableObject : MonoBehaviour
{
	private MeshFilter _meshFilter;
	private Color[] _colors;
	private int _numVertices;

	public virtual void Init()
	{
		_meshFilter = GetComponent<MeshFilter>();
		_numVertices = _meshFilter.mesh.vertices.Length;
		
		// populate initial vertex colors
		_colors = new Color[_numVertices];
		
		for (int i = 0; i < _numVertices; i++)
		{
			_colors[i] = Color.white;
		}
	}

	public virtual void Paint(Color newColor)
	{
		StartCoroutine(PaintCoroutine(newColor));
	}

	private IEnumerator PaintCoroutine(Color newColor)
	{
		Material m = GetComponent<Renderer>().material;
		var materialColor = m.GetColor("_Color");

		var paintColor = newColor;
		// Each channel is divided by the material's channel. For example, a target red of 0.5 over
		// a material red of 0.8 gives 0.625.
		paintColor.r /= materialColor.r;
		paintColor.g /= materialColor.g;
		paintColor.b /= materialColor.b;

		// randomize painting order
		System.Random r = new System.Random();

		// set new color
		var endOfFrame = new WaitForEndOfFrame();
		foreach (int i in Enumerable.Range(0, _numVertices).OrderBy(x=>r.Next()))
		{
			_colors[i] = paintColor;
			yield return endOfFrame;
			_meshFilter.mesh.colors = _colors;
		}

		// reset
		for (int i = 0; i < _numVertices; i++)
		{
			_colors[i] = Color.white;
		}
		_meshFilter.mesh.colors = _colors;

		m.SetColor("_Color", newColor);
	}
}
