/*
 * A spinning pickup that reports touching drivers through an event. In career games with the
 * magnet item it slides toward the player once within the magnet radius. Refresh resets the magnet
 * state so the object can be reused.
 */
using UnityEngine;

public delegate void CollectibleHitHandler( Collectible coin, Driver vehicle );

public class Collectible : MonoBehaviour
{
	public GameObject token;
	
	bool useCoinMagnet;
	bool magnetize;
	float time = 0;
	
	public Driver nearestAI;
	
	void Start ()
	{	
		Refresh();
	}
	
	public void Refresh()
	{
		if (GameSettings.Instance.GameType == GameType.Career && (GameSettings.Instance.UsedGameItems & GameItems.CollectorMagnet) == GameItems.CollectorMagnet)
		{
			useCoinMagnet = true;
		}
		else
		{
			useCoinMagnet = false;
		}
		
		magnetize = false;
		time = 0f;
	}
    
    public event CollectibleHitHandler CollectibleHandler;
	void Update()
	{
		token.transform.Rotate(180 * Vector3.up * Time.deltaTime);

		// if coin magnet & racing
		if (useCoinMagnet && GameLogic.Instance.GameState == GameState.Racing)
		{
			Vector3 _vehpos = GameLogic.Instance.PlayerVehicle.transform.position;
			float dx = _vehpos.x - transform.position.x;
			float dz = _vehpos.z - transform.position.z;
			// Distance is measured in the horizontal plane only; height comes from the terrain.
			float d = Mathf.Sqrt(dx * dx + dz * dz);
			
			if (d < PlayerProfile.Instance.itemMagnetRadius && !magnetize)
			{
				magnetize = true;
				time = 0;
			}
			
			if (magnetize)
			{
				if (time > 1f) 
				{
					time = 1f;
				}
				
				// move it
				dx = dx * time + transform.position.x;
				dz = dz * time + transform.position.z;
				
				transform.position = new Vector3(dx, GameLogic.Instance.TerrainManager.GetHeight(dx, dz), dz);
				time += Time.deltaTime;
			}
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		Driver vehicle = other.GetComponent(typeof(Driver)) as Driver;
		// While it is being pulled, only the player can collect it.
		if (magnetize)
		{
			if(vehicle == GameLogic.Instance.PlayerVehicle)
			{
				magnetize = false;
			}
			else
			{
				return;
			}
		}
		
        if (CollectibleHandler != null)
        {
            nearestAI = null;
            CollectibleHandler(this, vehicle);
        }
	}
}
