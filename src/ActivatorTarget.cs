/*
 * Carries no behaviour; its Start and Update bodies are empty.
 */
using UnityEngine;

public class ActivatorTarget : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{
	}
}
