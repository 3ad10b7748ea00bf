using UnityEngine;

/// <summary>
/// Puts a paint texture on the materials of the Renderer beside it.
/// </summary>
public class TextureChanger : MonoBehaviour
{
	public string CurrentPaint;

	public void SetTexture(string paint)
	{
		Texture2D texture = Resources.Load<Texture2D>(paint);
		foreach (Material material in GetComponent<Renderer>().materials)
		{
			material.SetTexture("_MainTex", texture);
		}
		CurrentPaint = paint;
	}
}
