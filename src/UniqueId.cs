/*
 * Stores an integer ID in a serialized field so it is saved with the object. SetId and GetId write
 * and read it without checking for duplicates.
 */
using UnityEngine;

/// <summary>
/// Holds an ID for this GameObject.
/// </summary>
[ExecuteInEditMode]
public class UniqueId : MonoBehaviour {
	[SerializeField]
	private int uniqueId;

	/// <summary>
	/// Set a unique ID for this GameObject.
	/// </summary>
	/// <param name="id">ID number to use.</param>
	public void SetId (int id) {
		uniqueId = id;
	}

	/// <summary>
	/// Gets the unique identifier for this GameObject.
	/// </summary>
	/// <returns>The id.</returns>
	public int GetId () {
		return uniqueId;
	}
}
