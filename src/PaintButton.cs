using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A paint of the garage: its thumbnail and price, a lock while it is not bought, a mark while the car wears it.
/// </summary>
public class PaintButton : MonoBehaviour
{
	public Image Thumb;
	public Text Price;
	public Image LockImage;
	public Image PaintedImage;

	bool locked;
	bool painted;

	public bool Locked
	{
		get
		{
			return locked;
		}
		set
		{
			locked = value;
			LockImage.gameObject.SetActive(value);
		}
	}

	public bool Painted
	{
		get
		{
			return painted;
		}
		set
		{
			painted = value;
			PaintedImage.gameObject.SetActive(value);
		}
	}

	public void setPaint(string thumb, int price)
	{
		Thumb.sprite = Resources.Load<Sprite>(thumb);
		Price.text = price.ToString();
	}
}
