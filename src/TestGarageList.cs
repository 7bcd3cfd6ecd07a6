using UnityEngine;

/// <summary>
/// This component has no state or logic; attaching it changes nothing.
/// </summary>
public class TestGarageList : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{
		
	}
}
