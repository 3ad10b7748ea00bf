/*
 * Holds a gate's particle systems and a LastDriver reference.
 */
using UnityEngine;

public class Gate : MonoBehaviour
{
	public ParticleSystem[] particles;
	public Driver LastDriver;
}
