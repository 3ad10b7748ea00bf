using UnityEngine;

public class Career : MonoBehaviour
{
}
