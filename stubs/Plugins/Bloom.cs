// Stand-in for the Bloom image effect on the camera: no rendering here, so it only holds its settings
// (enabled comes from Behaviour).
using UnityEngine;

public class Bloom : MonoBehaviour
{
	public bool enableFlare;
}
