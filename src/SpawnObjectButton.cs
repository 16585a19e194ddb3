/*
 * Click spawns a copy of spawnObject at the fixed world position and rotation set on this
 * component.
 */
using UnityEngine;

public class SpawnObjectButton : MonoBehaviour 
{
	public GameObject spawnObject;
	public Vector3 position;
	public Quaternion rotation;

	void Start()
	{
	}

	void Update()
	{
	}

	public void Click()
	{
		Instantiate(spawnObject, position, rotation);
	}
}
