/*
 * Makes the attached camera draw all objects with the assigned shader, because the replacement tag
 * is empty.
 */
using UnityEngine;

public class CameraShadow : MonoBehaviour {
	public Shader shadowShader;
	
	Camera 						shadowCamera;

	void Awake() {
		shadowCamera = GetComponent<Camera> ();
		shadowCamera.SetReplacementShader (shadowShader, string.Empty);
	}
}
