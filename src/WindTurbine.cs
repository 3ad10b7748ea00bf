using UnityEngine;

public class WindTurbine : MonoBehaviour {	
	private void Start()
	{
		//Random offset, animation shouldn't always be in sync.
		animation["Take 001"].time = UnityEngine.Random.Range(0.0f, 1.5f);
	}
}
