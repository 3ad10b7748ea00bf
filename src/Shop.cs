/*
 * Product ids of the three coin packs sold on Android.
 */
using UnityEngine;

public class Shop : MonoBehaviour
{
	public static string[] SkusAndroid = { "coins_small", "coins_medium", "coins_large" };
}
