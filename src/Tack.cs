/*
 * Empty base component; TackMoving derives from it.
 */
using UnityEngine;

public class Tack : MonoBehaviour {
}
