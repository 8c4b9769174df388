/*
 * Spins the object about its local axes and scrolls its main texture, each at a constant speed per
 * second. The material is taken from the renderer once at start; without a renderer, only the
 * rotation runs.
 */
using UnityEngine;

public class ObjectAnimation : MonoBehaviour {

    public float rotationSpeedX;
    public float rotationSpeedY;
	public float rotationSpeedZ;
	public float uvSpeedU;
    public float uvSpeedV;

	private Transform myTransform;
	private Material myMaterial;

	void Start () {
		myTransform = transform;

		if (GetComponent<Renderer>()) {
			// Renderer.material returns this object's own material instance, so the scrolling does
			// not affect other objects that share the material.
			myMaterial = GetComponent<Renderer>().material;
		}
    }
	
	void Update () {
        if (rotationSpeedX > 0f) {
            myTransform.Rotate (Vector3.right * rotationSpeedX * Time.deltaTime);
        }
        else if (rotationSpeedX < 0f) {
            // -Vector3.left equals Vector3.right, so a negative speed turns the other way about
            // the same axis.
            myTransform.Rotate(-Vector3.left * rotationSpeedX * Time.deltaTime);
        }

        if (rotationSpeedY > 0f) {
            myTransform.Rotate(Vector3.up * rotationSpeedY * Time.deltaTime);
        }
        else if (rotationSpeedY < 0f) {
            myTransform.Rotate(-Vector3.down * rotationSpeedY * Time.deltaTime);
        }

		if (rotationSpeedZ > 0f) {
			myTransform.Rotate (Vector3.forward * rotationSpeedZ * Time.deltaTime);
		}
		else if (rotationSpeedZ < 0f) {
			myTransform.Rotate (-Vector3.back * rotationSpeedZ * Time.deltaTime);
		}
		
		if (myMaterial != null) {
			if (uvSpeedV != 0f || uvSpeedU != 0f) {
                Vector2 offset = myMaterial.GetTextureOffset("_MainTex");

				offset.x -= uvSpeedU * Time.deltaTime;
				offset.y -= uvSpeedV * Time.deltaTime;
				
				// Wraps larger offsets back into 0 to 1: -1.2 becomes 0.8 and 1.3 becomes 0.3,
				// while values within plus or minus 1 are left alone.
				if (Mathf.Abs(offset.x) > 1f) {
					offset.x -= Mathf.Floor(offset.x);
				}
				if (Mathf.Abs(offset.y) > 1f) {
					offset.y -= Mathf.Floor(offset.y);
				}

				myMaterial.SetTextureOffset("_MainTex", offset);
			}
		}
	}
}
