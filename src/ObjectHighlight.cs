/*
 * Outlines a renderer by switching its materials to an outline shader and animating their
 * _RimColor and _RimPower. StartHighlight begins an endless ping-pong pulse between the current
 * from and to values. SetIdleColors and SetSelectedColors replace those values and, while
 * highlighted, first blend from the current look to the new starting values, with the pulse held
 * still while any blend runs. StopHighlight stops every coroutine and restores the original
 * shader.
 */
using UnityEngine;
using System.Collections;

public class ObjectHighlight : MonoBehaviour
{
	private const string SHADER_NAME = "Custom/Mobile Outline";
	private const float FLASH_DURATION = 1.0f;
	private const float BLEND_DURATION = 0.2f;

	[SerializeField] private Renderer highlightRenderer;
	[SerializeField] private int materialIndex;
	[SerializeField] private bool highlightAllMaterials;

	private Shader origShader;
	/// <summary>
	/// Renderer.materials returns per-renderer instances, so these edits affect only this renderer.
	/// </summary>
	private Material[] mats;
	private Color fromRimColor;
	private Color toRimColor;
	private float fromRimPower;
	private float toRimPower;
	private bool highlighted;
	/// <summary>
	/// Blends still running; the pulse holds still while any is.
	/// </summary>
	private int blending;

	public void Awake()
	{
		if (highlightAllMaterials) {
			mats = highlightRenderer.materials;
			// Only the first material's shader is remembered, and StopHighlight puts it back on
			// every material.
			origShader = mats[0].shader;
		} else {
			mats = new Material[]{highlightRenderer.materials[materialIndex]};
			origShader = mats[0].shader;
		}
	}

	public void StartHighlight()
	{
		Shader shader = Shader.Find(SHADER_NAME);
		for (int i = 0, len = mats.Length; i < len; ++i) {
			mats[i].shader = shader;
		}

		// Runs before highlighted is set, so no blend starts here and the pulse begins from the
		// idle values.
		SetIdleColors();
		StartCoroutine(flashCoroutine());
		highlighted = true;
	}

	public void StopHighlight()
	{
		StopAllCoroutines();
		for (int i = 0, len = mats.Length; i < len; ++i) {
			mats[i].shader = origShader;
		}
		highlighted = false;
		blending = 0;
	}

	public void SetIdleColors()
	{
		fromRimColor = new Color255(200, 50, 100, 255).Color;
		toRimColor = new Color255(200, 50, 100, 255).Color;
		fromRimPower = 2.0f;
		// Both colour ends are the same, so the pulse varies only rim power, between 2 and 1.
		toRimPower = 1.0f;
		if (highlighted) {
			StartCoroutine(blendCoroutine());
		}
	}

	public void SetSelectedColors()
	{
		fromRimColor = new Color255(255, 255, 255, 255).Color;
		toRimColor = new Color255(255, 255, 255, 255).Color;
		fromRimPower = 2.0f;
		toRimPower = 1.0f;
		if (highlighted) {
			StartCoroutine(blendCoroutine());
		}
	}

	private IEnumerator flashCoroutine()
	{
		bool dir = true;
		float t = 0;
		while (t < 1.0f) {
			if (blending > 0) {
				// While a blend runs, t is held at 0, so the pulse restarts its current direction
				// once the last blend ends.
				if (t > 0) {
					t = 0;
				}
			} else {
				t += Time.deltaTime / FLASH_DURATION;
				if (dir) {
					setRimColor(Color.Lerp(fromRimColor, toRimColor, t));
					setRimPower(Mathf.Lerp(fromRimPower, toRimPower, t));
				} else {
					setRimColor(Color.Lerp(toRimColor, fromRimColor, t));
					setRimPower(Mathf.Lerp(toRimPower, fromRimPower, t));
				}
				if (t >= 1.0f) {
					// Resetting t means the loop never ends on its own; only StopAllCoroutines
					// ends it.
					t = 0;
					dir = !dir;
				}
			}
			yield return null;
		}
	}

	private IEnumerator blendCoroutine()
	{
		++blending;
		float t = 0;
		Color curRimColor = mats[0].GetColor("_RimColor");
		float curRimPower = mats[0].GetFloat("_RimPower");
		while (t < 1.0f) {
			// Takes 0.2 s: a 0.05 s frame advances t by 0.25.
			t += Time.deltaTime / BLEND_DURATION;
			setRimColor(Color.Lerp(curRimColor, fromRimColor, t));
			setRimPower(Mathf.Lerp(curRimPower, fromRimPower, t));
			yield return null;
		}
		--blending;
	}

	private void setRimColor(Color value)
	{
		for (int i = 0, len = mats.Length; i < len; ++i) {
			mats[i].SetColor("_RimColor", value);
		}
	}

	private void setRimPower(float value)
	{
		for (int i = 0, len = mats.Length; i < len; ++i) {
			mats[i].SetFloat("_RimPower", value);
		}
	}
}
