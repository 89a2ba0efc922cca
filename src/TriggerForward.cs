using UnityEngine;

/// <summary>
/// On a trigger or collider part of an entity (a platform's top, a cloud, a saw's blade, a boss's
/// tentacle): hands its contacts up to the entity's own script as OnTriggerEnter_NAME,
/// OnTriggerStay_NAME, OnTriggerExit_NAME and OnCollisionEnter_NAME with the other collider, NAME
/// being the part's name.
/// </summary>
public class TriggerForward : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
		Forward("OnTriggerEnter_", other);
	}

	void OnTriggerStay(Collider other)
	{
		Forward("OnTriggerStay_", other);
	}

	void OnTriggerExit(Collider other)
	{
		Forward("OnTriggerExit_", other);
	}

	void OnCollisionEnter(Collision collision)
	{
		Forward("OnCollisionEnter_", collision.collider);
	}

	void Forward(string message, Collider other)
	{
		SendMessageUpwards(message + name, other, SendMessageOptions.DontRequireReceiver);
	}
}
